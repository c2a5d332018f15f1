/*
 * Snapshot of an item's root transform (local position, rotation, scale and, for a RectTransform,
 * sizeDelta), used to tell whether the item was moved or resized and to put it back. ResetInfo
 * takes the snapshot, the IsChanged getter compares the live transform with it, and ResetItem
 * restores it and then calls SyncData on the item. Item must be set before any of these is called,
 * otherwise each one logs an error and does nothing else. Subclasses override the three virtual
 * methods to change what counts as a change.
 */
using Autofac;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using GalroRo;
namespace SylaTec
{
    /// <summary>
    /// 检测变化的部分全放这儿
    /// </summary>
    public class ResetItemInfo
    {
        /// <summary>
        /// 原始局部坐标
        /// </summary>
        public Vector3 OriginLocalPosition;
        /// <summary>
        /// 原始旋转角度
        /// </summary>
        public Quaternion OriginLocalRotation;
        /// <summary>
        /// 原始缩放比例
        /// </summary>
        public Vector3 OriginLocalScale;
        /// <summary>
        /// 文字方框大小
        /// </summary>
        public Vector2 Size;
        /// <summary>
        /// 当前item
        /// </summary>

        public BaseInstance Item;
        /// <summary>
        /// 数值精度
        /// </summary>
        protected const float PRECISION = 0.01f;

        /// <summary>
        /// Cached result; returned unchanged when Item is null.
        /// </summary>
        protected bool isChanged = false;

        /// <summary>
        /// Every read recomputes the flag; setting it only overwrites the cache until the next
        /// read.
        /// </summary>
        public bool IsChanged
        {
            get { return CheckIsChanged(); }
            set { isChanged = value; }
        }

        protected virtual bool CheckIsChanged()
        {
            if (Item != null)
            {

                // Squared lengths are compared with 0.01, so a shift under 0.1 counts as
                // unchanged, e.g. a move of 0.05 gives 0.0025.
                if ((Item.Root.transform.localPosition - OriginLocalPosition).sqrMagnitude < PRECISION &&
                        (Item.Root.transform.localRotation.eulerAngles - OriginLocalRotation.eulerAngles).sqrMagnitude < PRECISION &&
                        (Item.Root.transform.localScale - OriginLocalScale).sqrMagnitude < PRECISION)
                {
                    isChanged = false;
                }
                else
                {
                    isChanged = true;
                }

                // Only a RectTransform also compares size, and a size difference can only turn the
                // flag on.
                if (Item.Root.transform is RectTransform)
                {
                    if (((Item.Root.transform as RectTransform).sizeDelta - Size).sqrMagnitude < PRECISION)
                    {
                        isChanged = isChanged;
                    }
                    else
                    {
                        isChanged = true;
                    }
                }

            }
            else
            {
                Debug.LogError("# Cs:ResetItemInfo | Func:CheckIsChanged | Info:Item is null.You must set Item for the Info #");
            }
            return isChanged;
        }

        public virtual void ResetInfo()
        {
            if (Item != null)
            {
                OriginLocalPosition = Item.Root.transform.localPosition;
                OriginLocalRotation = Item.Root.transform.localRotation;
                OriginLocalScale = Item.Root.transform.localScale;
                IsChanged = false;

                if (Item.Root.transform is RectTransform)
                {
                    // Size is updated only for a RectTransform; other items keep their previous
                    // Size.
                    Size = (Item.Root.transform as RectTransform).sizeDelta;
                }
            }
            else
            {
                Debug.LogError("# Cs:ResetItemInfo | Func:ResetInfo | Info:Item is null.You must set Item for the Info #");
            }
        }

        public virtual void ResetItem()
        {
            if (Item != null)
            {
                // Restoring the snapshot exactly makes the next IsChanged read false.
                Item.Root.transform.localPosition = OriginLocalPosition;
                Item.Root.transform.localRotation = OriginLocalRotation;
                Item.Root.transform.localScale = OriginLocalScale;

                if (Item.Root.transform is RectTransform)
                {
                    (Item.Root.transform as RectTransform).sizeDelta = Size;
                }

                IsChanged = false;
                // Runs after the transform and size are restored.
                Item.SyncData();
            }
            else
            {
                Debug.LogError("# Cs:ResetItemInfo | Func:ResetItem | Info:Item is null.You must set Item for the Info #");
            }
        }
    }
}
