/*
 * Restore data for text items that also records the BoxCollider size at the time of ResetInfo.
 * Position counts as unchanged when the item has moved by half of the collider's change in size,
 * right for width and down for height, and ResetItem restores to that same shifted position.
 */
using UnityEngine;
using PriviZo.FlyingText3D.ItemText;
namespace SylaTec
{
    public class ResetTextItemInfo : ResetItemInfo
    {
        /// <summary>
        /// Collider size captured by ResetInfo; Vector3.zero when the root has no BoxCollider.
        /// </summary>
        public Vector3 OriginColliderSize;

        protected override bool CheckIsChanged()
        {
            if (Item != null)
            {
                if (Item is ItemText)
                {
                    var collider = Item.Root.transform.GetComponent<BoxCollider>();
                    Vector3 diffSize = collider != null ? collider.size - OriginColliderSize : Vector3.zero;

                    Vector3 curPosition = Item.Root.transform.localPosition;

                    // Example: the collider grew by (2, 4, 0), so the item still counts as in
                    // place at origin x + 1, origin y - 2 and origin z; each axis must lie within
                    // PRECISION.
                    if (Mathf.Abs(curPosition.x - (OriginLocalPosition.x + diffSize.x * 0.5f)) < PRECISION
                         && Mathf.Abs(curPosition.y - (OriginLocalPosition.y - diffSize.y * 0.5f)) < PRECISION
                         && Mathf.Abs(curPosition.z - OriginLocalPosition.z) < PRECISION)  
                    {
                        isChanged = false;
                    }
                    else
                    {
                        isChanged = true;
                    }

                    // Rotation and scale use squared-distance checks against PRECISION. The OR
                    // keeps a position change already found, and a rotation or scale difference
                    // sets the flag.
                    if ((Item.Root.transform.localRotation.eulerAngles - OriginLocalRotation.eulerAngles).sqrMagnitude < PRECISION
                      && (Item.Root.transform.localScale - OriginLocalScale).sqrMagnitude < PRECISION)
                        isChanged = isChanged || false;
                    else
                    {
                        isChanged = isChanged || true;
                    }
                }
            }
            // When Item is null or not an ItemText, the isChanged value from the previous check is
            // returned unchanged.
            return isChanged;
        }


        public override void ResetInfo()
        {
            if (Item != null)
            {
                base.ResetInfo();
                // After the base class refreshes its values, the current collider size becomes the
                // new baseline that CheckIsChanged and ResetItem measure against.
                var collider = Item.Root.GetComponent<BoxCollider>();
                OriginColliderSize = collider != null ? collider.size : Vector3.zero;
            }
        }

        public override void ResetItem()
        {
            if (Item != null)
            {
                var collider = Item.Root.transform.GetComponent<BoxCollider>();
                // Position is restored only when a BoxCollider is present; without one, only
                // rotation, scale and size are reset.
                if (collider != null)
                {
                    Vector3 diffSize = (collider.size - OriginColliderSize) * 0.5f;
                    Item.Root.transform.localPosition = new Vector3(OriginLocalPosition.x + diffSize.x, OriginLocalPosition.y - diffSize.y, OriginLocalPosition.z);
                }
                Item.Root.transform.localRotation = OriginLocalRotation;
                Item.Root.transform.localScale = OriginLocalScale;
                if (Item.Root.transform is RectTransform)
                {
                    (Item.Root.transform as RectTransform).sizeDelta = Size;
                }
                // The flag is cleared before SyncData, and SyncData pushes the restored transform
                // into the item's data.
                IsChanged = false;
                Item.SyncData();
            }
            else
            {
                Debug.LogError("# Cs:ResetItemInfo | Func:ResetItem | Info:Item is null.You must set Item for the Info #");
            }
        }
    }

}
