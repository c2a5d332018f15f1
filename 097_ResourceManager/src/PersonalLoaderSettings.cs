/*
 * Loader settings for the personal library. The constructor prefixes the three category names with
 * "Custom", so "Texture" becomes "CustomTexture", and everything else is inherited unchanged.
 */
using CommonUtility;
using UnityEngine;
using UniRx;

namespace ResourceManager
{
    public class PersonalLoaderSettings : CommonLoaderSettings
    {
        public PersonalLoaderSettings()
        {
            TextureCategory = NDR_CategoryUtility.ChangeToCustom(TextureCategory);
            MaterialCategory = NDR_CategoryUtility.ChangeToCustom(MaterialCategory);
            GameObjectCategory = NDR_CategoryUtility.ChangeToCustom(GameObjectCategory);
        }
    }
}
