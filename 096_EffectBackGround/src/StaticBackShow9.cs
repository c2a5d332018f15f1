/*
 * Shows a framed crystal background whose frame is stretched by a ThreeDSlicerControl under the
 * node instead of being scaled as a whole. InitState and UpdateBack both place the node slightly
 * in front of the text in z, size the frame to the text minus a fixed margin, and queue a task.
 * That task recomputes the text's box collider at the end of the frame. Both methods read the
 * type's config through the dictionary indexer, so the type must have a config entry.
 */
using PriviZo.FlyingText3D;
using UnityEngine;
using EffectBackGround.EffectStyle.StaticBackShow9;

namespace EffectBackGround
{
    /// <summary>
    /// 红宝石水晶
    /// </summary>
    [EffectBackStyle(EffectBackTypeEnum.StaticType9)]
    public class StaticBackShow9 : StaticBackShow
    {
        /// <summary>
        /// This margin is subtracted from the scaled text size before the frame is stretched. For
        /// example, width 300 with data.scale 1 stretches the frame x to 264.
        /// </summary>
        private Vector2 _offsetSize = new Vector2(36, 105);//默认背景尺寸是带边距的, 带边距减去边距值
        private ND3DPPTCommon.Task _previewTask = null;//预览背景任务

        public override Transform InitState(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            StopWaitPreviewTextBackground();
            var obj = base.InitState(effectBackTypeEnum, effectBackItem, ref textInfo, root);
            // This uses the same z offset as Update3DBGPosition, replacing the base offset of +0.4
            // that was set during base.InitState.
            _currentObj.localPosition = Vector3.forward * (textInfo.richInfo.depth * 0.5f + 0.462f);
            //旋转归零
            EffectBackData data = EffectCommon.Instance.AllConfForEnums[effectBackTypeEnum];
            // UpdateBack has already run inside base.InitState because it is virtual. The node is
            // still repositioned, its rotation is reset and it is resized here, and the preview
            // task is queued again.
            _currentObj.localRotation = Quaternion.identity;
            UpdateSize(textInfo, root, data);
            _previewTask = ND3DPPTCommon.Task.CreateTask(WaitPreviewTextBackground(root), true);
            return obj;
        }

        public override void UpdateBack(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            StopWaitPreviewTextBackground();
            base.UpdateBack(effectBackTypeEnum, effectBackItem, ref textInfo, root);

            EffectBackData data = EffectCommon.Instance.AllConfForEnums[effectBackTypeEnum];

            // base.UpdateBack already applied the minimum size. Calling it again only re-reads the
            // config and raises the width or height if it is still below the minimum.
            SetBackImageProperty(effectBackTypeEnum, ref textInfo);
            Update3DBGPosition(textInfo, _currentObj);
            UpdateSize(textInfo, root, data);
            _previewTask = ND3DPPTCommon.Task.CreateTask(WaitPreviewTextBackground(root), true);
        }

        /// <summary>
        /// With a ThreeDSlicerControl present, the node's x and y scale divide data.scale by the
        /// root scale. The frame then receives the text size in root-scaled units minus the margin,
        /// divided by data.scale. Without one, the whole node is scaled uniformly by data.scale.
        /// </summary>
        private void UpdateSize(TextInfo textInfo, GameObject root, EffectBackData data)
        {
            var control = _currentObj.Find("3DSlicerControl").GetComponent<ThreeDSlicerControl>();
            if (control == null)
            {
                _currentObj.localScale = Vector3.one * data.scale;
            }
            else
            {
                var scale = root.transform.localScale;
                _currentObj.localScale = new Vector3(data.scale / scale.x, data.scale / scale.y, data.scale);
                var textWidth = Mathf.Max(textInfo.textWidth, data.min_width) * Mathf.Abs(scale.x);
                var textHeight = Mathf.Max(textInfo.textHeight, data.min_height) * Mathf.Abs(scale.y);
                control.SetScale(new Vector3((textWidth - _offsetSize.x) / data.scale, (textHeight - _offsetSize.y) / data.scale, 1f));
            }
        }

        public void Update3DBGPosition(TextInfo textInfo, Transform tran)
        {
            if (tran != null)
            {
                tran.transform.localPosition = Vector3.forward * (textInfo.richInfo.depth * 0.5f + 0.462f);
            }
        }

        /// <summary>
        /// Waits until the end of the frame, after the size changes from this frame are applied,
        /// and then recomputes the text's box collider.
        /// </summary>
        private System.Collections.IEnumerator WaitPreviewTextBackground(GameObject root)
        {
            yield return new WaitForEndOfFrame();
            FlyingText.CalcBoxCollider(root?.GetComponent<TextObjectInfo>());
        }

        /// <summary>
        /// Cancels any queued collider recalculation so that only the one scheduled next remains
        /// pending.
        /// </summary>
        private void StopWaitPreviewTextBackground()
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
                _previewTask = null;
            }
        }
    }
}
