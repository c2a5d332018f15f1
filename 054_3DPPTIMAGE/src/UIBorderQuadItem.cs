/*
 * Builds a single-layer photo frame. Init attaches a UIBorderQuadMediator, then FillData reads
 * four insets (l, b, r, t) and one image name (borderurl) from the JSON, applies the factor and
 * wrapper, and downloads that image onto the mediator's border quad. Completion reaches listeners
 * through OnResLoadedEvent from the base class. Every setter and getter first checks that the
 * border quad still exists, so they can be called after the quad is gone without touching it.
 */
using Autofac;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

///<summary>
///画中画相册边框
///</summary>
namespace _3DPPT_IMAGE
{

    [RegisterAttribute(typeof(IPhotoFrameItem), "UIBorderQuad")]
    public class UIBorderQuadItem : UIBorderQuadItemBase, IPhotoFrameItem
    {
        //实现构建图片框
        UIBorderQuadMediator component;
        public void Init(GameObject gameObj, JsonData data, float borderFactor, float borderWrapper = 1f)
        {
            // If the object already carries this mediator, Init returns here and nothing is added
            // or loaded.
            if (gameObj.GetComponent<UIBorderQuadMediator>() != null)
                return;

            component = gameObj.AddComponent<UIBorderQuadMediator>();
            if (component == null)
            {
                Debug.LogError("UIBorderQuadItem init addComponent component is null");
                return;
            }
            component.Init();
            // borderWrapper is forwarded so FillData applies the caller's value.
            FillData(gameObj, component, data, borderFactor, borderWrapper);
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
            Object.DestroyImmediate(component);
        }

        public void SetBorderFactor(float borderFactor)
        {
            // A UnityEngine.Object converts to false when it is missing or destroyed, so without a
            // live border the setters do nothing and the getters return 0.
            if (component.border)
                component.border.BorderFactor = borderFactor;
        }
        public float GetBorderFactor()
        {
            if (component.border)
                return component.border.BorderFactor;
            return 0;
        }
        public void SetBorderWrapper(float borderWrapper)
        {
            if (component.border)
                component.border.borderWrapper = borderWrapper;
        }
        public float GetBorderWrapper()
        {
            if (component.border)
                return component.border.borderWrapper;
            return 0;
        }

        protected void FillData(GameObject gameObj, UIBorderQuadMediator component, JsonData data, float borderFactor, float borderWrapper = 1f)
        {
            // Sides are packed as x = left, y = bottom, z = right, w = top.
            Vector4 borders = new Vector4();
            borders.x = data["l"].AsFloat();
            borders.y = data["b"].AsFloat();
            borders.z = data["r"].AsFloat();
            borders.w = data["t"].AsFloat();


            SetBorderFactor(borderFactor);
            SetBorderWrapper(borderWrapper);

            if (component.border)
                component.border.Borders = borders;

            string borderUrl = data["borderurl"].ToString();
            //加载资源时的判断
            if (PlatformUtility.IsAndroid)
            {
                borderUrl = string.Format("{0}/PhotoFrame/{1}",
                    Singleton<ImageCompInitialize>.Instance.imageFramePath, borderUrl);
            }
            else
            {
                borderUrl = string.Format("file://{0}/PhotoFrame/{1}",
                    Singleton<ImageCompInitialize>.Instance.imageFramePath, borderUrl);
            }

            // Only one image is loaded here, so a successful load raises one OnResLoaded.
            LoadFrameImage(borderUrl
                , (Sprite sprite) =>
                {
                    component.border.sprite = sprite;
                    component.border.SetAllDirty();
                    OnResLoaded();
                });
        }
    }
}
