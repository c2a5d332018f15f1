/*
 * Extends the item reset logic for form items whose BoxCollider can be resized. It records the
 * collider size along with the transform, and expects the position to move by half the size change
 * (x increases, y decreases) so that the top-left corner stays put. A position that matches this
 * expectation is not counted as a change, and ResetItem puts the item back at that same offset.
 */
using Autofac;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using Svg;
using PriviZo.Form;

namespace SylaTec
{
    public class ResetFormItemInfo : ResetItemInfo
    {
        /// <summary>
        /// box collider大小
        /// </summary>
        public Vector3 OriginColliderSize;

        protected override bool CheckIsChanged()
        {
            if (Item != null)
            {
                // Items that are not ItemFormComp skip the check and return the last cached flag,
                // with no error log.
                if (Item is ItemFormComp)
                {
                    BoxCollider bCol = Item.Root.transform.GetComponent<BoxCollider>();
                    // E.g. collider 4×2 growing to 6×4 gives sizeChg (2,2), so the expected
                    // position is origin x + 1 and origin y − 1.
                    Vector3 sizeChg = bCol.size - OriginColliderSize;
                    Vector3 localPositionNow = Item.Root.transform.localPosition;

                    // Each axis is compared by absolute difference against PRECISION, not by
                    // squared length as in the base class.
                    if (
                        Mathf.Abs(localPositionNow.x - (OriginLocalPosition.x + sizeChg.x * 0.5f)) < PRECISION &&
                        Mathf.Abs(localPositionNow.y - (OriginLocalPosition.y - sizeChg.y * 0.5f)) < PRECISION &&
                        Mathf.Abs(localPositionNow.z - OriginLocalPosition.z) < PRECISION)
                    {
                        isChanged = false;
                    }
                    else
                    {
                        isChanged = true;
                    }

                    // This check can only turn the flag on, and the position result stands
                    // otherwise; RectTransform size is not compared here.
                    if ((Item.Root.transform.localRotation.eulerAngles - OriginLocalRotation.eulerAngles).sqrMagnitude < PRECISION &&
                            (Item.Root.transform.localScale - OriginLocalScale).sqrMagnitude < PRECISION)
                    {
                        isChanged = isChanged;
                    }
                    else
                    {
                        isChanged = true;
                    }
                }
            }
            return isChanged;
        }
        public override void ResetInfo()
        {
            if (Item != null)
            {
                OriginLocalPosition = Item.Root.transform.localPosition;
                OriginLocalRotation = Item.Root.transform.localRotation;
                OriginLocalScale = Item.Root.transform.localScale;
                // The setter only overwrites the cached flag.
                IsChanged = false;

                OriginColliderSize = Item.Root.GetComponent<BoxCollider>().size;
            }
        }
        /// <summary>
        /// box collider变化减半，保证组件左上角位置保持不变
        /// </summary>
        public override void ResetItem()
        {
            if (Item != null)
            {
                BoxCollider bCol = Item.Root.transform.GetComponent<BoxCollider>();
                if (bCol != null)
                {
                    // Same offset rule as CheckIsChanged, so an item reset here reads as unchanged
                    // afterwards.
                    Vector3 sizeChgHalf = (bCol.size - OriginColliderSize) * 0.5f;
                    Item.Root.transform.localPosition = new Vector3(OriginLocalPosition.x + sizeChgHalf.x, OriginLocalPosition.y - sizeChgHalf.y, OriginLocalPosition.z);
                }

                Item.Root.transform.localRotation = OriginLocalRotation;
                Item.Root.transform.localScale = OriginLocalScale;
                IsChanged = false;
                // Called last, once the transform is fully restored.
                Item.SyncData();
            }
        }
    }
}
