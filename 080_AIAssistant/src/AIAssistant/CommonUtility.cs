/*
 * Collects static helpers used around the assistant: cropping a texture to a pixel rectangle
 * measured from the bottom-left, building per-ID photo paths under the local temp folder,
 * rewriting text before it is spoken or shown in a bubble, and parsing vector and transform values
 * from parenthesised comma-separated strings. The helpers share no state apart from two fixed
 * replacement tables read by the text filters, and they need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;

namespace AIAssistant
{
    /// <summary>
    /// 角色的截图. 左下角为零点 
    /// </summary>
    public class CommonUtility
    {
        /// <summary>
        /// 中文数值替换数字
        /// </summary>
        static Dictionary<string, string> NUMBER_TABLE = new Dictionary<string, string>
                                                        {
                                                           {"零","0"},
                                                           {"一","1"},
                                                           {"二","2"},
                                                           {"三","3"},
                                                           {"四","4"},
                                                           {"五","5"},
                                                           {"六","6"},
                                                           {"七","7"},
                                                           {"八","8"},
                                                           {"九","9"},
                                                        };
        /// <summary>
        /// 用于过滤特殊的播音文本
        /// </summary>
        static Dictionary<string, string> speechText_fileter = new Dictionary<string, string>{
                                                        {"101", "妖零妖"},
                                                        {"cyvovel", "sky mind"},
                                                        {"+", "加"},
                                                        {"=", "等于"},
                                                        {"\\n", "\n"},
                                                    };

        /// <summary>
        /// 裁剪区域，以像素为单位，从左下角开始
        /// </summary>
        public struct CutRect
        {
            public int pixelLeft;
            public int pixelWidth;
            public int pixelBottom;
            public int pixelHeight;
        }

        /// <summary>
        /// 用于裁剪传入的贴图
        /// </summary>
        /// <param name="cutPixelRect">裁剪区域，从左下角开始，以像素为单位</param>
        public static Texture2D GetCutTexture(Texture2D resourceTex, CutRect cutPixelRect)
        {
            // Left and bottom are clamped into 0..width and 0..height, then width and height are
            // cut back so the rectangle ends at the texture edge; e.g. on a 100x80 texture, left
            // 90 with width 30 becomes width 10, and left -10 becomes 0.
            if (resourceTex != null)
            {             
                cutPixelRect.pixelLeft = cutPixelRect.pixelLeft < 0 ? 0 : cutPixelRect.pixelLeft;
                cutPixelRect.pixelLeft = cutPixelRect.pixelLeft > resourceTex.width ? resourceTex.width : cutPixelRect.pixelLeft;
                if (cutPixelRect.pixelLeft + cutPixelRect.pixelWidth > resourceTex.width)
                {
                    cutPixelRect.pixelWidth = resourceTex.width - cutPixelRect.pixelLeft;
                }
                cutPixelRect.pixelBottom = cutPixelRect.pixelBottom < 0 ? 0 : cutPixelRect.pixelBottom;
                cutPixelRect.pixelBottom = cutPixelRect.pixelBottom > resourceTex.height ? resourceTex.height : cutPixelRect.pixelBottom;
                if (cutPixelRect.pixelBottom + cutPixelRect.pixelHeight > resourceTex.height)
                {
                    cutPixelRect.pixelHeight = resourceTex.height - cutPixelRect.pixelBottom;
                }
                if (cutPixelRect.pixelLeft >= 0 && 
                    cutPixelRect.pixelLeft <= resourceTex.width &&
                    cutPixelRect.pixelLeft + cutPixelRect.pixelWidth <= resourceTex.width &&
                    cutPixelRect.pixelBottom >= 0 &&
                    cutPixelRect.pixelBottom <= resourceTex.height &&
                    cutPixelRect.pixelBottom + cutPixelRect.pixelHeight <= resourceTex.height)

                {
                    // The crop is a new texture owned by the caller, and GetPixels requires the
                    // source texture to be readable; Compress(true) converts the crop to a
                    // compressed format before Apply uploads it.
                    Texture2D texCut = new Texture2D(cutPixelRect.pixelWidth, cutPixelRect.pixelHeight, TextureFormat.ARGB32, false);
                    Color[] t = resourceTex.GetPixels(cutPixelRect.pixelLeft, cutPixelRect.pixelBottom, cutPixelRect.pixelWidth, cutPixelRect.pixelHeight);
                    texCut.SetPixels(t);
                    texCut.Compress(true);
                    texCut.Apply();
                    return texCut;
                }
            }
            // A null source returns null, and a rectangle that fails the bounds check returns the
            // source texture itself rather than a copy.
            return resourceTex;
        }     
        /// <summary>
        /// 获取图片存储路径
        /// </summary>
        public static string GetPhotoSaveFile(string fileId, string prefix = "")
        {
            // For fileId "abc" and prefix "s_" this gives
            // PATH_LocalTemp/PATH_Dir_Photo/abc/s_abc.jpg, so each ID gets its own folder.
            string saveFile = Path.Combine(StrConfig.PATH_LocalTemp, StrConfig.PATH_Dir_Photo);
            saveFile = Path.Combine(saveFile, fileId);
            string fileName = prefix + fileId + ".jpg";
            saveFile = Path.Combine(saveFile, fileName);

            return saveFile;
        }
        public static string GetRoamingPath(string fileId)
        {
            string ret = string.Empty;
            ret = Path.Combine(StrConfig.PATH_LocalTemp, StrConfig.PATH_Dir_Photo);
            // Gives the same folder that GetPhotoSaveFile uses, with a trailing '/' appended.
            ret = Path.Combine(ret, fileId) + "/";
            return ret;
        }

        /// <summary>
        /// 替换数值
        /// </summary>
        public static string GetNumberLower(string resource)
        {
            string temp = resource;
            // Replaces each of the ten listed Chinese digit characters one at a time, e.g. "一零五"
            // becomes "105"; other numeral characters are left as they are.
            foreach (var item in NUMBER_TABLE)
            {
                temp = temp.Replace(item.Key, item.Value);
            }
            return temp;
        }

        /// <summary>
        /// 过滤用于角色播放音频特殊字符串
        /// </summary>
        public static string FiltSpecialSpeechText(string resource)
        {
            // Null or empty input becomes an empty string, unlike FiltBubbleText, which passes
            // null through.
            if (string.IsNullOrEmpty(resource))
            {
                return string.Empty;
            }
            else
            {
                string temp = resource;
                // Replacements run in the table's enumeration order, each over the text already
                // changed by earlier ones; the last key is a backslash followed by n, which
                // becomes a real line break.
                foreach (var item in speechText_fileter)
                {
                    temp = temp.Replace(item.Key, item.Value);
                }
                return temp;
            }          
        }
        /// <summary>
        /// 过滤网站地址
        /// </summary>
        public static string FiltWebUrl(string resource)
        {
            Regex reg = new Regex(@"((http|https)://)?(www.)?[a-z0-9\.]+(\.(com|info|net|cn|com\.cn|com\.net|net\.cn))(/[^\s\n]*)?");
            string temp = resource;
            MatchCollection mcGroup = reg.Matches(temp);
            foreach (Match mc in mcGroup)
            {
                var value = mc.Value;
                temp = temp.Replace(value, "");
            }
            return temp;
        }
        public static string FiltBubbleText(string resource)
        {
            string temp = resource;
            if (!string.IsNullOrEmpty(temp))
            {
                // Turns every backslash-n pair into a line break; null stays null.
                temp = temp.Replace("\\n", "\n");
            }
            return temp;
        }


        public static void ParseVector3(string resource, out Vector3 data)
        {
            data = new Vector3();
            string temp = resource;
            temp = temp.Replace("(", "");
            temp = temp.Replace(")", "");
            // Expects "(x,y,z)"; e.g. "(1,2.5,3)" gives (1, 2.5, 3). Any other number of parts
            // leaves the zero vector, and a part that fails to parse becomes 0 because TryParse
            // writes 0 on failure. Parsing uses the current culture's number format.
            var valueItems = temp.Split(',');
            if (valueItems.Length == 3)
            {
                float.TryParse(valueItems[0], out data.x);
                float.TryParse(valueItems[1], out data.y);
                float.TryParse(valueItems[2], out data.z);
            }
        }
        public static void ParseTransformInfo(string resource, out Vector3 position, out Quaternion quaternion, out Vector3 scale)
        {
            position = new Vector3();
            // new Quaternion() is all zeros, not identity, and callers get it when the rotation
            // group is missing or has the wrong count.
            quaternion = new Quaternion();
            scale = new Vector3();
            string temp = resource;
            // The three groups must be joined by exactly "),(" with no spaces, e.g.
            // "(0,1,2),(0,0,0,1),(1,1,1)"; that separator becomes '|' before the remaining
            // parentheses are stripped.
            temp = temp.Replace("),(", "|");
            temp = temp.Replace("(", "");
            temp = temp.Replace(")", "");
            var valueItems = temp.Split('|');
            if (valueItems.Length == 3)
            {
                var posItems = valueItems[0].Split(',');
                if (posItems.Length == 3)
                {
                    float.TryParse(posItems[0], out position.x);
                    float.TryParse(posItems[1], out position.y);
                    float.TryParse(posItems[2], out position.z);
                }
                var quatItems = valueItems[1].Split(',');
                if (quatItems.Length == 4)
                {
                    float.TryParse(quatItems[0], out quaternion.x);
                    float.TryParse(quatItems[1], out quaternion.y);
                    float.TryParse(quatItems[2], out quaternion.z);
                    float.TryParse(quatItems[3], out quaternion.w);
                }
                var scaleItems = valueItems[2].Split(',');
                if (scaleItems.Length == 3)
                {
                    float.TryParse(scaleItems[0], out scale.x);
                    float.TryParse(scaleItems[1], out scale.y);
                    float.TryParse(scaleItems[2], out scale.z);
                }
            }
        }

        public static void ParseRichTextForSpeek(string content, out string speechText, out string bubbleText)
        {
            var TAG_BubbleStart = "<bubbleText>";
            var TAG_BubbleEnd = "</bubbleText>";

            speechText = content;
            bubbleText = content;
            // Only text wrapped entirely in the bubble tags is bubble-only: speech becomes empty
            // and the bubble gets the text with every tag occurrence removed, e.g.
            // "<bubbleText>Hi</bubbleText>" gives speech "" and bubble "Hi". Otherwise both
            // outputs are the full content.
            if (content.StartsWith(TAG_BubbleStart) && content.EndsWith(TAG_BubbleEnd))
            {
                speechText = string.Empty;
                bubbleText = content.Replace(TAG_BubbleStart, string.Empty).Replace(TAG_BubbleEnd, string.Empty);
            }
        }
         

   
    }
}
