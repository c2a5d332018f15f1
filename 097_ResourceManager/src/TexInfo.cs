/*
 * Describes a custom texture to upload, and writes that texture as a PNG to its path on
 * construction so CommitToNDR.CommitTex can send the file. The same path also serves as the logo
 * path. typeIndex is cast to TexType by value.
 */
using System.IO;
using CommonUtility;
using UnityEngine;

namespace ResourceManager
{
    public struct TexInfo
    {
        public readonly string title;
        public readonly string type;
        public readonly string tag;   //标签
        public readonly string path;
        public readonly string logoPath;
        public readonly TexType textpye;
        readonly Texture2D tex;

        public TexInfo(string name,Texture2D tex,int typeIndex,string tag,string path)
        {
            this.tex = tex;
            this.title = name;
            this.type = "CustomImage";
            this.path = path;
            this.tag = tag;
            this.logoPath = path;
            this.textpye = (TexType)typeIndex;

            // Constructing a TexInfo therefore writes to disk, and tex must be non-null for the
            // encode to work.
            CreateLocalCache();
        }

        private void CreateLocalCache()
        {
            byte[] bytes = tex.EncodeToPNG();
            CommonUtility.CommonUtility.MakeSureFolderExistsInStreamingAssets("CustomImages");
            // WriteAllBytes overwrites any existing file at path. Only the "CustomImages" folder
            // is ensured, so path must point into a folder that already exists.
            File.WriteAllBytes(path, bytes);
        }
    }
}
