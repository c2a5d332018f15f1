using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Helpers of the flat-ODP reader: the base64 attributes the SDK writes (nd:e3d, nd:spPr, ...),
    /// colours written as "#RRGGBB", and files the SDK may still be writing.
    /// </summary>
    public static class PPTParseUtils
    {
        /// <summary>
        /// The UTF-8 text of a base64 attribute; an empty or missing one gives an empty string.
        /// </summary>
        public static string DecodeBase64(this string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        /// <summary>
        /// "#RRGGBB" or "RRGGBB" (an optional alpha pair after it) as an opaque colour; anything else
        /// gives black.
        /// </summary>
        public static RGBColor HexToColor(this string hex)
        {
            RGBColor color = RGBColor.Black;
            if (!string.IsNullOrEmpty(hex))
            {
                string digits = hex.Trim().TrimStart('#');
                uint value;
                if ((digits.Length == 6 || digits.Length == 8) && uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    if (digits.Length == 6)
                    {
                        value = (value << 8) | 0xFF;
                    }
                    color = new RGBColor(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
                }
            }
            return color;
        }

        /// <summary>
        /// A DrawingML colour element (a:srgbClr, or a:sysClr by its last colour) with its a:alpha
        /// (in thousandths of a percent) as the transparency.
        /// </summary>
        public static void ReadXmlColorInfo(NodeElement colorNode, ref ColorInfo colorInfo)
        {
            if (!colorNode.IsValid())
            {
                return;
            }
            switch (colorNode.GetName())
            {
                case "a:srgbClr":
                    colorInfo.BaseColor = HexToColor(colorNode.AttributeString("val"));
                    break;
                case "a:sysClr":
                    colorInfo.BaseColor = HexToColor(colorNode.AttributeString("lastClr"));
                    break;
            }
            NodeElement alphaNode = colorNode.FirstNode("a:alpha");
            if (alphaNode.IsValid() && alphaNode.HasAttribute("val"))
            {
                colorInfo.Transparency = 1f - alphaNode.AttributeFloat("val") / 100000f;
            }
        }

        /// <summary>
        /// True while another process holds the file open (the SDK still writing it).
        /// </summary>
        public static bool IsFileInUse(string filePath)
        {
            try
            {
                using (new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// Copies over any earlier copy, making the folder first.
        /// </summary>
        public static void CopyFile(string sourcePath, string targetPath)
        {
            string folder = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.Copy(sourcePath, targetPath, true);
        }
    }
}
