/*
 * Lists video backgrounds for the current page. OnEnter hides the round button, then Init loads
 * the item prefab from the bundle at the path also named in UIResInfo and builds the items under
 * Content. The close button removes the current page's video background through VideoBgPageManger.
 */
using UnityEngine;
using UnityEngine.UI;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Snapshot;
using GalroRo;
using RenderHeads.Media;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgVideoBgPanel.ab")]
    public class UIDlgVideoBgPanel : DlgBase
    {
        private GameObject _itemPrefab;
        private Button _btnClose;
        private Button _btnRound;
        private RectTransform _rectTrs;
        private static GameObject parentObj;

        private string _abPath;

        protected override void OnEnter()
        {
            base.OnEnter();
            LogHelper.Log("## Uni Output ## cls:UIDlgVideoBgPanel func:OnEnter info: On Enter !!  ", LogHelper.LogType.Info);
            IsAutoClose = true;
            _btnClose = transform.Find("BtnClose").GetComponent<Button>();
            if (_btnClose!=null)
                _btnClose.onClick.AddListener(OnBtnCloseClick);         
            _btnRound= transform.Find("Content/BtnRound").GetComponent<Button>();
            if (_btnRound != null)
                _btnRound.gameObject.SetActive(false);
            _rectTrs = transform.Find("Content") as RectTransform;
            Init();
        }
        private void Init()
        {
            _abPath = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/DlgVideoBgPanel.ab";
            // If this returns null, CreateUIItem builds no items, but the round button is still
            // moved last.
            _itemPrefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(_abPath, "VideoBgItem");
            
            CreateUIItem();
        }

        protected override void OnExit()
        {
            base.OnExit();
        }
        void OnBtnCloseClick()
        {
            var page = FileManager.Instance.CurrentFile.CurrentPage;
            VideoBgPageManger.ClosePageVideoBG(page);

        }
        /// <summary>
        /// Sets video 8 on the current page; SetPageVideoBG maps any id other than 9 to type 0.
        /// </summary>
        void OnBtnRoundClick()
        {
            var page = FileManager.Instance.CurrentFile.CurrentPage;
            VideoBgPageManger.SetPageVideoBG(page, 8);

        }
        void CreateUIItem()
        {
            // The loop runs once, creating a single item with ID 0 and sprite VideoScene_0 from
            // the bundle.
            for (int i = 0; i < 1; i++)
            {
                if (_itemPrefab != null)
                {
                    GameObject go = GameObject.Instantiate(_itemPrefab) as GameObject;
                    go.transform.SetParent(_rectTrs.transform, false);
                    // Rotation and scale are reset after parenting so the clone matches the
                    // Content layout whatever the prefab carried.
                    go.transform.localEulerAngles = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    VideoBgItem item = go.AddComponent<VideoBgItem>();
                    item.ID = i;
                    item.TexImg.sprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(_abPath, "VideoScene_" + i);
                }
            }
            // Moving the round button to the end keeps it after the generated items in sibling
            // order.
            if (_btnRound != null)
                _btnRound.transform.SetAsLastSibling();
        }
      

        /// <summary>
        /// Opens the panel through UIManager; anchorRectTrans is not read here.
        /// </summary>
        public static void ShowExportPanel(RectTransform anchorRectTrans)
        {
            var dlg = UIManager.Instance.Open<UIDlgVideoBgPanel>();
        }
    }
}
