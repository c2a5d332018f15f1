/*
 * Renders a string as a 256 by 256 QR code into a Unity Texture2D through ZXing. As a component it
 * keeps one texture, which Awake creates and SetTexture refills, and exposes it through
 * EncodedTexture. A null or empty string only clears that reference. The static GetTexture builds
 * a fresh texture on each call and touches no component state.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;

namespace PriviZo.TcpModule
{
    public class QRCodetexture : MonoBehaviour
    {

        private Texture2D _encodedTexture;
        private const int Code_Width = 256;
        private const int Code_Height = 256;

        public Texture2D EncodedTexture
        {
            get { return _encodedTexture; }
        }

        private void Awake()
        {
            _encodedTexture = new Texture2D(Code_Width, Code_Height);
        }

        /// <summary>
        /// BarcodeWriter returns the image as Color32 pixels sized width by height, in the layout
        /// SetPixels32 expects.
        /// </summary>
        private static Color32[] Encode(string textForEncoding, int width, int height)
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

        public void SetTexture(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (_encodedTexture == null)
                {
                    _encodedTexture = new Texture2D(Code_Width, Code_Height);
                }
                else if (_encodedTexture.format != TextureFormat.RGBA32 && _encodedTexture.format != TextureFormat.ARGB32)
                {
                    // Only RGBA32 or ARGB32 textures are reused; a texture in any other format is
                    // destroyed and replaced by a new default one before the pixels are written.
                    Destroy(_encodedTexture);
                    _encodedTexture = new Texture2D(Code_Width, Code_Height);
                }

                var colors = Encode(url, _encodedTexture.width, _encodedTexture.height);
                if (colors == null)
                {
                    Debug.Log("## Uni Output ## cls:RoomServerManager func:SetTexture info: set color failed ");
                }
                _encodedTexture.SetPixels32(colors);
                // Pixels are written first, then compressed at high quality, and Apply then makes
                // the GPU copy match.
                _encodedTexture.Compress(true);
                _encodedTexture.Apply();
            }
            else
            {
                _encodedTexture = null;
            }
        }


        public static Texture2D GetTexture(string url)
        {
            Texture2D encodedTexture = null;
            // Unlike SetTexture, only null returns null here, so an empty string still goes to the
            // encoder.
            if (url != null)
            {
                if (encodedTexture == null)
                {
                    encodedTexture = new Texture2D(Code_Width, Code_Height);
                }

                var colors = Encode(url, encodedTexture.width, encodedTexture.height);
                encodedTexture.SetPixels32(colors);
                encodedTexture.Compress(true);
                encodedTexture.Apply();
            }

            return encodedTexture;
        }
    }
}
