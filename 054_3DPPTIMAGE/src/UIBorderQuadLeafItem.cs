/*
 * Adds the leaf animation layer on top of an existing frame. Init finds the first UIBorderMediator
 * among the object's children, attaches a UIBorderQuadLeafMediator to that mediator's
 * additionalLayerParent, passes it five image paths and the factor, and subscribes to its
 * playLeaf.OnImagesLoaded, which is forwarded as OnResLoaded. A frame whose mediator sets
 * additionalLayerParent, such as the two-layer one, therefore has to be built first.
 * DeleteComponent unsubscribes before it destroys the mediator.
 */
using Autofac;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

///<summary>
///跳动边框
///</summary>
namespace _3DPPT_IMAGE
{
    [RegisterAttribute(typeof(IPhotoFrameItem), "UIBorderQuadLeaf")]
    public class UIBorderQuadLeafItem : UIBorderQuadItemBase, IPhotoFrameItem
    {
        private UIBorderQuadLeafMediator component;
        public void Init(GameObject gameObj, JsonData data, float borderFactor, float borderWrapper = 1f)
        {
            // GetComponentInChildren also searches gameObj itself, so a mediator on the object
            // itself is found too.
            component = gameObj.GetComponentInChildren<UIBorderMediator>().additionalLayerParent.gameObject.AddComponent<UIBorderQuadLeafMediator>();
            component.Init();
            FillData(component, data, borderFactor);
            component.playLeaf.OnImagesLoaded += OnImagesLoaded;
        }

        void OnImagesLoaded()
        {
            OnResLoaded();
        }

        public void RegisterResLoadedEvent(UnityAction OnResLoaded)
        {
            OnResLoadedEvent.AddListener(OnResLoaded);
        }
        public void DeRegisterResLoadedEvent(UnityAction OnResLoaded)
        {
            OnResLoadedEvent.RemoveListener(OnResLoaded);
        }

        public void DeleteComponent()
        {
            component.playLeaf.OnImagesLoaded -= OnImagesLoaded;
            Object.DestroyImmediate(component);
        }

        public void SetBorderFactor(float borderFactor)
        {
            component.borderFactor = borderFactor;
        }
        public float GetBorderFactor()
        {
            return 1;
        }
        public void SetBorderWrapper(float borderWrapper)
        {

        }
        public float GetBorderWrapper()
        {
            return 1;
        }
        protected void FillData(UIBorderQuadLeafMediator component, LitJson.JsonData data, float borderFactor)
        {
            component.leaf01 = Format(data["leaf01"].ToString());
            component.leaf02 = Format(data["leaf02"].ToString());
            component.leaf03 = Format(data["leaf03"].ToString());
            component.tail01 = Format(data["tail01"].ToString());
            component.tail02 = Format(data["tail02"].ToString());

            component.borderFactor = borderFactor;
        }

        private string Format(string url)
        {
            return string.Format("PhotoFrame/{0}", url);
        }
    }
}
