/*
 * Builds a two-layer photo frame on a given object. Init attaches a UIBorderQuad2LayerMediator,
 * and FillData copies insets, factor and wrapper from the JSON onto its border and angle quads,
 * then loads one image for each layer. The JSON must hold l, b, r, t, angle_l/b/r/t,
 * angle_off_l/b/r/t, borderurl and angleurl. Each image that arrives is applied to its quad and
 * raises OnResLoaded, so a listener added through RegisterResLoadedEvent can hear the event once
 * per image. The setters and getters afterwards act on the mediator that Init stored.
 */
using Autofac;
using LitJson;
using UnityEngine;

///<summary>
///三层相册边框 6112
///</summary>
namespace _3DPPT_IMAGE
{
    [RegisterAttribute(typeof(IPhotoFrameItem), "UIBorderQuad2Layer")]
    public class UIBorderQuad2LayerItem : UIBorderQuadItemBase, IPhotoFrameItem
    {
        //实现构建图片框
        UIBorderQuad2LayerMediator component;
        public void Init(GameObject gameObj, LitJson.JsonData data, float borderFactor, float borderWrapper = 1f)
        {
            // If the object already has this mediator, Init returns here, so a second Init on the
            // same object adds nothing and loads nothing.
            if (gameObj.GetComponent<UIBorderQuad2LayerMediator>() != null)
                return;

            component = gameObj.AddComponent<UIBorderQuad2LayerMediator>();
            if (component == null)
            {
                Debug.LogError("UIBorderQuadItem init addComponent component is null");
                return;
            }
            // If the object is inactive, AddComponent has not run the mediator's Awake yet, so
            // this call is what creates border and angle before FillData uses them; otherwise the
            // mediator's init flag makes it return at once.
            component.Init();
            FillData(gameObj, component, data, borderFactor, borderWrapper);
        }

        public void RegisterResLoadedEvent(UnityEngine.Events.UnityAction OnResLoaded)
        {
            OnResLoadedEvent.AddListener(OnResLoaded);
        }
        public void DeRegisterResLoadedEvent(UnityEngine.Events.UnityAction OnResLoaded)
        {
            OnResLoadedEvent.RemoveListener(OnResLoaded);
        }
        public void DeleteComponent()
        {
            Object.DestroyImmediate(component);
        }

        public void SetBorderFactor(float borderFactor)
        {
            // Both layers take the same factor so they scale together.
            component.border.BorderFactor = borderFactor;
            component.angle.BorderFactor = borderFactor;
        }
        public float GetBorderFactor()
        {
            return component.border.BorderFactor;
        }
        public void SetBorderWrapper(float borderWrapper)
        {
            // The wrapper applies to the border layer only; the angle layer is always set to 0,
            // and GetBorderWrapper reads the border layer.
            component.border.borderWrapper = borderWrapper;
            component.angle.borderWrapper = 0f;
        }
        public float GetBorderWrapper()
        {
            return component.border.borderWrapper;
        }
        protected void FillData(GameObject gameObj, UIBorderQuad2LayerMediator component, LitJson.JsonData data, float borderFactor, float borderWrapper = 1f)
        {
            // Each Vector4 packs the sides as x = left, y = bottom, z = right, w = top; the same
            // vector is refilled for the angle insets and then for the angle offsets, which go to
            // rectInflate rather than Borders.
            Vector4 borders = new Vector4();
            borders.x = data["l"].AsFloat();
            borders.y = data["b"].AsFloat();
            borders.z = data["r"].AsFloat();
            borders.w = data["t"].AsFloat();
            component.border.Borders = borders;

            //加入原边框的angle的解析，使其具有原来的效果
            borders.x = data["angle_l"].AsFloat();
            borders.y = data["angle_b"].AsFloat();
            borders.z = data["angle_r"].AsFloat();
            borders.w = data["angle_t"].AsFloat();
            component.angle.Borders = borders;

            borders.x = data["angle_off_l"].AsFloat();
            borders.y = data["angle_off_b"].AsFloat();
            borders.z = data["angle_off_r"].AsFloat();
            borders.w = data["angle_off_t"].AsFloat();
            component.angle.rectInflate = borders;
            SetBorderFactor(borderFactor);
            SetBorderWrapper(borderWrapper);
            string borderUrl = data["borderurl"].ToString();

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
            LoadFrameImage(borderUrl
                , (Sprite sprite) =>
                {
                    // Unity's == null is also true once the mediator is destroyed, e.g. by
                    // DeleteComponent before the download ends; the sprite is then dropped, but
                    // OnResLoaded still fires.
                    if (component != null)
                    {
                        component.border.sprite = sprite;
                        component.border.SetAllDirty();
                    }
                    OnResLoaded();
                });
            //加入原边框的angle的解析，使其具有原来的效果
            string angleUrl = data["angleurl"].ToString();

            if (PlatformUtility.IsAndroid)
            {
                angleUrl = string.Format("{0}/PhotoFrame/{1}",
                    Singleton<ImageCompInitialize>.Instance.imageFramePath, angleUrl);
            }
            else
            {
                angleUrl = string.Format("file://{0}/PhotoFrame/{1}",
                    Singleton<ImageCompInitialize>.Instance.imageFramePath, angleUrl);
            }
            // The angle image loads independently of the border image, so the two callbacks can
            // finish in either order.
            LoadFrameImage(angleUrl
                , (Sprite sprite) =>
                {
                    if (component != null)
                    {
                        component.angle.sprite = sprite;
                        component.angle.SetAllDirty();
                    }
                    OnResLoaded();
                });
        }
    }
}
