/*
 * Wraps the scene-mode configuration JSON and exposes the default scene's folder and name, both
 * stored inside a nested DefaultScene object.
 */
using Newtonsoft.Json.Linq;

namespace PriviZo.PPTSceneModule
{
    /// <summary>
    /// 场景模式配置
    /// </summary>
    public class PPTSceneConfig
    {
        private readonly JObject _jObj;

        public PPTSceneConfig(JObject jObject)
        {
            _jObj = jObject ?? new JObject();
        }

        public JObject GetJObject()
        {
            return _jObj;
        }

        public JToken this[object key]
        {
            get { return _jObj[key]; }
            set { _jObj[key] = value; }
        }

        private JToken DefaultScene
        {
            get
            {
                // Creates the nested object on first access, so even reading DefaultSceneId on {}
                // leaves {"DefaultScene":{}} in _jObj and returns null.
                if (_jObj["DefaultScene"] == null)
                {
                    _jObj["DefaultScene"] = new JObject();
                }

                var field = _jObj["DefaultScene"];
                return field;
            }
        }

        public string DefaultSceneId
        {
            // The scene Id is stored under the Folder key, not under an Id key.
            get => DefaultScene["Folder"]?.ToString();
            set
            {
                if (_jObj != null)
                {
                    DefaultScene["Folder"] = value;
                }
            }
        }

        public string DefaultSceneName
        {
            get => DefaultScene["Name"]?.ToString();
            set
            {
                if (_jObj != null)
                {
                    DefaultScene["Name"] = value;
                }
            }
        }
    }
}
