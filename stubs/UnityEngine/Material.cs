// Stands in for Unity's UnityEngine.Material: a shader and the property values, keywords and queue the scripts set and
// read back (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();
        private Dictionary<string, string> m_Tags = new Dictionary<string, string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        /// <summary>A copy of the source's shader, values, keywords and queue.</summary>
        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return Get("_MainTex_ST_Offset", Vector2.zero); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return Get("_MainTex_ST_Scale", Vector2.one); }
            set { SetTextureScale("_MainTex", value); }
        }

        private T Get<T>(string key, T fallback)
        {
            object value;
            return m_Values.TryGetValue(key, out value) && value is T ? (T)value : fallback;
        }

        /// <summary>True for every property: the placeholder shaders are taken to have each property the scripts ask about.</summary>
        public bool HasProperty(string name)
        {
            return true;
        }

        public void SetFloat(string name, float value)
        {
            m_Values[name] = value;
        }

        public void SetInt(string name, int value)
        {
            m_Values[name] = value;
        }

        /// <summary>Colours not set read as white, the usual shader default.</summary>
        public void SetColor(string name, Color value)
        {
            m_Values[name] = value;
        }

        public Color GetColor(string name)
        {
            return Get(name, Color.white);
        }

        /// <summary>By property id: the scripts set no value by id, so this reads the default.</summary>
        public Color GetColor(int nameID)
        {
            return GetColor("#" + nameID);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Values[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Values[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>(name, null);
        }

        /// <summary>By property id: the scripts set no value by id, so this reads null.</summary>
        public Texture GetTexture(int nameID)
        {
            return GetTexture("#" + nameID);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Values[name + "_ST_Offset"] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_Values[name + "_ST_Scale"] = value;
        }

        public void EnableKeyword(string keyword)
        {
            m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }

        public void SetOverrideTag(string tag, string val)
        {
            m_Tags[tag] = val;
        }

        /// <summary>Nothing is drawn; the pass counts as set.</summary>
        public bool SetPass(int pass)
        {
            return true;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            renderQueue = mat.renderQueue;
            m_Values = new Dictionary<string, object>(mat.m_Values);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
            m_Tags = new Dictionary<string, string>(mat.m_Tags);
        }

        internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            copy.CopyPropertiesFromMaterial(this);
            return copy;
        }
    }
}
