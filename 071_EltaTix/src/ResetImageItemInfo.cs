/*
 * Reset snapshot for image items. Besides the base transform data, it keeps the position the image
 * had before a cut and the position at its last edit. ResetItemHelper uses the difference between
 * these two positions to move the stored origin after a cut. CheckIsChanged compares the live
 * transform against the snapshot, and ResetItem writes the snapshot back.
 */
using Autofac;
using SylaTec;
using _3DPPT_IMAGE;
using UnityEngine;

namespace EltaTix
{
    public class ResetImageItemInfo : ResetItemInfo
    {
        public Vector3 LastModifyPosition = Vector3.zero;               //剪裁后最后一次编辑的位置
        public Vector3 BeforeCutOriginLocalPOsition = Vector3.zero;     //剪裁前

        protected override bool CheckIsChanged()
        {
            if (Item != null)
            {
                // Each test compares squared distances against 0.01, which is a distance of 0.1.
                // For example, a move of (0.05, 0.05, 0) gives 0.005, so the item still counts as
                // unchanged. Rotation is compared through Euler angles.
                if ((Item.Root.transform.localPosition - OriginLocalPosition).sqrMagnitude < 0.01f && (Item.Root.transform.localRotation.eulerAngles - OriginLocalRotation.eulerAngles).sqrMagnitude < 0.01f && ((Item.Root.transform as RectTransform).sizeDelta - Size).sqrMagnitude < 0.01f)
                {
                    isChanged = false;
                }
                else
                {
                    isChanged = true;
                }
            }
            // When Item is null, the previous isChanged value is returned untouched.
            return isChanged;
        }

        public override void ResetInfo()
        {
            if (Item != null)
            {
                // The pre-cut position is resolved before base.ResetInfo captures the originals.
                // LastModifyPosition is then set to the same value, so any later offset between
                // the current and last-modified positions starts at zero.
                BeforeCutOriginLocalPOsition = Autofac.DependencyInjection.Container.Resolve<ImageCutEditController>().GetCutImageOriLocalPos(Item as ItemImageComp);
                base.ResetInfo();
                LastModifyPosition = BeforeCutOriginLocalPOsition;
            }
        }

        public override void ResetItem()
        {
            if (Item != null)
            {
                Item.Root.transform.localPosition = OriginLocalPosition;
                Item.Root.transform.localRotation = OriginLocalRotation;
                Item.Root.transform.localScale = OriginLocalScale;
                // sizeDelta exists only on RectTransform, so plain transforms get position,
                // rotation and scale back but no size.
                if (Item.Root.transform is RectTransform)
                {
                    (Item.Root.transform as RectTransform).sizeDelta = Size; 
                }
                // The changed flag is cleared before SyncData, so the item's data is synced from
                // the restored transform.
                IsChanged = false;
                Item.SyncData();
            }
        }
    }
}
