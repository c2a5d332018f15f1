/*
 * Loads a fixed set of package options from a JSON file under the streaming assets folder and
 * exposes them as read-only properties. The first access to Instance constructs the object and
 * runs Init, which calls ReadSettingData. ReadSettingData parses the file with LitJson and copies
 * each key into a private field. Nothing else in the class writes those fields, so the values stay
 * as first read for the life of the instance.
 */
using System.IO;
using LitJson;
using UnityEngine;

namespace EvvoTix
{
    public class PackageSettingMgr
    {
        private static PackageSettingMgr _instance;
        /// <summary>
        /// Built when the instance is constructed, so it depends on Application.streamingAssetsPath
        /// being available at that point.
        /// </summary>
        private string _pathConfig = Application.streamingAssetsPath + "/PackageConfig/PackageSetting.json";

        private bool _showDefaultCharacter;
        private bool _showPlayMenu;
        private bool _isSetFov;
        private float _fov;
        private bool _isShowWeather;
        private bool _defaultPlayState;
        private bool _isCloseBird;
        private bool _isShowQRCode;
        private bool _isShowWebImage;
        private string _webImageID;
        private bool _autoHideQRCode;

        public static PackageSettingMgr Instance
        {
            get
            {
                // The first caller pays for the file read; every later caller gets the same object
                // with the cached values.
                if (_instance == null)
                {
                    // _instance is assigned before Init runs, so if reading throws, later calls
                    // return this instance with default field values and do not retry.
                    _instance = new PackageSettingMgr();
                    _instance.Init();
                }
                return _instance;
            }
        }

        public bool ShowDefaultCharacter
        {
            get
            {
                return _showDefaultCharacter;
            }
        }

        public bool ShowPlayMenu
        {
            get
            {
                return _showPlayMenu;
            }
        }

        public bool IsSetFov
        {
            get
            {
                return _isSetFov;
            }
        }

        public float Fov
        {
            get
            {
                return _fov;
            }
        }

        public bool IsShowWeather
        {
            get
            {
                return _isShowWeather;
            }
        }

        public bool DeafaultPlayState
        {
            get
            {
                return _defaultPlayState;
            }
        }

        public bool IsCloseBird
        {
            get
            {
                return _isCloseBird;
            }
        }

        public bool IsShowQRCode
        {
            get
            {
                return _isShowQRCode;
            }
        }

        public bool IsShowWebImage
        {
            get
            {
                return _isShowWebImage;
            }
        }

        public string WebImageID
        {
            get
            {
                return _webImageID;
            }
        }

        public bool AutoHideQRCode
        {
            get
            {
                return _autoHideQRCode;
            }
        }

        private void Init()
        {
            ReadSettingData();
        }

        private void ReadSettingData()
        {
            if (!string.IsNullOrEmpty(_pathConfig))
            {
                // File.ReadAllText throws if the file is missing, and the exception surfaces from
                // the Instance getter that triggered the read.
                string jsonText = File.ReadAllText(_pathConfig);
                JsonData data = LitJson.JsonMapper.ToObject(jsonText);
                _showDefaultCharacter = data["showDefaultCharacter"].AsBool();
                _showPlayMenu = data["showPlayMenu"].AsBool();
                _isSetFov = data["isSetFov"].AsBool();
                // fov is read whatever isSetFov holds; callers are left to check IsSetFov before
                // using Fov.
                _fov = data["fov"].AsFloat();
                _isShowWeather = data["isShowWeather"].AsBool();
                _defaultPlayState = data["defaultPlayState"].AsBool();
                _isCloseBird = data["isCloseBird"].AsBool();
                _isShowQRCode = data["isShowQRCode"].AsBool();
                _isShowWebImage = data["isShowWebImage"].AsBool();
                // This ID is read as text and is later inserted into the web page URL by
                // PlayInOrderImageManager.
                _webImageID = data["webImageID"].AsString();
                _autoHideQRCode = data["autoHideQRCode"].AsBool();
            }
        }
    }
}
