/*
 * Holds one ModelData and fills it by parsing a JSON string into a JObject that is passed to
 * ModelData.Parse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace EltaTix
{
    public class Model
    {
        public ModelData Data { get { return _data; } }
        private ModelData _data = new ModelData();
        public void Create(string config)
        {
            if (_data != null) {
                var jsonObj = JsonConvert.DeserializeObject<JObject>(config);
                _data.Parse(jsonObj);
            }
        }
    }
}
