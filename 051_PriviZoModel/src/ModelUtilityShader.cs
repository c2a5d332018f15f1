using UnityEngine;

namespace PriviZo.Model
{
    partial class ModelUtility
    {
        /// <summary>
        /// Points every material of the model at the program's own shader of the same name, in place of the copy the
        /// model file brought.
        /// </summary>
        internal static void ResetModelShader(GameObject model)
        {
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    if (material != null && material.shader != null)
                    {
                        Shader shader = Shader.Find(material.shader.name);
                        if (shader != null)
                        {
                            material.shader = shader;
                        }
                    }
                }
            }
        }
    }
}
