/*
 * Defines the base lifecycle of a text background. The first step, CreateObj, loads the configured
 * prefab from a fixed asset bundle and parents it under the root. UpdateBack then adjusts padding
 * and minimum size on the TextInfo passed by reference, recreates the node when the type changed,
 * positions it in z, and for image backgrounds sizes it to the text. Subclasses override the
 * virtual members and share _currentObj. Because InitState calls the virtual UpdateBack, an
 * override's UpdateBack already runs during creation.
 */
using UnityEngine;
using System.IO;
using PriviZo.FlyingText3D;
using ND3DPPTCommon;

namespace EffectBackGround
{
    /// <summary>
    /// 特效背景基类
    /// </summary>
    public abstract class IEffectBackControl
    {
        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="effectBackTypeEnum">背景枚举值</param>
        /// <param name="effectBackItem">被创建的背景数据项</param>
        /// <param name="root">放特效的节点，它的父节点是文字特效脚本的挂载节点</param>
        public virtual Transform InitState(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            // A subclass's UpdateBack override runs inside this call. It therefore sees
            // _currentObj already set, or null if creation failed.
            _currentObj = CreateObj(effectBackTypeEnum, root);
            UpdateBack(effectBackTypeEnum, effectBackItem, ref textInfo, root);
            return _currentObj;
        }
        /// <summary>
        /// 创建背景节点
        /// </summary>
        public Transform CreateObj(EffectBackTypeEnum effectBackTypeEnum, GameObject root)
        {
            EffectBackData effectBackData;

            // A type with no config entry yields null without logging. A prefab that fails to load
            // is logged and also yields null.
            if (EffectCommon.Instance.AllConfForEnums.TryGetValue(effectBackTypeEnum, out effectBackData))
            {
                var abPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textbackgroundres.ab");//效果背景资源包
                var prefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(abPath, effectBackData.abPath, false, null);
                if (prefab == null)
                {
                    LogHelper.Log(string.Format("dll:EffectBackGround  Can't load prefab from assetbundle. assetbundle path is {0}, prefb name is {1}.", abPath, effectBackData.abPath), LogHelper.LogType.Error);
                    return null;
                }
                var effectBackObj = UnityEngine.Object.Instantiate<GameObject>(prefab);
                effectBackObj.name = "Textback_" + effectBackData.name;
                var effectBackTransform = effectBackObj.transform;
                // Passing false keeps the prefab's local values relative to root. Rotation and
                // scale are then reset, and the root's tag is copied so the background carries the
                // same tag.
                effectBackTransform.SetParent(root.transform, false);
                effectBackTransform.localRotation = Quaternion.identity;
                effectBackTransform.localScale = Vector3.one;
                effectBackTransform.tag = root.tag;
                // An EffectObject already on the prefab is reused; otherwise one is added. In both
                // cases it is stamped with the type.
                var effectObject = effectBackObj.GetComponent<EffectObject>();
                if (effectObject == null)
                {
                    effectObject = effectBackObj.AddComponent<EffectObject>();
                }
                effectObject.EffectType = effectBackTypeEnum;
                return effectBackTransform;
            }
            return null;
        }

        /// <summary>
        /// 更新背景在z方向的位置
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="tran"></param>
        public virtual void Update2DBGPosition(TextInfo textInfo, Transform tran)
        {
            if (tran != null)
            {
                // For example, a depth of 10 gives a local z of 5.4.
                tran.transform.localPosition = Vector3.forward * (textInfo.richInfo.depth * 0.5f + 0.4f);
            }
        }
        /// <summary>
        /// 更新背景
        /// </summary>
        public virtual void UpdateBack(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            AbShowType abShowType = AbShowType.None;
            EffectBackData data = null;

            // Padding is fitted first, for every type including 0. With type 0 the fit restores
            // the default padding and clears minSize before the method returns.
            ItemTextFitTextBackground(ref textInfo, effectBackTypeEnum);

            if (effectBackTypeEnum != 0)
            {
                // A type different from the one recorded in textInfo destroys the current node.
                // Unity's null check treats the destroyed node as null, so the branch below
                // creates a fresh one.
                if (textInfo.effectBackTypeEnum != (int)effectBackTypeEnum)
                {
                    Destroy();
                }
                if (EffectCommon.Instance.AllConfForEnums.TryGetValue(effectBackTypeEnum, out data))
                {
                    abShowType = data.abShowType;
                    if (_currentObj == null)
                    {
                        _currentObj = CreateObj(effectBackTypeEnum, root);
                    }
                }
            }
            else
            {
                // Type 0 removes the node and returns before the type is written into the item or
                // the text info.
                if (_currentObj != null)
                {
                    Destroy();
                }
                return;
            }
            effectBackItem.currentEffectBackTypeEnum = effectBackTypeEnum;
            textInfo.effectBackTypeEnum = (int)effectBackTypeEnum;
            // The type is recorded before this check. A missing config or failed prefab load
            // therefore leaves the new type recorded but no node to update.
            if (_currentObj == null) return;
            Update2DBGPosition(textInfo, _currentObj);
            SetBackImageProperty(effectBackTypeEnum, ref textInfo);
            switch (abShowType)
            {
                case AbShowType.None:
                    // Only None and ImgShow are handled here. A config with show type None removes
                    // the node after it has been positioned; other show types keep it.
                    Destroy();
                    break;
                case AbShowType.ImgShow:
                    var scale = root.transform.localScale;

                    _currentObj.localRotation = Quaternion.identity;
                    // The node's scale cancels the root's x and y scale, and sizeDelta multiplies
                    // it back in. For example, root x scale 2 and text width 100 give local x
                    // scale 0.5 and sizeDelta x 200, which is 100 in root space. Widths and
                    // heights below the configured minimum are raised to it.
                    _currentObj.localScale = new Vector3(Mathf.Abs(1 / scale.x), Mathf.Abs(1 / scale.y), 1f);
                    var textWidth = Mathf.Max(textInfo.textWidth, data.min_width);
                    var textHeight = Mathf.Max(textInfo.textHeight, data.min_height);
                    _currentObj.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Abs(textWidth * scale.x), Mathf.Abs(textHeight * scale.y));
                    break;
            }
        }

        /// <summary>
        /// DestroyImmediate removes the object at once. The field keeps its reference, which
        /// afterwards compares equal to null.
        /// </summary>
        public virtual void Destroy()
        {
            if (_currentObj != null)
            {
                UnityEngine.Object.DestroyImmediate(_currentObj.gameObject);
            }
        }

        public virtual void EidteRemove()
        {
        }

        /// <summary>
        /// 用于更新上层类型的变量
        /// </summary>
        public virtual void ChangeParticlesSlider(Vector3 lossyScale, float value)
        {

        }
        #region 公用方法 
        /// <summary>
        /// minSize is copied from the config. Text width and height are raised to it and never
        /// lowered. An unknown type leaves textInfo unchanged.
        /// </summary>
        public static void SetBackImageProperty(EffectBackTypeEnum effectBackTypeEnum, ref TextInfo textInfo)
        {
            EffectBackData effectBackData;
            if (EffectCommon.Instance.AllConfForEnums.TryGetValue(effectBackTypeEnum, out effectBackData))
            {
                textInfo.minSize = new Vector2(effectBackData.min_width, effectBackData.min_height);
                if (textInfo.textWidth < textInfo.minSize.x)
                {
                    textInfo.textWidth = textInfo.minSize.x;
                }
                if (textInfo.textHeight < textInfo.minSize.y)
                {
                    textInfo.textHeight = textInfo.minSize.y;
                }
            }
        }

        /// <summary>
        /// With show type None, padding returns to the defaults and the extra amount is subtracted
        /// from the text size. With ImgShow and ThreeDModel, the config padding replaces the
        /// current padding, the size grows by the difference, and the minimum is then applied. For
        /// example, config left + right of 30 against a current padding.Horizontal of 10 adds 20 to
        /// the width. An unknown type is logged and follows the None path.
        /// </summary>
        public  static void ItemTextFitTextBackground(ref TextInfo textInfo, EffectBackTypeEnum effectBackTypeEnum)
        {
            var abShowType = AbShowType.None;
            EffectBackData resData = null;
            if(effectBackTypeEnum != EffectBackTypeEnum.None)
            {
                if(EffectCommon.Instance.AllConfForEnums.TryGetValue(effectBackTypeEnum, out resData))
                {
                    abShowType = resData.abShowType;
                }
                else
                {
                    LogHelper.Log("Can't fit text background, because can't get effect data." + effectBackTypeEnum, LogHelper.LogType.Error);
                }
            }

            switch (abShowType)
            {
                case AbShowType.None:
                    var coverHorizontal = textInfo.padding.Horizontal - textInfo.defaultPadding.Horizontal;
                    var coverVertical = textInfo.padding.Vertical - textInfo.defaultPadding.Vertical;
                    textInfo.padding.left = textInfo.defaultPadding.left;
                    textInfo.padding.right = textInfo.defaultPadding.right;
                    textInfo.padding.top = textInfo.defaultPadding.top;
                    textInfo.padding.bottom = textInfo.defaultPadding.bottom;
                    textInfo.textWidth -= coverHorizontal;
                    textInfo.textHeight -= coverVertical;
                    textInfo.minSize = Vector2.zero;
                    break;

                case AbShowType.ImgShow:
                    var addLeft = resData.padding_left + resData.padding_right - textInfo.padding.Horizontal;
                    var addTop = resData.padding_top + resData.padding_bottom - textInfo.padding.Vertical;
                    textInfo.padding.left = resData.padding_left;
                    textInfo.padding.right = resData.padding_right;
                    textInfo.padding.top = resData.padding_top;
                    textInfo.padding.bottom = resData.padding_bottom;

                    textInfo.textWidth += addLeft;
                    textInfo.textHeight += addTop;
                    SetBackImageProperty(effectBackTypeEnum, ref textInfo);
                    break;
                case AbShowType.ThreeDModel:
                    var add3DModelLeft = resData.padding_left + resData.padding_right - textInfo.padding.Horizontal;
                    var add3DModelTop = resData.padding_top + resData.padding_bottom - textInfo.padding.Vertical;
                    textInfo.padding.left = resData.padding_left;
                    textInfo.padding.right = resData.padding_right;
                    textInfo.padding.top = resData.padding_top;
                    textInfo.padding.bottom = resData.padding_bottom;

                    textInfo.textWidth += add3DModelLeft;
                    textInfo.textHeight += add3DModelTop;
                    SetBackImageProperty(effectBackTypeEnum, ref textInfo);
                    break;
            }
        }
        #endregion 公用方法


        /// <summary>
        /// This is the background node shared with subclasses. It is null until created, and it
        /// compares as null after Destroy.
        /// </summary>
        public Transform _currentObj = null;//当前的背景节点
    }
}
