/*
 * Recyclable list cell for one page in the export dialog, showing its 1-based page number, a
 * selection background, a hover highlight and a thumbnail. The thumbnail is requested through
 * OnSnapshotPage, which passes the page index and SetTexture as the callback; this happens both
 * when data is set and when the cell is re-enabled. Disabling clears the texture and the
 * highlight. SetTexture ignores results for any index other than the cell's current data, because
 * a cell may be reused for another page before its snapshot arrives.
 */
using SylaTec;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class ExportMoviePageItem : SelectedLoopItem<ExprotMoviePageData>, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        private RawImage _rawImage;
        private GameObject _highLightedBg;
        private GameObject _selectBg;
        private Text _numberText;
        /// <summary>
        /// Raised with a page index and a callback that takes that index and the finished texture;
        /// the subscriber produces the snapshot.
        /// </summary>
        public event Action<int, Action<int, Texture>> OnSnapshotPage;

        protected override void Awake()
        {
            base.Awake();
            _numberText = base.transform.Find("LeftContainer/Top/Number").GetComponent<Text>();
            _rawImage = base.transform.Find("RightContainer/ViewContainer/Icon").GetComponent<RawImage>();
            _highLightedBg = base.transform.Find("RightContainer/ViewContainer/HighLightedBG").gameObject;
            _selectBg = base.transform.Find("RightContainer/ViewContainer/BG").gameObject;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var data = this.GetData();
            if (data != null)
            {
                OnSnapshotPage?.Invoke(data.Index, SetTexture);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _highLightedBg.SetActive(false);
            _rawImage.texture = null;
        }

        public override void SetData(ExprotMoviePageData data)
        {
            base.SetData(data);
            if (data != null)
            {
                _selectBg.SetActive(data.Selected);
                // Index is 0-based and is shown 1-based.
                _numberText.text = (data.Index + 1).ToString();
                OnSnapshotPage?.Invoke(data.Index, SetTexture);
            }
        }

        /// <summary>
        /// E.g. a request for page 4 that is answered after the cell was reused for page 7 is
        /// dropped; with no data the comparison is against -1.
        /// </summary>
        private void SetTexture(int index, Texture tex)
        {
            if (index == (GetData()?.Index ?? -1))
            {
                _rawImage.texture = tex;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _highLightedBg.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _highLightedBg.SetActive(false);
        }
    }
}
