// Stands in for Unity's UnityEngine.Shader: a named placeholder (nothing is drawn); global values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();

        /// <summary>The shader of that name: every shader the scripts name is taken as built in, as a blank placeholder.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Found.TryGetValue(name ?? string.Empty, out shader))
            {
                shader = new Shader { name = name };
                s_Found[name ?? string.Empty] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_GlobalFloats[name] = value;
        }
    }
}
