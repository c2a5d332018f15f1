/*
 * One row of the template list: it holds a template index, shows that template's preview image,
 * and offers apply and preview buttons. Those buttons call TemplateController for the current page
 * and then refresh the owning DlgDisplayTemplate. Setting TemplateIndex requests the preview
 * through a callback and marks the row selected when the index equals the current page's
 * DisplayTemplateIndex. Pointer enter and exit show or hide the hover overlay and buttons and
 * scale the row.
 */
using System;
using GalroRo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 模板显示单元
/// </summary>
namespace EltaTix
{
    public class UIDisplayTemplateItem : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private int _templateIndex;
        private bool _isSelected;
        private UnityEngine.UI.Button _btnApply;
        private UnityEngine.UI.Button _btnPreview;
        private UnityEngine.Transform _defaultIcon;
        private UnityEngine.UI.RawImage _templatePreviewIcon;
        private UnityEngine.UI.Image _selectedIcon;
        private UnityEngine.UI.Image _selectedHov;
        private UnityEngine.UI.Image _line;

        /// <summary>
        /// Children are looked up by fixed names; because the list prototype carries this component
        /// before cloning, each clone caches its own children.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _btnApply = transform.Find("BtnApply").GetComponent<Button>();
            _btnApply.onClick.AddListener(OnBtnApplyClick);
            _btnPreview = transform.Find("BtnPreview").GetComponent<Button>();
            _btnPreview.onClick.AddListener(OnBtnPreviewClick);
            _defaultIcon = transform.Find("DefaultIcon").GetComponent<Transform>();
            _templatePreviewIcon = transform.Find("TemplatePreviewIcon").GetComponent<RawImage>();
            _selectedHov = transform.Find("SelectedHov").GetComponent<Image>();
            _selectedIcon = transform.Find("SelectedIcon").GetComponent<Image>();
            _line = transform.Find("Line").GetComponent<Image>();
        }

        public bool Selected
        {
            get { return _isSelected; }
            set { _isSelected = value; RefreshSelected(); }
        }

        public int TemplateIndex
        {
            get { return _templateIndex; }
            // Reads the current file and page without null checks, so it must only be set while a
            // current page exists, which DlgDisplayTemplate.RefreshItem checks before it indexes
            // rows.
            set
            {
                _templateIndex = value;
                // The texture arrives through the callback; SetPreview then shows it, or hides the
                // image and logs an error if the texture is null.
                TemplateController.Instance.GetTemplatePreview(GalroRo.FileManager.Instance.CurrentFile.CurrentPage.TrackIndex, TemplateIndex,
                    texture => { SetPreview(texture); });

                // Example: when the page's DisplayTemplateIndex is 2, the row with index 2 is
                // selected and its buttons are disabled, while the other rows stay clickable.
                if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage.DisplayTemplateIndex == TemplateIndex)
                {
                    Selected = true;
                }
                else
                {
                    Selected = false;
                }
            }
        }
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ItemUIState(true);
        }
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            ItemUIState(false);
        }

        private void ItemUIState(bool flag)
        {
            _line.gameObject.SetActive(flag);
            _selectedHov.gameObject.SetActive(flag);
            _btnApply.gameObject.SetActive(flag);
            _btnPreview.gameObject.SetActive(flag);
            // A hovered row grows to 1.05 times its size and goes back to 1 when the pointer
            // leaves.
            this.transform.localScale = flag ? Vector3.one * 1.05f : Vector3.one;
        }

        private void OnBtnApplyClick()
        {
            TemplateController.Instance.PageChangeTemplateByUI(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, TemplateIndex);
            // RefreshItem runs after applying, so the rows are reindexed and the selected marker
            // moves to the applied template.
            UIManager.Instance.GetExistDlg<DlgDisplayTemplate>().RefreshItem();
        }

        private void OnBtnPreviewClick()
        {
            // Preview uses a separate controller call; the panel's close flow or the tip dialog
            // later applies or reverts it.
            TemplateController.Instance.PagePreviewTemplateByUI(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, TemplateIndex);
            UIManager.Instance.GetExistDlg<DlgDisplayTemplate>().RefreshItem();
        }

        private void RefreshSelected()
        {
            // The selected row's apply and preview buttons are disabled because that template is
            // already the page's template.
            if (_isSelected)
            {
                _selectedIcon.gameObject.SetActive(true);
                _btnApply.interactable = false;
                _btnPreview.interactable = false;
            }
            else
            {
                _selectedIcon.gameObject.SetActive(false);
                _btnApply.interactable = true;
                _btnPreview.interactable = true;
            }
        }
        public void SetPreview(Texture texture)
        {
            if (_templatePreviewIcon != null && texture != null)
            {
                _templatePreviewIcon.texture = texture;
                _templatePreviewIcon.gameObject.SetActive(true);
            }
            else
            {
                _templatePreviewIcon.gameObject.SetActive(false);
                Debug.LogError(" # CS:UIDisplayTemplateItem | Func:SetPreview | Info:texture is null # ");
            }
        }


    }
}
