/*
 * Turns a cloned UI template into a selectable thumbnail tile that reports its integer id to
 * listeners when the pointer enters, leaves or left-clicks it. Generate or AddComponentIn must run
 * first, because they cache the RawImage and Toggle that Set, SetIsAble and Turn rely on. Generate
 * and Set load the thumbnail from a path under ThirdPlugins/PhotoFrame. The interactable flag
 * gates all three pointer callbacks, and SetIsAble keeps that flag in step with the Toggle and the
 * image tint.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix
{
    internal class BorderStyleItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Index passed back through every pointer event; the dialog assigns it from the entry's
        /// position in its data array.
        /// </summary>
        public int id;

        private RawImage _rawImage;
        private Toggle _toggle;
        public bool interactable = true;
        #region  事件
        public UnityEngine.Events.UnityAction<int> onPointerEnterEvent;
        public UnityEngine.Events.UnityAction<int> onPointerExitEvent;
        public UnityEngine.Events.UnityAction<int> onPointerClickEvent;
        #endregion
        #region 外部调用
        /// <summary>
        /// Clones the template under the given parent and activates the clone, so an inactive
        /// template still yields a visible tile.
        /// </summary>
        public static BorderStyleItem Generate(GameObject model, string thumbPath, int id, Transform parrent)
        {
            var borderStyleItemObj = GameObject.Instantiate<GameObject>(model.gameObject, parrent);
            borderStyleItemObj.SetActive(true);
            var borderStyleItem = borderStyleItemObj.AddComponent<BorderStyleItem>();
            borderStyleItem.id = id;
            borderStyleItem._rawImage = borderStyleItem.GetComponent<RawImage>();
            borderStyleItem._toggle = borderStyleItem.GetComponent<Toggle>();
            // thumbPath is always resolved under the fixed ThirdPlugins/PhotoFrame folder, the
            // same as in Set.
            var path = Path.Combine("ThirdPlugins/PhotoFrame", thumbPath);
            var texture = DataUtil.LoadTexture(path) as Texture2D;
            borderStyleItem._rawImage.texture = texture;
            return borderStyleItem;
        }

        /// <summary>
        /// Attaches to an existing object without cloning it or loading a texture, so id and image
        /// stay unset until Set is called.
        /// </summary>
        public static BorderStyleItem AddComponentIn(Transform target)
        {
            var borderStyleItemObj = target.AddComponent<BorderStyleItem>();
            borderStyleItemObj._rawImage = borderStyleItemObj.GetComponent<RawImage>();
            borderStyleItemObj._toggle = borderStyleItemObj.GetComponent<Toggle>();
            return borderStyleItemObj;
        }

        public void Set(string thumbPath, int id)
        {
            this.id = id;
            var path = Path.Combine("ThirdPlugins/PhotoFrame", thumbPath);
            var texture = DataUtil.LoadTexture(path) as Texture2D;
            _rawImage.texture = texture;
        }
        #endregion

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                // Only the left button raises the click event, while enter and exit fire for any
                // pointer.
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    if (onPointerClickEvent != null)
                    {
                        onPointerClickEvent(id);
                    }
                }
            }

        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (interactable)
            {
                if (onPointerEnterEvent != null)
                {
                    onPointerEnterEvent(id);
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (interactable)
            {
                if (onPointerExitEvent != null)
                {
                    onPointerExitEvent(id);
                }
            }
        }

        public void SetIsAble(bool isAble)
        {
            interactable = isAble;
            _toggle.interactable = isAble;
            // Alpha works out as 0.5 + 0.5 = 1 when enabled and 0 + 0.5 = 0.5 when disabled, so a
            // disabled tile is drawn at half opacity.
            _rawImage.color = new Color(1, 1, 1, (isAble ? 0.5f : 0f) + 0.5f);
        }

        public void Turn(bool isOn)
        {
            _toggle.isOn = isOn;
        }
    }
}
