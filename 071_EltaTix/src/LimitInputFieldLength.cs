/*
 * Cuts the InputField's text to CharacterLimit, measured by one of four encodings. Check passes a
 * shortened copy to the LimitStringHelper method that matches m_SplitType and writes the result
 * back to the field.
 */
using UnityEngine;
using UnityEngine.UI;
namespace EltaTix
{
    [RequireComponent(typeof(InputField))]
    public class LimitInputFieldLength : MonoBehaviour
    {
        public InputField input;
        public void Check()
        {
            input.text = GetSplitName(m_SplitType);
        }
        
        public string GetSplitName(SplitType checkType)
        {
            // Keeps at most CharacterLimit + 1 characters before the helper measures the text.
            // With the default limit of 10, a 15-character entry passes only its first 11
            // characters on.
            string tmp_text =input.text.Substring(0,input.text.Length < (CharacterLimit+1) ? input.text.Length : CharacterLimit + 1);
            if (checkType == SplitType.ASCII)
            {
                return LimitStringHelper.SplitNameByASCII(tmp_text,CharacterLimit);
            }
            else if (checkType == SplitType.GB)
            {
                return LimitStringHelper.SplitNameByGB(tmp_text,CharacterLimit);
            }
            else if (checkType == SplitType.Unicode)
            {
                return LimitStringHelper.SplitNameByUnicode(tmp_text,CharacterLimit);
            }
            else if (checkType == SplitType.UTF8)
            {
                return LimitStringHelper.SplitNameByUTF8(tmp_text,CharacterLimit);
            }

            // Reached only for a value outside the four members. Numbering starts at 1, so an
            // uninitialized 0 clears the field.
            return string.Empty;
        }
        
        public int CharacterLimit = 10;
        public SplitType m_SplitType = SplitType.ASCII;
        public enum SplitType
        {
            ASCII=1,
            GB,
            Unicode,
            UTF8
        }
    }
}
