using System.Collections.Generic;

namespace EltaTix
{
    /// <summary>
    /// The recorder as the general settings' recorder tab lists it: the resolutions a recording can be made at (the
    /// resolution levels of VideoRecorderManager's quality config), each by its title; in use once those are loaded.
    /// </summary>
    public class Recorder
    {
        public class RecordConfig
        {
            public string title;
        }

        private static Recorder _instance;

        public static Recorder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Recorder();
                }
                return _instance;
            }
        }

        public static bool UseRecord
        {
            get { return VideoRecorderManager.Instance.ResolutionLevels != null && VideoRecorderManager.Instance.ResolutionLevels.Count > 0; }
        }

        public List<RecordConfig> RecordConfigs
        {
            get { return VideoRecorderManager.Instance.ResolutionLevels.ConvertAll(level => new RecordConfig() { title = level }); }
        }
    }
}
