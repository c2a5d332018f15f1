/*
 * Upgrades prefab data loaded by VLPrefabDataMgr to the newest serialized version through one
 * shared instance. When the header's serializedVersion is older than the latest version, it
 * renames legacy component types and stamps the header with the new version.
 */
using System.Collections.Generic;
using System.Globalization;
using FrameworkCore;

namespace FrameworkCore
{
    class VLPrefabUpdateMgr
    {
        private static VLPrefabUpdateMgr mInstance;

        // 最新版本号
        private int mLatestVersion = 2;

        public static VLPrefabUpdateMgr GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new VLPrefabUpdateMgr();
            }

            return mInstance;
        }

        public void Update(VLPrefabDataMgr mPrefabData)
        {
            if (mPrefabData == null)
            {
                return;
            }

            VLPrefabHead head = mPrefabData.GetPrefabHead();
            float version = 1;
            // Parsing uses the invariant culture, so "1.0" reads as 1, which is below 2 and
            // triggers the upgrade. A version that fails to parse skips the upgrade.
            if (float.TryParse(head.serializedVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out version) && version < mLatestVersion)
            {
                UpdateComponentType(mPrefabData);


                // The header is stamped "2", so running Update again on the same data changes
                // nothing.
                head.serializedVersion = mLatestVersion.ToString();
            }
        }

        /// <summary>
        /// 更新组件类型
        /// </summary>
        private void UpdateComponentType(VLPrefabDataMgr mPrefabData)
        {
            if (mPrefabData == null)
            {
                return;
            }

            string strOldComponentName = "VLResBehaviour";
            string strNewComponentName = "VLComponent";

            List<VLComponentData> mComponentDatas = mPrefabData.GetComponentDataList();
            for (int i = 0; i < mComponentDatas.Count; i++)
            {
                VLComponentData mData = mComponentDatas[i];
                if (mData != null)
                {
                    // Only an exact match of the old name is replaced; other componentType values
                    // are left as they are.
                    if (mData.componentType == strOldComponentName)
                    {
                        mData.componentType = strNewComponentName;
                    }
                }
            }
        }
    }
}
