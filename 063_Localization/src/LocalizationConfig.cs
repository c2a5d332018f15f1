/*
 * Loads a JSON settings file from StreamingAssets into one shared ConfigParam and hands it out.
 * The read runs at startup and again from GetConfigParam until a read succeeds. Until then the
 * fields keep their defaults, all false.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace Localization
{
    public class LocalizationConfig
    {
        public class ConfigParam
        {
            public bool IsAuto;

            public bool IsTouch;

            public bool EnableI2Log;
        }

        private static ConfigParam param = new ConfigParam();
        private static bool bIsConfigReaded = false;

        /// <summary>
        /// With no argument, Unity calls this once after the first scene loads, so the settings are
        /// usually ready before game code asks for them.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void ReadConfig()
        {
            if (bIsConfigReaded)
            {
                return;
            }
            try
            {
                string strFilePath = Application.streamingAssetsPath + "/Localization/LocalizationConfig.json";
                StreamReader reader = new StreamReader(strFilePath);
                string strContent = reader.ReadToEnd();
                reader.Close();

                if (string.IsNullOrEmpty(strContent))
                {
                    Debug.AssertFormat(false, "file content is empty {0}", strFilePath);
                    return;
                }

                JsonData jd = JsonMapper.ToObject(strContent);
                if (null == jd)
                {
                    return;
                }

                if (JsonDataExtensions.IsNullOrEmpty(jd))
                {
                    return;
                }

                // The parsed data is turned back into text so that JsonUtility can fill the
                // existing param object field by field. Keys without a matching field are ignored.
                JsonUtility.FromJsonOverwrite(jd.ToJson(), param);

                bIsConfigReaded = true;


            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                bIsConfigReaded = false;
            }

        }

        public static ConfigParam GetConfigParam()
        {
            // Only the success path sets the flag, so every call retries the read until the file
            // parses.
            if (!bIsConfigReaded)
            {
                ReadConfig();
            }

            return param;
        }

    }

}
