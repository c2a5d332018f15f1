/*
 * Picks a loader by the kind of object being serialized and forwards the call to it. VLComponent,
 * VLPrefabHead and VLGameObjectData each map to a dedicated loader, and everything else uses
 * VLSerializedLoaderBase.
 */
using FrameworkCore.VLSerialize;

namespace FrameworkCore.VLUtils
{
    /// <summary>
    /// 跟序列化有关的工具类
    /// </summary>
    public class VLSerializeUtils
    {
        public static void DeSerializeOverWrite(object classInstance, object data)
        {
            VLSerializedLoaderBase pLoader = null;
            // The checks run one after another without else, so if an instance matched more than
            // one, the last matching loader would be used.
            if (classInstance is VLComponent)
            {
                pLoader = new VLSerializedLoader_VLComponent();
            }
            if (classInstance is VLPrefabHead)
            {
                pLoader = new VLSerializedLoader_VLPrefab();
            }
            if (classInstance is VLGameObjectData)
            {
                pLoader = new VLSerializedLoader_VLSceneObj();
            }
            if (pLoader == null)
            {
                pLoader = new VLSerializedLoaderBase();
            }
            pLoader.DeSerializeOverWrite(classInstance, data);
        }

        public static T DeSerialize<T>(object data)
            where T : class
        {
            VLSerializedLoaderBase pLoader = null;
            // Matching here is by exact type equality, so a subclass of VLComponent passed as T
            // gets the base loader. DeSerializeOverWrite and Serialize use is instead and also
            // match subclasses.
            if (typeof(T) == typeof(VLComponent))
            {
                pLoader = new VLSerializedLoader_VLComponent();
            }
            if (typeof(T) == typeof(VLPrefabHead))
            {
                pLoader = new VLSerializedLoader_VLPrefab();
            }
            if (typeof(T) == typeof(VLGameObjectData))
            {
                pLoader = new VLSerializedLoader_VLSceneObj();
            }
            if (pLoader == null)
            {
                pLoader = new VLSerializedLoaderBase();
            }
            return pLoader.DeSerialize<T>(data);
        }

        public static object Serialize(object classInstance)
        {
            // Same selection as DeSerializeOverWrite, based on the runtime type of the instance.
            VLSerializedLoaderBase pLoader = null;
            if (classInstance is VLComponent)
            {
                pLoader = new VLSerializedLoader_VLComponent();
            }
            if (classInstance is VLPrefabHead)
            {
                pLoader = new VLSerializedLoader_VLPrefab();
            }
            if (classInstance is VLGameObjectData)
            {
                pLoader = new VLSerializedLoader_VLSceneObj();
            }
            if (pLoader == null)
            {
                pLoader = new VLSerializedLoaderBase();
            }
            return pLoader.Serialize(classInstance);
        }
    }
}
