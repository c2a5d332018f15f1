using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MultiLoader.Data
{
    /// <summary>
    /// One texture bundle of a package: its resource id and the textures packed into it, filled until it reaches
    /// PackageSize bytes.
    /// </summary>
    public class ABBuildInfo
    {
        /// <summary>
        /// Size limit of one bundle in bytes (10 MB unless the package data sets another).
        /// </summary>
        public static long PackageSize = 10 * 1024 * 1024;

        public string ResourceId { get; set; }

        /// <summary>
        /// Texture name -> path of the texture file.
        /// </summary>
        public Dictionary<string, string> Textures { get; set; }

        public long Size { get; set; }

        public ABBuildInfo()
        {
            ResourceId = Guid.NewGuid().ToString();
            Textures = new Dictionary<string, string>();
        }

        public bool HaveTheSameTextureInPackage(string textureName)
        {
            return Textures.ContainsKey(textureName);
        }

        /// <summary>
        /// Adds the texture, counted at the size of its file (or of its raw pixels when it has none); true when the
        /// bundle is full, so the next texture goes into a new one.
        /// </summary>
        public bool AddTexture(Texture texture, string texturePath)
        {
            Textures.Add(texture.name, texturePath);
            Size += File.Exists(texturePath) ? new FileInfo(texturePath).Length : (long)texture.width * texture.height * 4;
            return Size >= PackageSize;
        }
    }
}
