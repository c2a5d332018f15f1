/*
 * Drives one thumbnail row in the page list. Awake caches the image, highlight and label, hides
 * the image, and makes the button raise onClick with the row's Index. SetData and Hightlight set
 * the page label and the selection mark. OnVisible loads the page texture when the row scrolls
 * into view, or requests a snapshot if none exists, and drops the texture when it leaves. While
 * enabled, the row listens for finished snapshots and takes the texture for its own page.
 */
using PriviZo.Snapshot;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ValsaRo
{
    class PageViewItem:MonoBehaviour
    {
        [System.Serializable]
        public class ClickEvent : UnityEvent<int> { }
        /// <summary>
        /// FormerlySerializedAs lets data saved under the field name "onClick" load into _onClick.
        /// </summary>
        [FormerlySerializedAs("onClick")][SerializeField]private ClickEvent _onClick=new ClickEvent();
        public ClickEvent onClick { get => _onClick; set => _onClick = value; }
        RawImage iconRawImg = null;
        GameObject highlightObj = null;
        Text txtPageIndex = null;

        public int Index { get; private set; }
        public int Count { get; private set; }
        public bool IsVisible { get; private set; }
        private void Awake()
        {
            var trs = this.transform;

            this.iconRawImg = this.GetComponent<RawImage>();
            this.iconRawImg.enabled = false;
            this.highlightObj = trs.Find("Highlight").gameObject;
            this.txtPageIndex = trs.Find("Highlight/PageIndex/Index").GetComponent<Text>();

            var btn = this.GetComponent<Button>();
            btn.onClick.AddListener(OnClickItem);
        }

        private void OnEnable()
        {
            // The image is fetched again here because OnDisable clears the reference.
            this.iconRawImg = this.GetComponent<RawImage>();
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapShotComplete;
        }

        private void OnDisable()
        {
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapShotComplete;
            this.iconRawImg = null;
        }

        public void SetData(int pageIndex, int pageCount)
        {
            this.Index = pageIndex;
            this.Count = pageCount;
            // Shows a 1-based position, for example Index 0 of 5 pages displays "1/5".
            this.txtPageIndex.text = string.Format("{0}/{1}", Index + 1, pageCount);
        }

        public void Hightlight(int index)
        {
            // The mark shows only when the given index is this row's Index, so calling this on
            // every row leaves exactly one highlighted.
            this.highlightObj.SetActive(index == this.Index);
        }

        public void OnVisible(bool visible)
        {
            // Repeated calls with the same state return at once, so refreshing on every scroll is
            // cheap.
            if (IsVisible == visible)
            {
                return;
            }
            IsVisible = visible;
            if (visible)
            {
                this.iconRawImg.enabled = true;
                // A texture is looked up only when the image has none. Without a stored texture a
                // snapshot is requested, and OnSnapShotComplete fills the image later.
                if (this.iconRawImg.texture == null)
                {
                    var texture = PageTextureManager.Instance.GetPageTexture(FileManager.Instance.CurrentFile.GetPage(Index));
                    if (texture != null)
                    {
                        this.iconRawImg.texture = texture;
                    }
                    else
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.GetPage(Index));
                    }
                }
            }
            else
            {
                // Hidden rows drop their texture reference, then unused assets are unloaded.
                this.iconRawImg.texture = null;
                this.iconRawImg.enabled = false;
                AssetUnloadHelper.UnloadUnusedAssets();
            }
        }

        void OnClickItem()
        {
            this.onClick?.Invoke(Index);
        }

        private void OnSnapShotComplete(object sender, SnapshotEventArgs e)
        {
            if (e.Target != null)
            {
                // The snapshot target is mapped back to a page, and the texture is used only when
                // that page's index in the current file equals this row's Index.
                var page = FileManager.Instance.GetPage(e.Target as GameObject);
                if (page != null)
                {
                    if (Index == FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page))
                    {
                        this.iconRawImg.texture = e.Texture;
                    }
                }
            }
        }
    }
}
