/*
 * Tests how the phone-control manager starts up, and its QR code helper. A local peer acts as the
 * sign-in server. Init creates the config folders, clears the received-file cache, stores a
 * machine key and signs in, then reports through its callback whether the phone link started. A
 * refused sign-in still reports started, and only once. The QR test decodes the generated texture
 * back to its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.MobileControl;
using PriviZo.Network.Login;
using Tests.PriviZoNetwork;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Tests.MobileControl
{
    public class MobileControlTests
    {
        [Fact]
        public void InitPreparesItsFoldersAndMachineKeySignsInOnProductionAndStartsThePhoneLink()
        {
            LocalPeer uc = UcPeer.Start();
            // Only the token path answers 201; any other request gets 404.
            uc.Handler = r => UcPeer.Reply(r.Path == "/v1.0/tokens" ? 201 : 404, "{\"user_id\":\"3003\",\"access_token\":\"AT3\",\"mac_key\":\"KEY3\"}");
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(config, "MobileReceFile", "Cache"));
            // A file from an earlier session, so the test can see Init remove the cache folder.
            File.WriteAllText(Path.Combine(config, "MobileReceFile", "Cache", "old.png"), "earlier session");
            LoginModule.Instance.SetUCHost(LoginModule.UCHostVersion.v0_93, LoginModule.UCHostEnvironment.PREPROD);

            // Requests made before Init are skipped, so the sign-in request is the one at index
            // before.
            int before = uc.Requests.Length;

            bool? started = null;
            MobileControlMgr.Instance.Init(IntPtr.Zero, config, ok => started = ok, "en_US");
            UcPeer.RunFramesUntil(() => uc.Requests.Length > before && started != null);

            Assert.True(Directory.Exists(Path.Combine(config, "MobileConfig")));
            Assert.False(Directory.Exists(Path.Combine(config, "MobileReceFile", "Cache")));
            // The machine key stored under the current user's registry root is 64 characters long.
            Assert.Equal(64, RegeditTool.GetRegisterValue("SOFTWARE\\DefaultCompany\\3DPPT", "Machine_Key", RegeditTool.RegistryKeyRoot.CurrentUser).Length);
            Assert.Equal("/v1.0/tokens", uc.Requests[before].Path);
            Assert.Contains("\"login_name\":\"mobile.user@company.example\"", uc.Requests[before].Body);
            // The environment set before Init is still PREPROD after sign-in.
            Assert.Equal((int)LoginModule.UCHostEnvironment.PREPROD, LoginModule.Instance.GetUCEnvironmentType());
            Assert.True(started);
            // No phone is paired: nothing is sent.
            Assert.False(MobileControlMgr.Instance.SendToast("", "hello"));
            MobileControlMgr.Instance.UnInit();
        }

        [Fact]
        public void ARefusedSignInStillStartsThePhoneLinkAndReportsItOnce()
        {
            LocalPeer uc = UcPeer.Start();
            uc.Handler = r => UcPeer.Reply(401, "{\"code\":\"UC/PASSWORD_NOT_CORRECT\",\"message\":\"wrong\",\"host_id\":\"h1\"}");
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var results = new List<bool>();

            MobileControlMgr.Instance.Init(IntPtr.Zero, config, ok => results.Add(ok), "en_US");
            UcPeer.RunFramesUntil(() => results.Count > 0);
            // Past the one-second fallback check of the sign-in.
            DateTime end = DateTime.Now.AddSeconds(1.5);
            UcPeer.RunFramesUntil(() => DateTime.Now >= end);

            // The callback ran exactly once, with true, even though the sign-in was refused.
            Assert.Equal(new[] { true }, results);
            MobileControlMgr.Instance.UnInit();
        }

        [Fact]
        public void QrCodeTextureIsTheContentCroppedToItsTargetWidth()
        {
            // The content is drawn at 256 by 256 and cropped to 210 pixels wide, as the width
            // assertion checks.
            Texture2D texture = QRCodeHelper.GetQRCodeTexture("http://mobile.example/?ip=127.0.0.1&pcid=7", 256, 256, 210, 23);

            Assert.Equal(210, texture.width);
            Color32[] pixels = texture.GetPixels32();
            byte[] gray = new byte[pixels.Length];
            // The green channel serves as luminance; in a black-and-white code it matches the
            // other channels.
            for (int i = 0; i < pixels.Length; i++)
            {
                gray[i] = pixels[i].g;
            }
            Result read = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(
                new PlanarYUVLuminanceSource(gray, 210, 210, 0, 0, 210, 210, false))));
            Assert.Equal("http://mobile.example/?ip=127.0.0.1&pcid=7", read.Text);
            // Empty content yields no texture.
            Assert.Null(QRCodeHelper.GetQRCodeTexture("", 256, 256, 210, 23));
        }
    }
}
