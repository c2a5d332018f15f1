/*
 * Default hooks for loading resources from local folders: four resource path strings plus virtual
 * methods that subclasses override to filter, group, convert or look up loaded objects. The base
 * versions pass lists through unchanged and put each whole list under one fixed key. The lookup
 * hooks return null or false.
 */
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;

namespace ResourceManager
{
    public class LocalLoaderSettings
    {
        /// <summary>
        /// Set only by the four-argument constructor; the parameterless constructor leaves all four
        /// paths null.
        /// </summary>
        public readonly string ObjectResPath;
        public readonly string MaterialResPath;
        public readonly string TextureResPath;
        public readonly string ProductResPath;

        /// <summary>
        /// Always reads "Texture". The setter discards its value, so assignments through the base
        /// type have no effect unless a subclass overrides this property.
        /// </summary>
        public virtual string CategoryId { get { return "Texture"; } set { } }
        public LocalLoaderSettings()
        {

        }

        public LocalLoaderSettings(string in_ObjectResPath,string in_MaterialResPath,string in_TextureResPath,string in_ProductResPath)
        {
            ObjectResPath = in_ObjectResPath;
            MaterialResPath = in_MaterialResPath;
            TextureResPath = in_TextureResPath;
            ProductResPath = in_ProductResPath;
        }

        /// <summary>
        /// Base verification keeps every item and returns the same list instance it was given.
        /// </summary>
        public virtual List<GameObject> VerifyObjectResource(List<GameObject> res)
        {
            return res;
        }

        public virtual List<Texture2D> VerifyTextureResource(List<Texture2D> res)
        {
            return res;
        }

        public virtual List<Material> VerifyMaterialResource(List<Material> mats)
        {
            return mats;
        }

        /// <summary>
        /// Returns a new dictionary holding the whole list under one key. The keys differ by kind:
        /// "GameObjectRes", "Texture" and "Material".
        /// </summary>
        public virtual Dictionary<string, List<GameObject>> ClassifyObjectResource(List<GameObject> res)
        {
            return CommonUtility.CommonUtility.AddIfNotExsit(
                new Dictionary<string, List<GameObject>>(),
                "GameObjectRes",
                res
            );
        }

        public virtual Dictionary<string, List<Texture2D>> ClassifyTextureResource(List<Texture2D> texs)
        {
            return CommonUtility.CommonUtility.AddIfNotExsit(
                new Dictionary<string, List<Texture2D>>(),
                "Texture",
                texs
            );
        }

        public virtual Dictionary<string, List<Material>> ClassifyMaterialResource(List<Material> mats)
        {
            return CommonUtility.CommonUtility.AddIfNotExsit(
                new Dictionary<string, List<Material>>(),
                "Material",
                mats
            );
        } 

        /// <summary>
        /// The base returns null for any input; subclasses supply the real conversion, lookup and
        /// editor-object check.
        /// </summary>
        public virtual object JsonDataConvert(string jsonStr)
        {
            return null;
        }
        
        public virtual object FindGameObjectByName(string name) 
        {
            return null;
        }

        public virtual bool isEditorGameObject(string goName)
        {
            return false;
        }
    }
}
