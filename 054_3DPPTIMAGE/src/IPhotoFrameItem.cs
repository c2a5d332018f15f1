/*
 * Contract for a photo frame component on a GameObject. Init takes the object, its JSON data and a
 * border factor, with the wrapper defaulting to 1. Callbacks registered for resource loading are
 * removed through the matching deregister call.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// 相片边框组件接口
    /// </summary>
    public interface IPhotoFrameItem
    {
        void Init(GameObject gameObj, JsonData data, float borderFactor, float borderWrapper = 1f);
        void DeleteComponent();
        void SetBorderFactor(float borderFactor);
        float GetBorderFactor();
        void SetBorderWrapper(float borderWrapper);
        float GetBorderWrapper();
        void RegisterResLoadedEvent(UnityAction OnResLoaded);
        void DeRegisterResLoadedEvent(UnityAction OnResLoaded);
    }
}
