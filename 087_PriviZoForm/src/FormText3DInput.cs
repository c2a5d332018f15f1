/*
 * Customises the 3D text input for editing form cells: while editing, new text objects go to the
 * form text layer, and highlight and text objects are reported back through the edited item's
 * GetObjectCallBack.
 */
using PriviZo.FlyingText3D;
using UnityEngine;
using PriviZo.Form;

namespace PriviZo.Form
{
    public class FormText3DInput : FlyingText3DInput
    {
        public PriviZo.FlyingText3D.ItemText.ItemText itemText;

        /// <summary>
        /// The listeners are added in Awake, so both edit callbacks are wired before editing
        /// begins.
        /// </summary>
        void Awake()
        {
            onEnterEdit.AddListener(OnEnterEdit);
            onEndEdit.AddListener(OnEndEdit);
        }

        public override void GenerateHightlight()
        {
            base.GenerateHightlight();
            // The callback runs only when there is a selection and its highlight object exists and
            // is active.
            if (hasSelection)
            {
                if (m_hightlight != null && m_hightlight.activeSelf)
                {
                    if (itemText != null && itemText.GetObjectCallBack != null)
                    {
                        itemText.GetObjectCallBack(itemText, m_hightlight, FormChangeType.eHightlightItem);
                    }
                }
            }
        }

        private string tempTextLayer = Text3DSetting.TextLayerName;

        private void OnEnterEdit()
        {
            // Saves the global text layer and then switches it to the form text layer; OnEndEdit
            // puts the saved value back, so the two calls must come in pairs.
            tempTextLayer = Text3DSetting.TextLayerName;
            Text3DSetting.TextLayerName = FormSetting.FormTextLayerName;
        }

        private void OnEndEdit(string text)
        {
            // Clearing itemText ends the link to the edited item; a new item has to be assigned
            // before the next edit.
            itemText = null;
            Text3DSetting.TextLayerName = tempTextLayer;
        }

        protected override void UpdateTextObject(GameObject newText)
        {
            base.UpdateTextObject(newText);

            // Only the child called "TextRoot" is reported; if there is no such child, nothing is
            // passed to the callback.
            var root = newText.transform.Find("TextRoot");
            if (root != null)
            {
                itemText.GetObjectCallBack(itemText, root.gameObject, FormChangeType.eTextModle);
            }
        }

        protected override bool RightMouseButtonDownNeDeactiveInput()
        {
            // A right-button press ends input only when the pointer is over neither the text nor a
            // UI element.
            return !m_textInfo.MouseOverText(true) && !IsClickUI();
        }
    }
}
