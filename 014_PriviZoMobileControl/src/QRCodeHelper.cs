/*
 * Turns a text string into a Unity texture holding its QR code: ZXing draws it at a full size, and
 * the result is then cropped to a smaller square. Also holds a helper that names the running
 * Windows version.
 */
using System;
using UnityEngine;
using ZXing;
using ZXing.QrCode;
using Random = System.Random;

namespace PriviZo.MobileControl
{
    public static class QRCodeHelper
    {
        /// <summary>
        /// Gets the QR code texture.
        /// </summary>
        /// <returns>The QR code texture.</returns>
        /// <param name="content">Content.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public static Texture2D GetQRCodeTexture(string content, int width, int height, int targetWidth, int targetSpace)
        {
            // Empty content returns null before any texture is created.
            if (string.IsNullOrEmpty(content))
            {
                LogHelper.Log("cls:QRCodeHelper func:GetQRCodeTexture:content is null or empty");
                return null;
            }

            // ZXing draws at width by height. The lines after it cut a targetWidth square starting
            // targetSpace pixels in from the bottom-left corner, which trims the margin. With
            // width 256, targetWidth 210 and targetSpace 23, the crop covers pixels 23 to 232,
            // leaving 23 pixels on each side.
            Texture2D newTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            Color32[] newColors = Encode(content, width,height);
            if (newColors == null)
            {
                LogHelper.Log("cls:QRCodeHelper func:GeTexture2D info: set color failed ");
            }

            newTexture.SetPixels32(newColors);
            newTexture.Apply();
            LogHelper.Log("##targetWidth:" + targetWidth+",targetSpace:"+targetSpace);
            Texture2D outTexture = new Texture2D(targetWidth, targetWidth, TextureFormat.ARGB32, false);
            outTexture.SetPixels(newTexture.GetPixels(targetSpace, targetSpace, targetWidth, targetWidth));
            outTexture.Apply();
            return outTexture;
        }

        /// <summary>
        /// Uses ZXing's BarcodeWriter set up for QR output at the requested size; Write returns the
        /// pixels as Color32 values, ready for SetPixels32.
        /// </summary>
        private static Color32[] Encode(string textForEncoding,int width,int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };
            return writer.Write(textForEncoding);
        }

        /// <summary>
        /// Get OS name
        /// </summary>
        /// <returns></returns>
        private static string GetOSVersion()
        {
            // Builds a major.minor string from the OS version and maps known pairs to names; for
            // example, 6.1 gives Windows7, and any other pair returns the full VersionString.
            switch (Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor)
            {
                case "5.0":
                    return "Windows2000";

                case "5.1":
                    return "WindowsXP";

                case "5.2":
                    return "Windows2003";

                case "6.0":
                    return "Windows2008";

                case "6.1":
                    return "Windows7";

                case "6.2":
                    return "Windows8";

                case "6.3":
                    return "Windows8.1";

                case "10.0":
                    return "Windows10";

                default:
                    return Environment.OSVersion.VersionString;
            }
        }
    }
}
