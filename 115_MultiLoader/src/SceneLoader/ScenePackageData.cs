/*
 * Holds pack settings: the LOD list, target platforms as bit flags, output and thumbnail paths,
 * and bundle size in megabytes. Setting PackageSize also writes the byte size into the static
 * ABBuildInfo.PackageSize, so the last value set on any instance applies to all bundles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MultiLoader.Data;
namespace MultiLoader.SceneLoader
{
    [SerializeField]
    public class ScenePackageData
    {
        public List<LODInfo> packLODInfo { get; set; }

        public BuildTarget BuildTargets { get; set; }
        /// <summary>
        /// 默认打包的路径
        /// </summary>
        public string PackagePath { get; set; }

        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string ThumbnailPath { get; set; }

        private int m_PackageSize = 10;
        public int PackageSize
        {
            get
            {
                return m_PackageSize;
            }
            set
            {
                m_PackageSize = value;
                // Megabytes to bytes: the default 10 becomes 10 * 1024 * 1024 = 10485760.
                ABBuildInfo.PackageSize = m_PackageSize * 1024 * 1024;
            }
        }

        public ScenePackageData()
        {
            packLODInfo = new List<LODInfo>();
            BuildTargets = BuildTarget.NoPlatform;
            PackagePath = "";
            // Runs the setter so the static bundle size is set as soon as an instance is built,
            // including during deserialization before any stored value is applied.
            PackageSize = m_PackageSize;
        }

        #region LOD
        public int GetLODInfoCount()
        {
            return packLODInfo.Count;
        }

        public LODInfo GetLOD(int index)
        {
            if (index < 0 || index >= packLODInfo.Count)
            {
                throw new Exception("GetLOD wrong index " + index);
            }

            return packLODInfo[index];
        }

        /// <summary>
        /// A count of 0 replaces the list. Shrinking drops entries from the end, and growing clones
        /// the last entry, or adds a new LODInfo when the list is empty. Example: one entry and
        /// count 3 gives two clones of it.
        /// </summary>
        public void SetLODInfoCount(int count)
        {
            if (count == 0)
            {
                packLODInfo = new List<LODInfo>();
                return;
            }
            while (packLODInfo.Count > count)
            {
                packLODInfo.RemoveAt(packLODInfo.Count - 1);
            }

            while (packLODInfo.Count < count)
            {
                packLODInfo.Add(packLODInfo.Count == 0 ? new LODInfo() : packLODInfo[packLODInfo.Count - 1].Clone());
            }
        }
        #endregion

        #region Platform
        public void AddPackagePlatform(BuildTarget buildTarget)
        {
            // Warns if every requested bit is already set, but ORs anyway; e.g. with
            // Window|Android = 3, adding Android warns and leaves 3.
            if ((buildTarget & BuildTargets) == buildTarget)
            {
                Debug.LogWarning("BuildTarget has already have " + buildTarget);
            }
            BuildTargets |= buildTarget;
        }

        public void RemovePackagePlatform(BuildTarget buildTarget)
        {
            if ((buildTarget & BuildTargets) != buildTarget)
            {
                Debug.LogWarning("BuildTarget don't have the target: " + buildTarget);
            }

            // AND NOT clears only the given bits; e.g. 3 & ~2 = 1 leaves Window.
            BuildTargets &= ~buildTarget;
        }
        public void SetAllPackagePlatform()
        {
            BuildTargets = BuildTarget.AllPlatform;
        }

        public void RemoveAllPackagePlatform()
        {
            BuildTargets = BuildTarget.NoPlatform;
        }
        #endregion
    }
}
