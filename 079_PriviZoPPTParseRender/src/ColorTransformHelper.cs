/*
 * Builds a Windows color management transform from a caller-supplied ICC profile to the system
 * sRGB profile, then uses it to convert single CMYK colors to RGB. Init must run first. It reads
 * the sRGB profile file found by GetSRGBProfilePath and copies both profile byte arrays into
 * unmanaged ProfileFilename blocks. It opens both with OpenColorProfile and passes the two handles
 * to CreateColorTransform, which stores the result in _colorTransform. Every later TranslateColor
 * call reuses that stored transform.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.IO;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// 颜色管理帮助类.
    /// </summary>
    internal class ColorTransformHelper
    {

         /// <summary>
         /// Sequential layout lets the struct be marshaled field by field into the unmanaged block
         /// that OpenColorProfile reads. The constructor copies the buffer into HGlobal memory that
         /// the caller must free; Init does this in its finally block.
         /// </summary>
         [StructLayout(LayoutKind.Sequential)]
        private struct ProfileFilename
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint type;
            public IntPtr profileData;
            public uint dataSize;
            public ProfileFilename(byte[] buffer)
            {
                type = 2u;
                profileData = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, profileData, buffer.Length);
                dataSize = (uint)buffer.Length;
            }
        }

        /// <summary>
        /// Only CreateColorTransform sets this. It stays null until Init succeeds, and
        /// TranslateColor passes it to the native call as it is.
        /// </summary>
        private ColorTransformHandle _colorTransform;

        /// <summary>
        /// Throws if either profile fails to open or the transform cannot be created. The unmanaged
        /// blocks and the profile data copies are freed in finally in both cases.
        /// </summary>
        public void Init(byte[] iccBuffer)  
        {
            string srgbProfileName = GetSRGBProfilePath();

            //读取SRGB.icm的二进制数组
            byte[] srgbIccBuffer = File.ReadAllBytes(srgbProfileName);

            //构造源配置文件信息-SRGB  
            ProfileFilename pfname1 = new ProfileFilename(srgbIccBuffer);

            // These are declared before try with zero values so finally can free whatever was
            // allocated before a failure. Freeing a zero pointer does nothing, and pfname2 stays
            // default until the destination profile is built.
            IntPtr unmanSourceProfile = IntPtr.Zero;
            IntPtr unmanDestinationProfile = IntPtr.Zero;
            ProfileFilename pfname2 = default(ProfileFilename);

            try
            {
                // 申请非托管的内存空间  
                unmanSourceProfile = Marshal.AllocHGlobal(Marshal.SizeOf(pfname1));
                Marshal.StructureToPtr(pfname1, unmanSourceProfile, true);
                //打开源Profile  
                SafeProfileHandle sourceProfile =
                    Mscms.OpenColorProfile(unmanSourceProfile,
                          (uint)ProfileAccess.PROFILE_READ,
                          (uint)ProfileSharingMode.FILE_SHARE_READ,
                            (uint)ProfileDisposition.OPEN_EXISTING);
                //判断打开结果  
                if (sourceProfile == null || sourceProfile.IsInvalid)
                {
                    // The code embeds the HRESULT made from the last Win32 error, which the failed
                    // OpenColorProfile call set.
                    throw new Exception("Code:" + Marshal.GetHRForLastWin32Error());
                }

                //构造目标配置文件信息－ 印刷图像的ICC文件 
                pfname2 = new ProfileFilename(iccBuffer);

                unmanDestinationProfile = Marshal.AllocHGlobal(Marshal.SizeOf(pfname2));
                Marshal.StructureToPtr(pfname2, unmanDestinationProfile, true);
                //打开目标Profile  
                SafeProfileHandle destinationProfile =
                    Mscms.OpenColorProfile(unmanDestinationProfile,
                          (uint)ProfileAccess.PROFILE_READ,
                          (uint)ProfileSharingMode.FILE_SHARE_READ,
                            (uint)ProfileDisposition.OPEN_EXISTING);
                //判断打开结果  
                if (destinationProfile == null || destinationProfile.IsInvalid)
                    throw new Exception("Code:" + Marshal.GetHRForLastWin32Error());


                // 创建Color Transform handle  
                CreateColorTransform(destinationProfile, sourceProfile);
                //不能关闭
            }
            finally
            {
                // Frees both marshaled struct blocks first, then the two profile byte copies that
                // the ProfileFilename constructors allocated.
                Marshal.FreeHGlobal(unmanSourceProfile);
                unmanSourceProfile = IntPtr.Zero;
                Marshal.FreeHGlobal(unmanDestinationProfile);
                unmanDestinationProfile = IntPtr.Zero;
                Marshal.FreeHGlobal(pfname1.profileData);
                Marshal.FreeHGlobal(pfname2.profileData);
            }
        }
             

        /// <summary>  
        /// 获取Windows自带的SRGB.icm路径  
        /// </summary>  
        /// <returns></returns>  
        private string GetSRGBProfilePath() 
        {  
            // The builder and size both allow 260 characters. The size written back through out is
            // never read; the path comes from the builder.
            StringBuilder sb = new StringBuilder(260);  
            uint size = 260;  
            const uint COLOR_SPACE_SRGB = 1934772034;  
            // The return value is ignored. If the lookup fails, the builder stays empty, and
            // File.ReadAllBytes in Init then throws on the empty path.
            Mscms.GetStandardColorSpaceProfile(IntPtr.Zero, COLOR_SPACE_SRGB, sb, out size);  
            return sb.ToString();  
        }


        /// <summary>
        /// 创建ColorTransform处理句柄
        /// </summary>
        /// <param name="sourceProfile"></param>
        /// <param name="destinationProfile"></param>
        [SecurityCritical]
        private void CreateColorTransform(SafeProfileHandle sourceProfile, SafeProfileHandle destinationProfile)
        {
            // Note- addRef can't fail (byt return false in some abnormal cases)
            bool addRef = true;
            // DangerousAddRef keeps both native profiles alive while their raw handle values are
            // in use. Each AddRef is paired with a DangerousRelease in finally.
            sourceProfile.DangerousAddRef(ref addRef);
            destinationProfile.DangerousAddRef(ref addRef);


            try
            {
                // Array order sets the chain order, with the first argument's profile first. Init
                // passes the profile built from the image's ICC data first and sRGB second, so the
                // transform maps from that profile to sRGB.
                IntPtr[] handle = new IntPtr[]
                {
                    sourceProfile.DangerousGetHandle(),
                    destinationProfile.DangerousGetHandle()
                };

                // The code gives one Perceptual intent per profile, so the intent count matches
                // the handle count of two.
                uint[] temp = new uint[] {
                        (uint)ColorRenderingIntent.Perceptual,
                        (uint)ColorRenderingIntent.Perceptual
                    };

                _colorTransform =
                    Mscms.CreateMultiProfileTransform(handle,
                        (uint)handle.Length,
                        temp,
                        (uint)temp.Length,
                        131075u,
                        0u);
            }
            finally
            {
                sourceProfile.DangerousRelease();
                destinationProfile.DangerousRelease();
            }
            // This check runs after the references are released, so they are dropped even when
            // creation failed.
            if (_colorTransform == null || _colorTransform.IsInvalid)
            {
                throw new Exception("Code:" + Marshal.GetHRForLastWin32Error());
            }
        }

        /// <summary>  
        /// 颜色转换  
        /// </summary>  
        public void TranslateColor(MCMYKColor inColor,out MRGBColor outColor)
        {
            // Converts exactly one color: inColor is read as COLOR_CMYK and the result is written
            // to outColor as COLOR_RGB, through the transform that Init built.
            Mscms.TranslateColors(_colorTransform,
                        ref inColor,
                        (uint)1,
                        (uint)ColorType.COLOR_CMYK,
                        out outColor,
                        (uint)ColorType.COLOR_RGB);

        }
    }
}
