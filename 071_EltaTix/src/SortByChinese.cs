/*
 * Orders names by comparing them character by character through a rank from GetSpellByOneChar.
 * Double-byte characters in the default encoding fall into buckets 200 to 225 by their combined
 * code, and single-byte characters rank by their byte, with lowercase letters folded onto
 * uppercase. The first differing rank decides, and if one name is a prefix of the other, length
 * decides. IncreasingSort flips the sign of every non-zero result, and a null Name counts as
 * empty.
 */
using System;
using System.Text;

namespace EltaTix
{
    /// <summary>
    /// 这个类排序的原理，如果你是6开头，前面自动拆解成要比2 多一个 1（两位）      0-14 0-154 0-1554  0-15554  0-115554 0-1155554 0-11155554
    /// 6-2045457555  0-20 4-2045 5-20455  4-204554  5-2045545  5-20455545 4-204555455 5-2045554555
    /// 
    /// "increasing":true, 按照字符串个数增序    "increasing":false, 按照字符串个数降序
    /// 
    /// 其他的排序，不设置Increasing_sort 值时， 序号大的在前面
    /// </summary>

    class SortByChinese : System.IComparable
    {
        private int _SortNumber = 1;

        public string Name 
        { 
            get; 
            set; 
        }

        public bool IncreasingSort
        {
            get
            {
                if (_SortNumber > 0) return true;
                else
                {
                    return false;
                }
 
            }
            set
            {
                if (value) _SortNumber = 1;
                else
                {
                    _SortNumber = -1;
                }
            }
        }

        public int CompareTo(object obj)
        {
            // strA is the other object's name and strB is this one's, so with IncreasingSort true
            // a lower rank sorts first. For this "AB" and obj "ABC", the two ranks match and the
            // longer strA yields -1, putting "AB" first. obj must be a non-null SortByChinese,
            // since person1 is dereferenced without a check.
            SortByChinese person1 = obj as SortByChinese;
            string strA = person1.Name;
            string strB = this.Name;
            if (strA == null)
            {
                strA = String.Empty;
            }

            if (strB == null)
            {
                strB = String.Empty;
            }
            int length = Math.Min(strA.Length, strB.Length);
            for (int i = 0; i < length; i++)
            {
                int figureA = GetSpellByOneChar(strA[i]);
                int figureB = GetSpellByOneChar(strB[i]);

                if (figureA > figureB) return -1*_SortNumber;
                else  if (figureB > figureA)
                {
                    return  1 * _SortNumber;
                }
            }

            // When both names are the same length, they compare as equal.
            if (strA.Length > strB.Length) return -1*_SortNumber;
            else  if (strA.Length < strB.Length) return 1 * _SortNumber;
            else  return 0;
        }



        /// <summary>
        /// 每个字符都有对应的ascii码值。在中文简体环境下0xb0a1-0xd7F9共有6768个万国码代表了6763个汉字     
        /// 如0xb0a1, 当中的0xb0是代表从0xb0a1起，到0xb0ff止的这一个区段中的汉共有95个，表示计算机可以区分的第（176-160）（一区）的95个汉字
        /// 如0xb1XX, 表示计算机可以区分第二区的汉字，其它同理 
        /// 
        /// 
        /// 如果是字符，获取ASCII码，转成int返回，这样长度为1就可以比较大小了。
        /// 否则，返回字符对应的整数序号。
        /// </summary>
        /// <param name="onechar"></param>
        /// <returns></returns>
        public static int GetSpellByOneChar(char onechar)
        {
            //将字符转为字符串，使用Default编码，获取其Bytes
            string str=onechar.ToString();
            // The byte count depends on the platform's Encoding.Default, so ranks can differ
            // between runtimes with different default encodings.
            byte[] byStr = System.Text.Encoding.Default.GetBytes(str);

            //大于1个字节的是汉字
            if (byStr.Length > 1)
            {
                int highCode = byStr[0]; //汉字的高字节  165-215 ==== -91~-41
                int lowCode = byStr[1]; //汉字的低字节   161-254 == -95~-2
                // Combines the first two bytes as high*256+low. For example, 0xB0A1 gives 45217,
                // which matches the first boundary and returns 200. Only the first two bytes are
                // used when the encoding produces more.
                int intValue = (highCode << 8) + lowCode; //65345-53151
                int[] iValueChkDictionary  =new int[] 
                                         { 
                    45217,45253,45761,46318,46826,47010,47297,47614,48119,48119,49062,49324,49896,50371,
                    50614,50622,50906,51387,51446,52218,52698,52698,52698,52980,53689,54481};  


                //得到的值在GB2312码表中
                for (int i = 0; i < 26; i++)
                {
                    // Each i covers [table[i], table[i+1]), and the last bucket ends at 55290.
                    // Where a boundary repeats, as 48119 does, that i's range is empty and the
                    // value lands on the later i. Values under 45217 or from 55290 up fall through
                    // to 0.
                    int max = 55290;
                    if (i != 25) max = iValueChkDictionary[i + 1];
                    //如果i+1等于26，不能够取到27，所以在这里进行一个处理，如果是y的话，给一个固定的值
                    //判断需要计算的是否小于第一个汉字，如果计算的值小于45217的话就直接返回0，在码表中不存在

                    //iValueChkDictionary 是一个查找表，能把每个汉字的编码查找到对应的 i 位置，从 0-25 之内，比如 “啊” 对应iValueChkDictionary[0]---------> == 0
                    //然后在后面返回 i + 200; 这样大于等于 200 的数值就是汉字表示位置了。
                    //中文字每个字占用两个字节， highCode 和 lowCode 
                    if (iValueChkDictionary[i] <= intValue && intValue < max)
                    {
                        return i + 200;
                    }

                }
                return 0;
            }
            //下面一个else if，是对字符串和字母的一个处理过程，
            else if (byStr.Length == 1)
            {
                // Bytes 95 to 122 are lowered by 32, so 'a' (97) ranks as 'A' (65) and letters
                // compare regardless of case. '_' (95) and '`' (96) likewise take the ranks of '?'
                // and '@'.
                if (byStr[0] > 94 && byStr[0] < 123)
                {
                    return byStr[0] - 32;
                }
                else
                    return byStr[0];
            }
            else
            {
                // A character that encodes to no bytes ranks above everything.
                return int.MaxValue;  
            }


        
        }
    }
}
