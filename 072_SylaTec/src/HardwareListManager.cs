/*
 * Picks a graphics quality level (0, 3 or 5) from the GPU vendor and device name, and later
 * applies it both to Unity's QualitySettings and to the quality value that RegistryManager keeps
 * in PlayerPrefs. CalcQualityByHardware stores the level in _hardwareLevel, and
 * SetQualityByHardware only applies that stored value, so the calculation has to run first; until
 * then the level is 0. Some GPU matches also switch ambient occlusion on through the
 * QualityManager singleton. A separate score-based path loads a JSON list of CPU and GPU names
 * with scores from streaming assets, adds up the scores of the entries that match, and maps the
 * total to levels 0–5 in bands of 10.
 */
using Autofac;
using Newtonsoft.Json;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using GalroRo;
using Scene;
namespace SylaTec
{
    [Register(Singleton = true)]
    public class HardwareListManager
    {
        HardwareList _hardwareList;
        /// <summary>
        /// Relative path, joined with Application.streamingAssetsPath in LoadLocal.
        /// </summary>
        string _hardwareListPath = "Config/HardwareList.json";
        /// <summary>
        /// Used directly as a Unity quality index by SetSystemQuality.
        /// </summary>
        int _hardwareLevel;
        public int HardwareLevel { get { return _hardwareLevel; } set { _hardwareLevel = value; } }

        /// <summary>
        /// 通过硬件配置计算设置质量等级
        /// </summary>
        public void CalcQualityByHardware()
        {
            // Lower-casing makes the compare case-insensitive, but the whole vendor string must
            // equal "intel"; any longer vendor string goes to the else branch.
            if (SystemInfo.graphicsDeviceVendor.ToLower() == "intel")
            {
                var data = SystemInfo.graphicsDeviceName.ToLower();
                // Intel Iris devices get the middle level; every other Intel device gets the
                // lowest.
                if (data.Contains("iris"))
                {
                    _hardwareLevel = 3; //中
                }
                else
                {
                    _hardwareLevel = 0; //低
                }
            }
            else
            {
                string data = SystemInfo.graphicsDeviceName.ToLower();
                // Keeps only the digits and joins them, e.g. "nvidia geforce gtx 1070" gives
                // "1070" and "amd radeon rx 580" gives "580".
                string res = Regex.Replace(data, "[^0-9]+", "");
                int o;
                // No digits, or too many digits for an int, leaves o at 0, which sends NVIDIA
                // names into the keyword checks below.
                if (!int.TryParse(res, out o))
                {
                    o = 0;
                }
                if (data.Contains("nvidia"))
                {
                    // Worked cases: 1070 or 2080 give 5; 1060 and 3090 fail the strict bounds and
                    // fall to the next test, giving 3.
                    if (o > 1060 && o < 3090) //大于10系列小于30系列
                    {
                        _hardwareLevel = 5; //高
                    }
                    else if (o > 750)
                    {
                        _hardwareLevel = 3; //中
                    }
                    else if (o > 0 && o < 750)
                    {
                        _hardwareLevel = 0; //低
                    }
                    else
                    {
                        // "gtx" has to be tested before "gt" because every "gtx" name also
                        // contains "gt".
                        if (data.Contains("gtx"))
                        {
                            _hardwareLevel = 5; //高
                            // Only this keyword path enables ambient occlusion for NVIDIA; the
                            // numeric high-level path leaves it unchanged.
                            DependencyInjection.Container.Resolve<QualityManager>().SetAmbientOcclusion(true);
                        }
                        else if (data.Contains("gt"))
                        {
                            _hardwareLevel = 3; //中
                        }
                        else
                        {
                            _hardwareLevel = 3; //中
                        }
                    }
                }
                else if (data.Contains("amd"))
                {
                    // AMD is found by device name, not vendor: 471–999 gives 5 with ambient
                    // occlusion, 0–470 (including no digits) gives 3, and 1000 or more gives 0,
                    // e.g. "rx 6800" → 6800 → 0.
                    if (o < 1000 && o > 470)
                    {
                        _hardwareLevel = 5;
                        DependencyInjection.Container.Resolve<QualityManager>().SetAmbientOcclusion(true);
                    }
                    else if (o <= 470)
                    {
                        _hardwareLevel = 3; //中 
                    }
                    else
                    {
                        _hardwareLevel = 0; //低
                    }
                }
                else
                {
                    // Any device name without "nvidia" or "amd" gets the lowest level.
                    _hardwareLevel = 0; //低
                }
            }
        }

        /// <summary>
        /// 通过硬件设置质量
        /// </summary>
        public void SetQualityByHardware()
        {
            // Applies whatever CalcQualityByHardware last stored.
            SetSystemQuality(_hardwareLevel);
        }

        void SetSystemQuality(int qualityIndex)
        {
            //设置注册表里面的质量
            try
            {
                // The stored value is written only when it differs and is nonzero; a missing key
                // also reads as 0, so in that case nothing is written.
                if (RegistryManager.GetRegistData() != qualityIndex && RegistryManager.GetRegistData() != 0)
                {
                    RegistryManager.WriteRegeditData(qualityIndex);
                }
            }
            catch (System.Exception e)
            {
                // A failure is only logged; the quality level below is still applied.
                Debug.LogError("RegistryManager Error " + e);
            }

            //设置当前质量
            QualitySettings.SetQualityLevel(qualityIndex, true);
        }

        /// <summary>
        /// When the file is missing, _hardwareList stays null and CalcScore returns 0.
        /// </summary>
        void LoadLocal()
        {
            string path = Path.Combine(Application.streamingAssetsPath, _hardwareListPath);

            if (File.Exists(path))
            {
                string content = File.ReadAllText(path);
                _hardwareList = JsonConvert.DeserializeObject<HardwareList>(content);
            }
        }

        /// <summary>
        /// Adds the score of every entry whose name appears, case-sensitively, inside the device
        /// name, so several matching entries all add up; the memory list is not read.
        /// </summary>
        float CalcScore()
        {
            float score = 0.0f;
            if (_hardwareList != null)
            {
                string GPUDeviceName = SystemInfo.graphicsDeviceName;
                string CPUDeviceName = SystemInfo.processorType;
                for (int i = 0; i < _hardwareList.GPU.Count; i++)
                {
                    var gpu = _hardwareList.GPU[i];
                    if (GPUDeviceName.Contains(gpu.name))
                    {
                        score += gpu.score;
                    }
                }

                for (int i = 0; i < _hardwareList.CPU.Count; i++)
                {
                    var cpu = _hardwareList.CPU[i];
                    if (CPUDeviceName.Contains(cpu.name))
                    {
                        score += cpu.score;
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Bands of 10: below 20 → 0, 25 → 1, 45 → 3, 60 or more → 5.
        /// </summary>
        void AutoSetQuality(float score)
        {
            if (score < 20.0f)
            {
                QualitySettings.SetQualityLevel(0);
            }
            else if (score < 30.0f)
            {
                QualitySettings.SetQualityLevel(1);
            }
            else if (score < 40.0f)
            {
                QualitySettings.SetQualityLevel(2);
            }
            else if (score < 50.0f)
            {
                QualitySettings.SetQualityLevel(3);
            }
            else if (score < 60.0f)
            {
                QualitySettings.SetQualityLevel(4);
            }
            else
            {
                QualitySettings.SetQualityLevel(5);
            }
        }
    }
}
