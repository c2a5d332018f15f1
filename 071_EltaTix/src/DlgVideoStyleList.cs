/*
 * Shows video styles in three groups (no style, entity, concept), built once in OnEnter by cloning
 * a hidden template item for each style VideoStyleData returns. Each item reports preview,
 * cancel-preview and choose to this dialog, which relays them to callbacks set by the opener.
 * Choosing marks that item as chosen and closes the dialog. The opener calls InitList to position
 * the container and mark the current style. Start resizes the group layouts one frame later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaTec;
using PriviZo.MediaComponent;

namespace EltaTix
{
    [RenleNix.UISystem.UIResource("3DPPTEditor", "dlgvideostylelist")]
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgvideostylelist.ab")]
    public class DlgVideoStyleList : DlgModelBase
    {
        /// <summary>
        /// Callbacks assigned by the opener; each may stay null, since the relay methods check
        /// before calling.
        /// </summary>
        private UnityAction<int> _onPreview;
        public UnityAction<int> onPreview { get { return _onPreview; } set { _onPreview = value; } }
        private UnityAction<int> _onCancelPreview;
        public UnityAction<int> onCancelPreview { get { return _onCancelPreview; } set { _onCancelPreview = value; } }
        private UnityAction<int> _onChoose;
        public UnityAction<int> OnChoose { get { return _onChoose; } set { _onChoose = value; } }

        /// <summary>
        /// Every created item, in group order none, entity, concept; used to move the chosen mark.
        /// </summary>
        private List<UIVideoStyleItem> _listStyleItem = new List<UIVideoStyleItem>();

        private RectTransform _containerRT;
        private RectTransform _styleItemPrefab;
        private RectTransform _noneStyleGroup;
        private RectTransform _entityGroup;
        private RectTransform _conceptGroup;
        protected override void OnEnter()
        {
            base.OnEnter();
            _containerRT = this.transform.FindDeepChildComponent<RectTransform>("Container", true);
            _noneStyleGroup = this.transform.FindDeepChildComponent<RectTransform>("NoneStyleGroup/GroupContent", true);
            _entityGroup = this.transform.FindDeepChildComponent<RectTransform>("EntityGroup/GroupContent", true);
            _conceptGroup = this.transform.FindDeepChildComponent<RectTransform>("ConceptGroup/GroupContent", true);
            // The template is the StyleItem under the no-style group, so it stays in that group,
            // hidden, alongside its clones.
            _styleItemPrefab = _noneStyleGroup.FindDeepChildComponent<RectTransform>("StyleItem", true);
            _styleItemPrefab.gameObject.SetActive(false);
            CreateList();
            IsAutoClose = true;
        }
        /// <summary>
        /// Runs as a coroutine; yielding a non-null value waits one frame so the layout has sized
        /// each GroupContent. Each parent's preferred height is then content height plus 20, e.g.
        /// 180 becomes 200. The parents must carry a LayoutElement.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            yield return 1;
            _entityGroup.parent.GetComponent<LayoutElement>().preferredHeight = _entityGroup.sizeDelta.y + 20;
            _conceptGroup.parent.GetComponent<LayoutElement>().preferredHeight = _conceptGroup.sizeDelta.y + 20;
        }
        public void InitList(Vector3 anchorPosition, int choosedID)
        {
            // The Vector3 converts implicitly to Vector2, dropping z.
            _containerRT.anchoredPosition = anchorPosition;
            // Marks every item whose StyleID equals choosedID and clears the rest; an unknown ID
            // leaves none marked.
            foreach (UIVideoStyleItem item in _listStyleItem)
            {
                if (item.StyleID == choosedID)
                {
                    item.IsChoosedItem = true;
                }
                else
                {
                    item.IsChoosedItem = false;
                }
            }
        }
        public void CreateList()
        {
            //无转场创建
            _listStyleItem.Clear();
            // The template is activated during cloning so the clones start active, then hidden
            // again at the end.
            _styleItemPrefab.gameObject.SetActive(true);
            List<VideoStyle> listStyleNone = VideoStyleData.Instance.getStyleByType(VideoStyleType.NoneStyle);
            for (int i = 0; i < listStyleNone.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(_styleItemPrefab.gameObject);
                // SetParent keeps world placement by default, so scale and local position are
                // reset right after.
                obj.transform.SetParent(_noneStyleGroup.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                // The item component is added at runtime; Init runs before its ID and callbacks
                // are set.
                UIVideoStyleItem item = obj.AddComponent<UIVideoStyleItem>();
                item.Init();
                item.StyleID = listStyleNone[i].id;
                item.onPreview = PreviewVideoStyle;
                item.onCancelPreview = CancelPreviewVideoStyle;
                item.OnChoose = ChooseVideoStyle;
                _listStyleItem.Add(item);
            }
            List<VideoStyle> listStyleEntity = VideoStyleData.Instance.getStyleByType(VideoStyleType.Entity);
            for (int i = 0; i < listStyleEntity.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(_styleItemPrefab.gameObject);
                obj.transform.SetParent(_entityGroup.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                UIVideoStyleItem item = obj.AddComponent<UIVideoStyleItem>();
                item.Init();
                item.StyleID = listStyleEntity[i].id;
                item.onPreview = PreviewVideoStyle;
                item.onCancelPreview = CancelPreviewVideoStyle;
                item.OnChoose = ChooseVideoStyle;
                _listStyleItem.Add(item);
            }
            List<VideoStyle> listStyleConcept = VideoStyleData.Instance.getStyleByType(VideoStyleType.Concept);
            for (int i = 0; i < listStyleConcept.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(_styleItemPrefab.gameObject);
                obj.transform.SetParent(_conceptGroup.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                UIVideoStyleItem item = obj.AddComponent<UIVideoStyleItem>();
                item.Init();
                item.StyleID = listStyleConcept[i].id;
                item.onPreview = PreviewVideoStyle;
                item.onCancelPreview = CancelPreviewVideoStyle;
                item.OnChoose = ChooseVideoStyle;
                _listStyleItem.Add(item);
            }
            _styleItemPrefab.gameObject.SetActive(false);
        }
        void PreviewVideoStyle(int ID)
        {
            if (_onPreview != null)
            {
                _onPreview(ID);
            }
        }
        void CancelPreviewVideoStyle(int ID)
        {
            if (_onCancelPreview != null)
            {
                _onCancelPreview(ID);
            }
        }
        /// <summary>
        /// The opener is notified first; the chosen mark is then updated and the dialog closed.
        /// </summary>
        void ChooseVideoStyle(int ID)
        {
            if (_onChoose != null)
            {
                _onChoose(ID);
            }
            foreach (var item in _listStyleItem)
            {
                if (item.StyleID == ID)
                {
                    item.IsChoosedItem = true;
                }
                else
                {
                    item.IsChoosedItem = false;
                }
            }
            UIManager.Instance.Close(this);
        }

    }
}
