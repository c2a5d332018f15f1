/*
 * Keeps the user's graphics options in a JSON file and sets up ambient occlusion and brightness
 * for the main camera and any extra registered cameras. Init runs once with a base directory: it
 * loads or creates the settings, asks HardwareListManager for a level and applies that level only
 * on first start, then wires up the cameras and reapplies the stored ambient occlusion and
 * brightness. One PostProcessingProfile is shared and is attached only to the first camera that is
 * processed while no profile exists. Turning ambient occlusion off destroys that profile, and
 * turning it on builds a new one that reuses the same AmbientOcclusionModel.
 */
using Autofac;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.PostProcessing;
using GalroRo;
using Scene;
namespace SylaTec
{
    [Register(Singleton = true)]
    public class QualityManager
    {
        #region private
        /// <summary>
        /// Joined with the directory passed to Init.
        /// </summary>
        private string _qualitySettingsPath = "Config/CustomQuality.json";
        private string _qualitySettingsFile;
        /// <summary>
        /// 编辑器自定义图像质量设置数据
        /// </summary>
        private CustomQualitySettingsData _qualitySettings;

        /// <summary>
        /// Cameras from AddCamera; Init also walks this list, so cameras added before Init are
        /// covered.
        /// </summary>
        private List<Camera> _cameras = new List<Camera>();
        private PostProcessingProfile _postProcessingProfile;
        /// <summary>
        /// Kept across profile rebuilds, so its settings survive ambient occlusion being turned off
        /// and on again.
        /// </summary>
        private AmbientOcclusionModel _ambientOcclusionModel;
        /// <summary>
        /// Makes a second Init call a no-op.
        /// </summary>
        private bool _isInit = false;
        #endregion


        #region public
        public CustomQualitySettingsData CustomQualitySettings { get { return _qualitySettings; } set { _qualitySettings = value; } }
        //自定义图像质量设置数据
        #endregion


        private void LoadLocal()
        {
            // A missing file means a new install or a deleted config, so defaults are built and
            // saved at once.
            if (File.Exists(_qualitySettingsFile))
            {
                string content = File.ReadAllText(_qualitySettingsFile);
                _qualitySettings = JsonConvert.DeserializeObject<CustomQualitySettingsData>(content);
            }
            else
            {
                _qualitySettings = new CustomQualitySettingsData();
                _qualitySettings.firstStart = true;
                _qualitySettings.brightness = 1;
                _qualitySettings.frameRateLimit = 30;
                _qualitySettings.dynamicAA = 0;
                _qualitySettings.aoOn = false;
                _qualitySettings.firstTotalQualityLow = false;
                _qualitySettings.firstTextureLow = false;
                _qualitySettings.firstAALow = false;
                _qualitySettings.firstShadowLow = false;
                _qualitySettings.firstAOLow = false;
                _qualitySettings.firstTotalQualityHigh = false;
                _qualitySettings.firstTextureHigh = false;
                _qualitySettings.firstAAHigh = false;
                _qualitySettings.firstShadowHigh = false;
                _qualitySettings.firstAOHigh = false;
                // Writes firstStart = true; Init clears it after applying the hardware level and
                // saves again.
                SaveLocal();
            }
        }

        public void SaveLocal()
        {
            JsonHelper.SaveConfig(_qualitySettings, _qualitySettingsFile);
        }

        public void Init(string path)
        {
            if (_isInit == false)
            {
                _qualitySettingsFile = Path.Combine(path, _qualitySettingsPath);

                LoadLocal();
                
                #region 新安装或者删除配置文件了，则通过配置表获取当前硬件级别
                // Must come after LoadLocal, because the calculation can call SetAmbientOcclusion,
                // which writes into _qualitySettings; it runs on every start, so it can set aoOn
                // even when no level is applied.
                DependencyInjection.Container.Resolve<HardwareListManager>().CalcQualityByHardware();
                if (_qualitySettings.firstStart)
                {
                    // Only on first start is the hardware level pushed into Unity quality and
                    // PlayerPrefs; later starts keep the level already stored.
                    DependencyInjection.Container.Resolve<HardwareListManager>().SetQualityByHardware();
                    _qualitySettings.firstStart = false;
                    SaveLocal();
                }
                #endregion

                MonoSingleton<CustomDynamicFrameRate>.Instance.Init();

                CameraManager.MainCamera.gameObject.AddComponent<Brightness>();
                // Gets the profile only if none exists yet; later cameras in the loop are skipped
                // once it does.
                NewPostProcessingProfile(CameraManager.MainCamera);
                for (int i = 0; i < _cameras.Count; i++)
                {
                    NewPostProcessingProfile(_cameras[i]);
                }
                // Reapplies the saved flag; false destroys the profile that was just attached.
                SetAmbientOcclusion(CustomQualitySettings.aoOn);

                ChangeBrightness(_qualitySettings.brightness);
                _isInit = true;
            }
        }

        /// <summary>
        /// A duplicate camera is not listed twice, but it still gets the Brightness component and a
        /// profile attempt on every call.
        /// </summary>
        public void AddCamera(Camera cam)
        {
            if (!_cameras.Contains(cam))
            {
                _cameras.Add(cam);
            }

            cam.gameObject.GetOrAddComponent<Brightness>();
            NewPostProcessingProfile(cam);
        }

        public void ChangeBrightness(float brightness)
        {
            Brightness.ChangeBrightness(brightness);
        }

        public void SetAmbientOcclusion(bool isOn)
        {
            // Changes the setting in memory only; SaveLocal must be called to keep it.
            _qualitySettings.aoOn = isOn;
            if (isOn)
            {
                NewPostProcessingProfile(CameraManager.MainCamera);
                for (int i = 0; i < _cameras.Count; i++)
                {
                    NewPostProcessingProfile(_cameras[i]);
                }

                // A newly built profile already has occlusion enabled; this also covers a profile
                // that already existed.
                _postProcessingProfile.ambientOcclusion.enabled = isOn;
            }
            else
            {
                if (_postProcessingProfile != null)
                {
                    // Rebuilding later relies on Unity's null comparison treating the destroyed
                    // profile as null; the PostProcessingBehaviour component stays on the camera.
                    Object.Destroy(_postProcessingProfile);
                }
            }
        }

        private void NewPostProcessingProfile(Camera camera)
        {
            // Nothing happens while a profile exists, so the profile stays on a single camera.
            if (_postProcessingProfile == null && camera != null && camera.gameObject != null)
            {
                _postProcessingProfile = new PostProcessingProfile();
                var behaviour = camera.gameObject.GetOrAddComponent<PostProcessingBehaviour>();
                behaviour.profile = _postProcessingProfile;
                if (_ambientOcclusionModel == null)
                {
                    _ambientOcclusionModel = new AmbientOcclusionModel();
                }
                _postProcessingProfile.ambientOcclusion = _ambientOcclusionModel;
                _postProcessingProfile.ambientOcclusion.enabled = true;
            }
        }
        /// <summary>
        /// Serialized by field name, so a renamed field loads as its default from existing files.
        /// </summary>
        public class CustomQualitySettingsData
        {
            public bool firstStart;
            public float brightness;
            public int frameRateLimit;
            public int dynamicAA;
            public bool aoOn;
            public bool firstTotalQualityLow;
            public bool firstTextureLow;
            public bool firstAALow;
            public bool firstShadowLow;
            public bool firstAOLow;

            public bool firstTotalQualityHigh;
            public bool firstTextureHigh;
            public bool firstAAHigh;
            public bool firstShadowHigh;
            public bool firstAOHigh;
        }
    }
}
