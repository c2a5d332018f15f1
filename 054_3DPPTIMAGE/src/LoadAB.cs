/*
 * Loads one prefab by asset path from an AssetBundle file on disk.
 */
using UnityEngine;
using PriviZo.DataProvider;

namespace _3DPPT_IMAGE
{
public class LoadAB : MonoBehaviour
{
    public static GameObject GetPrefabFromAB(string filePath, string name)
    {
        // The bundle is opened on every call, so repeated lookups read the file each time.
        AssetBundle ab = AssetBundle.LoadFromFile(filePath);
        GameObject go = ab.LoadAsset<GameObject>(name);
        // Unload(false) frees the bundle but keeps the loaded prefab alive, so the returned object
        // stays usable and later calls can reopen the file.
        ab.Unload(false);
        return go;
    }


}
}
