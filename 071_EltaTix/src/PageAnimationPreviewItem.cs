/*
 * A list entry that shows one page-animation resource with its cover, name, tags and preview/apply
 * buttons. The resource is an opening/ending pair held in a two-slot PageAniData array. Start
 * finds the child UI by path, takes the first named slot as the working entry, derives a type
 * label from its second tag, and marks the entry chosen when the current file already uses it.
 * Applying runs a two-second progress display in Update, then writes begin/end animations into
 * FileManager and the manager's cache and records an undo operation with before and after
 * snapshots. Without a cover, a video frame is flipped, saved as PNG and used as the cover.
 */
using PriviZo.PPTFile;
using PriviZo.UndoRedo;
using QUASABEX.MediaPlayer;
using GalroRo;
using EltaTix;
using EltaTix.UndoRedoOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
using _3DPPT_IMAGE;

namespace EltaTix
{
    /// <summary>
    /// 封面视频或背景图显示项
    /// </summary>
    public sealed class PageAnimationPreviewItem : SelectedLoopItem<DlgPageAnimationResourceData>, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Parent list dialog set through GetParent; the delete button forwards to it and does
        /// nothing while it is null.
        /// </summary>
        private DlgPageAnimationRes _pageAniResParent;
        //图片格式，暂时都只用png
        private string imagePath = "/DefaltImage.png";
        private bool _downloaded=false;
        /// <summary>
        /// Set by SceneLoad or ApplyData, consumed by Update after the progress finishes, then
        /// cleared there.
        /// </summary>
        private bool _applyed=false;
        private GameObject downLoad;
        private Text text;
        private Text applyText;
        private RawImage coverImage;
        private Button _preview;
        private Button _downLoad;
        private Button _apply;
        #region UI width Data
        private Text nameText;
        private GameObject chooseTag;
        private GameObject localTag;
        private GameObject fireTag;
        private GameObject newTag;
        private GameObject deleteTag;
        private GameObject downloadTag;
        private Button _deleteBtn;
        // 封面视频图片
        private SmashPlayController playController;
        private PPTMediaPlayerWarp _pptMediaPlayerWarp;
        private SmashVideoPlayer _player;
        /// <summary>
        /// Label used in the apply button text: "开场" or "结尾" when the second tag says so, otherwise
        /// "套装".
        /// </summary>
        private string type;
        /// <summary>
        /// Slot 0 is matched against the file's opening (isHead) entries and slot 1 against its
        /// ending entries by ChangeText; either slot may be null.
        /// </summary>
        private PageAniData[] tailData = new PageAniData[2];
        #endregion
        /// <summary>
        /// Set in Start when the first tag contains "本".
        /// </summary>
        public bool isLocal = false;
        //是否更新封面
        public bool refreshImage = false;
        private string picName = "SavePic";
        /// <summary>
        /// Index of the slot whose video frame becomes the cover; SavePng and SaveImage write that
        /// slot's Cover.
        /// </summary>
        private int dataCount = 0;
        /// <summary>
        /// Set through LightingText; Start reads these two to wrap matches of lighting in the name
        /// with a color tag.
        /// </summary>
        private bool highlightingText = false;
        private string lighting = string.Empty;
        /// <summary>
        /// When true, SavePng applies this resource to the current file once the cover is saved,
        /// then resets the flag.
        /// </summary>
        public bool isInsert = false;
        /// <summary>
        /// Index of the first slot with a name, found in Start; most actions work on
        /// tailData[count].
        /// </summary>
        private int count = 0;
        static int picNameCount = 0;
        /// <summary>
        /// Start reads tailData and the highlight settings, so SetData, LightingText and GetParent
        /// have to be called before Unity runs Start.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            imagePath = Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources" + imagePath;
            //生成封面视频文理
            coverImage = transform.Find("PageAniCover").GetComponent<RawImage>();
            //加载视频
            downLoad = transform.Find("Loading").gameObject;
            downLoad.SetActive(false);
            //加载文本
            nameText = transform.Find("ItemName").GetComponent<Text>();
            //预览按钮 
            _preview = transform.Find("Buttons/Preview").GetComponent<Button>();
            _apply = transform.Find("Buttons/Apply").GetComponent<Button>();
            applyText = _apply.GetComponentInChildren<Text>();
            //下载按钮
            _downLoad = transform.Find("Buttons/DownLoad").GetComponent<Button>();
            _preview.onClick.AddListener(ScenePreview);
            _downLoad.onClick.AddListener(SceneLoad);
            _apply.onClick.AddListener(ApplyData);
            text = transform.Find("Buttons/DownLoad/Text").GetComponent<Text>();
            if (_downloaded)
            {
                text.text = "应用动画";
            }
            // The first non-null slot with a name gives the label and count; e.g. tailData =
            // {null, ending} gives count 1. If none qualifies, count stays 0.
            foreach (var item in tailData)
            {
                if (item != null && item.Name != null)
                {
                    if(highlightingText)
                        {
                            var txt = item.Name;
                            // StringBuilder.Replace swaps every occurrence; e.g. name "Blue Sky"
                            // with lighting "Sky" becomes "Blue " plus "Sky" wrapped in the color
                            // tag.
                            var str = string.Format("<color=#F1FF00FF>{0}</color>", lighting);
                            StringBuilder sb = new StringBuilder(txt);  
                            sb.Replace(lighting, str);
                            Debug.LogError(str);
                    nameText.text = sb.ToString();
                        }
                    else
                    {
                        nameText.text = item.Name;
                    }
                    count = Array.IndexOf(tailData, item);
                    break;
                }
            }
            ////是否被选中
            chooseTag = transform.Find("PageAniCover/ChooseTag").gameObject;
            chooseTag.SetActive(false);
            ////是否本地
            localTag = transform.Find("PageAniCover/LocalTag").gameObject;
            localTag.SetActive(false);
            ////是否热点
            fireTag = transform.Find("PageAniCover/FireTag").gameObject;
            fireTag.SetActive(false);
            ////是否最新
            newTag = transform.Find("PageAniCover/NewTag").gameObject;
            newTag.SetActive(false);
            //删除文件
            deleteTag = transform.Find("PageAniCover/DeleteTag").gameObject;
            _deleteBtn = deleteTag.GetComponent<Button>();
            //下载文件
            downloadTag = transform.Find("PageAniCover/DownloadTag").gameObject;
            //确认删除
            _deleteBtn.onClick.AddListener(()=> { 
                if(_pageAniResParent!=null)
                {
                    _pageAniResParent.DeleteLocalRes(tailData[count],chooseTag.activeInHierarchy,gameObject);
                }
            });
            deleteTag.SetActive(false);
            // A second tag containing "开" makes this an opening and sets IsHead true on the shared
            // data; "结" makes it an ending with IsHead false. Any other tag, or none, gives the
            // suite label and leaves IsHead as it was.
            if (tailData[count].Tags[1]!=null)
            {
                if (tailData[count].Tags[1].Contains("开"))
                {
                    type = "开场";
                    tailData[count].IsHead = true;
                }
                else if (tailData[count].Tags[1].Contains("结"))
                {
                    type = "结尾";
                    tailData[count].IsHead = false;
                }
                else
                {
                    type = "套装";
                }
            }
            else
            {
                type = "套装";
            }


            // Marks the entry chosen and tells the manager when any file animation matches a slot
            // by both name and head flag. ChangeText right after recomputes the tag from its own
            // reference count.
            if (FileManager.Instance.CurrentFile!=null)
            {
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    foreach (var item in tailData)
                    {
                        if (item!=null)
                        {
                            if (FileManager.Instance.CurrentFile.GetPageAnimation(i).name == item.Name
                               && FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == item.IsHead)
                            {
                                PageAnimationManager.Instance.GetSelectPageAniPreview(gameObject, item.IsHead);
                                chooseTag.SetActive(true);
                            }
                        }
                    }
                }
            }
            // Must follow the type assignment above, because the apply label built in ChangeText
            // uses type.
            ChangeText();


            // A first tag containing "本" means a local resource: show the local and delete tags
            // and hide the download tag.
            if (tailData[count].Tags[0] != null)
            {
                if (tailData[count].Tags[0].Contains("本"))
                {
                    localTag.SetActive(true);
                    deleteTag.SetActive(true);
                    downloadTag.SetActive(false);
                    isLocal = true;
                }
            }
            // 生成视频
            playController = GetComponent<SmashPlayController>();
            _player = gameObject.GetComponent<SmashVideoPlayer>();

            // Adds the cover image as a render target of the video player, so video frames show in
            // it; nothing happens when the object has no player.
            _player?.renderUGUIs.Add(coverImage);

            _pptMediaPlayerWarp = new PPTMediaPlayerWarp(GetComponent<PPTMediaPlayer>());

            // Has to run after playController and _pptMediaPlayerWarp are fetched, since the video
            // fallback uses both.
            UpdateCover();
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
        }
        public void OnPointerExit(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Opens the play dialog in preview mode. A suite (second tag null or containing "套装")
        /// sends the whole array; otherwise only the first non-null slot is sent, e.g. a tag "开场"
        /// sends one opening.
        /// </summary>
        void ScenePreview()
        {
            DlgPageAniPlay dlg = UIManager.Instance.Open<DlgPageAniPlay>();
            if (dlg != null)
            {
                dlg.GetIsPreview = true;
                dlg.isEnd = false;
                if (tailData[count].Tags[1] == null || tailData[count].Tags[1].Contains("套装"))
                { 
                    dlg.SetDatas(tailData);
                    dlg.GetIsPreview = true;
                    dlg.GetIsRecommend = true;
                }
                else
                {
                    for (int i = 0; i < tailData.Length; i++)
                    {
                        if (tailData[i] != null)
                        {
                            dlg.SetData(tailData[i]);
                            dlg.GetIsRecommend = false;
                            var type = tailData[i].Tags[1];
                            break;
                        }
                    }
                }
                // Hands this entry's object to the dialog so it can refer back to the row that
                // opened it.
                dlg.GetPreviewItemObj(gameObject);
            }
        }
        /// <summary>
        /// 设置视频数据
        /// </summary>
        /// <param name="data"></param>
        public void SetData(PageAniData[] data)
        {
            // Stores the caller's array reference without copying, so Start's IsHead writes and
            // UpdateName change the caller's PageAniData objects too.
            tailData = data;
        }


        /// <summary>
        /// Start reads these values only once, so calling this afterwards does not restyle a name
        /// already shown.
        /// </summary>
        public void LightingText(bool highlight,string lightText)
        {
            highlightingText = highlight;
            lighting = lightText;
        }


        /// <summary>
        /// 更新视频封面
        /// </summary>
        public void UpdateCover()
        {
            // Refresh path: load the first non-null slot's video and turn a ready frame into a new
            // cover, ignoring any existing Cover.
            if (refreshImage)
            {
                foreach (var item in tailData)
                {
                    if (item != null)
                    {
                        playController.Load(item.Guid);
                        playController.playOnLoaded = true;
                        playController.loop = false;
                        _pptMediaPlayerWarp.Load(item.Guid);
                        // A height of -1 starting at y=1 shows the texture flipped vertically
                        // while the video plays; SavePng sets the rect back to (0,0,1,1) once the
                        // cover image replaces the video.
                        coverImage.uvRect = new Rect(0, 1, 1, -1);
                        dataCount = Array.IndexOf(tailData, item);
                        // When the movie is ready, SavePng waits briefly and captures the frame as
                        // the cover.
                        _pptMediaPlayerWarp.OnMovieReady.AddListener(() =>
                        {
                            StartCoroutine(SavePng());
                        });
                        break;
                    }
                }
            }
            else
            {
                // Normal path: the first slot with a Cover path supplies the image loaded from
                // disk.
                foreach (var item in tailData)
                {
                    if (item != null && item.Cover != null)
                    {
                        coverImage.uvRect = new Rect(0, 0, 1, 1);
                        coverImage.texture = ImageLoader.Instance.LoadTexture2D(item.Cover);
                        break;
                    }
                }
                // Falls back to the video capture when no slot has a cover or the load gave no
                // texture.
                if (coverImage.texture == null)
                {
                    foreach (var item in tailData)
                    {
                        if (item != null)
                        {
                            playController.Load(item.Guid);
                            playController.playOnLoaded = true;
                            playController.loop = false;
                            _pptMediaPlayerWarp.Load(item.Guid);
                            coverImage.uvRect = new Rect(0, 1, 1, -1);
                            dataCount = Array.IndexOf(tailData, item);
                            _pptMediaPlayerWarp.OnMovieReady.AddListener(() =>
                            {
                                StartCoroutine(SavePng());
                            });
                            break;
                        }
                    }
                }
            }
            // Cleared on both paths, so each refresh request covers one call.
            refreshImage = false;
        }

        /// <summary>
        /// Renames the working slot's shared data and label; the highlight markup from Start is not
        /// reapplied.
        /// </summary>
        public void UpdateName(string name)
        {
            Debug.LogError(name);
            tailData[count].Name = name;
            nameText.text = tailData[count].Name;
        }

           /// <summary>
           /// Waits half a second so the player has a frame, then copies the player texture into an
           /// ARGB32 texture with pixel (x,y) placed at (w-1-x, h-1-y), a 180-degree turn.
           /// </summary>
           IEnumerator SavePng()
        {
            yield return new WaitForSeconds(0.5f);
            var picturesPath = Path.Combine(Application.streamingAssetsPath, "Config/PageAnimation/DefaultResources");
            var     texture = _player.texture;
            var width = texture.width;
            var height = texture.height;
            var png = new Texture2D(width, height, TextureFormat.ARGB32, false);
            for (int x = 0; x < width-1; x++)
            {
                for (int y = 0; y < height-1; y++)
                {
                    var color = texture.GetPixel(x, y);
                    png.SetPixel(width- 1- x, height- 1 - y, color);
                }
            }
            png.Compress(true);
            png.Apply();
            // The second pass mirrors x back, so the net result is a vertical flip; e.g. with
            // width 4, source (0,0) goes to (3,h-1) and then to (0,h-1).
            var png1 = new Texture2D(width, height, TextureFormat.ARGB32, false);
            for (int x = 0; x < width - 1; x++)
            {
                for (int y = 0; y < height - 1; y++)
                {
                    var color = png.GetPixel(x, y);
                    png1.SetPixel(width - 1 - x, y, color);
                }
            }
            png1.Compress(true);
            png1.Apply();
            texture = png1;
            coverImage.uvRect = new Rect(0, 0, 1, 1);
            // Writes the picture as "<Name>.png" in the default resources folder, so resources
            // with the same name share and overwrite one file.
            SaveImage(texture, picturesPath, tailData[dataCount].Name);
            // Points Cover at the same path SaveImage uses and reloads the cover from disk instead
            // of keeping the in-memory texture.
            tailData[dataCount].Cover = Path.Combine(picturesPath, $"{tailData[dataCount].Name}.png");
            coverImage.texture = ImageLoader.Instance.LoadTexture2D(tailData[dataCount].Cover);
            picNameCount++;
            // Set by callers that insert a new local resource; applying waits until the cover
            // exists so the saved data carries it.
            if (isInsert)
            {
                ApplyNewLocalRes();
                isInsert = false;
            }
        }
        /// <summary>
        /// Reached by the download button. Offline, it opens the notice window and returns.
        /// Otherwise it swaps the download button for apply and starts the timed apply that Update
        /// runs.
        /// </summary>
        void SceneLoad()
        {
            if (_downloaded && !_applyed)
            {

                int count = FileManager.Instance.CurrentFile.PageAnimationCount;
                for (int i = 0; i < count; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).name == tailData[0].Name)
                    {
                        text.text = "已应用{0}";
                    }

                }

                text.text = "应用动画";
            }
            else
            {
                if(Application.internetReachability==NetworkReachability.NotReachable)
                {
                    UIManager.Instance.Open<PageAniNetworkOffline>();
                    return;
                }
                _showTime = true;
                _apply.gameObject.SetActive(true);
                _downLoad.gameObject.SetActive(false);
                _applyed = true;
            }
        }
        /// <summary>
        /// Starts the same two-second progress; the actual change to the file happens in Update
        /// when the timer ends.
        /// </summary>
        void ApplyData()
        {
            _showTime = true;
            _applyed = true;
        }
        /// <summary>
        /// Applies only the working slot right away and records it for undo. lastData holds new
        /// objects copied from the file's current entries, so the undo snapshot keeps the state
        /// from before the change.
        /// </summary>
        public void ApplyNewLocalRes()
        {
            List<PageAnimation> lastData = new List<PageAnimation>();
            List<PageAnimation> currentPageAnimationDatas = new List<PageAnimation>();
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
            {
                PageAnimation pa = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                PageAnimation pageAni = new PageAnimation();
                pageAni.guid = pa.guid;
                pageAni.cover = pa.cover;
                pageAni.isHead = pa.isHead;
                pageAni.index = pa.index;
                pageAni.name = pa.name;
                lastData.Add(pageAni);
            }
            if (tailData[count] != null)
            {
                // Here IsHead means the file already has an entry on the same side (opening or
                // ending); if so that entry is replaced, otherwise one is added.
                bool IsHead = false;
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == tailData[count].IsHead)
                    {
                        IsHead = true;
                        break;
                    }
                }
                // The after-snapshot lists the new entry first, then copies of the file's entries
                // on the other side, so undo and redo keep that side.
                currentPageAnimationDatas.Add(PageAnimationManager.Instance.DataToSave(tailData[count]));
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead != tailData[count].IsHead)
                    {
                        PageAnimation pa = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        PageAnimation pageAni = new PageAnimation();
                        pageAni.guid = pa.guid;
                        pageAni.cover = pa.cover;
                        pageAni.isHead = pa.isHead;
                        pageAni.index = pa.index;
                        pageAni.name = pa.name;
                        currentPageAnimationDatas.Add(pageAni);
                    }
                }
                if (IsHead)
                {
                    if (tailData[count].IsHead)
                    {
                        FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile, PageAnimationManager.Instance.DataToSave(tailData[count]));
                    }
                    else
                    {
                        FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile, PageAnimationManager.Instance.DataToSave(tailData[count]));
                    }
                }
                else
                {
                    if (tailData[count].IsHead)
                    {
                        FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, PageAnimationManager.Instance.DataToSave(tailData[count]));
                    }
                    else
                    {
                        FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, PageAnimationManager.Instance.DataToSave(tailData[count]));
                    }
                }
            }
            // The operation pairs the after list with the before list for UndoRedoManager.
            UndoRedoPageAnimationChangeData opecration = new UndoRedoPageAnimationChangeData(FileManager.Instance.CurrentFile, currentPageAnimationDatas, lastData);
            UndoRedoManager.Instance.AddOperation(opecration);
            // Tells the manager this entry is now the selected preview for its side.
            PageAnimationManager.Instance.GetSelectPageAniPreview(gameObject, tailData[count].IsHead);
        }
        /// <summary>
        /// Seconds counted while the progress display runs; reset to 0 when it reaches 2.
        /// </summary>
        float timer = 0;
        bool _showTime = false;
        /// <summary>
        /// While _showTime is set, shows the loading overlay with a percent computed as
        /// (int)(timer*100/2); e.g. timer 1.0 shows "50%". At 2 seconds it applies the pending
        /// change, if any.
        /// </summary>
        void Update()
        {
            if (_showTime)
            {
               
                downLoad.SetActive(true);
                timer += Time.deltaTime;
                if (_downloaded)
                {
                }
                else
                {
                    if (timer < 2)
                    {
                        downLoad.GetComponentInChildren<Text>().text = string.Format("{0}%", (int)(timer * 100 / 2));
                    }
                    else
                    {
                        timer = 0;
                        if (_applyed)
                        {
                            // Snapshot of the file's animations before the change, taken as fresh
                            // copies for the undo operation.
                            List<PageAnimation> lastData = new List<PageAnimation>();
                            List<PageAnimation> currentPageAnimationDatas = new List<PageAnimation>();
                            for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                            {
                                PageAnimation pa = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                                PageAnimation pageAni = new PageAnimation();
                                pageAni.guid = pa.guid;
                                pageAni.cover = pa.cover;
                                pageAni.isHead = pa.isHead;
                                pageAni.index = pa.index;
                                pageAni.name = pa.name;
                                lastData.Add(pageAni);
                            }
                            text.text = "已应用";
                            for (int i = 0; i < tailData.Length; i++)
                            {
                                if (tailData[i] != null)
                                {
                                    // Opening slots go to index 0 of the manager's per-file cache
                                    // and ending slots to index 1; a missing file entry gets a new
                                    // two-slot array with the other side null.
                                    if (tailData[i].IsHead)
                                    {
                                        PageAnimation pageAni = PageAnimationManager.Instance.DataToSave(tailData[i]);
                                        // 应用更新到缓存
                                        if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                                        {
                                            PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0] = pageAni;
                                        }
                                        else
                                        {
                                            PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[] { pageAni, null });
                                        }
                                        // Unlike in ApplyNewLocalRes, IsHead here is true when the
                                        // file has no entry on this side; then the animation is
                                        // added and the file marked dirty, otherwise the existing
                                        // one is changed.
                                        bool IsHead = true;
                                        for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                                        {
                                            if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead == tailData[i].IsHead)
                                            {
                                                IsHead = false;
                                                break;
                                            }
                                        }
                                        if (IsHead)
                                        {
                                            FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, pageAni);
                                            FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
                                        }
                                        else
                                        {
                                            FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile, pageAni);
                                        }
                                        for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                                        {
                                            if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead != pageAni.isHead)
                                            {

                                            }
                                        }
                                        // Each applied slot goes into the after list in slot
                                        // order, opening before ending for a full suite.
                                        currentPageAnimationDatas.Add(pageAni);
                                        PageAnimationManager.Instance.GetSelectPageAniPreview(gameObject, tailData[i].IsHead);
                                    }
                                    else
                                    {
                                        PageAnimation pageAni = PageAnimationManager.Instance.DataToSave(tailData[i]);
                                        if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                                        {
                                            PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = pageAni;
                                        }
                                        else
                                        {
                                            PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[] { null, pageAni });
                                        }
                                        bool IsHead = true;
                                        for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                                        {
                                            if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead == tailData[i].IsHead)
                                            {
                                                IsHead = false;
                                                break;
                                            }
                                        }
                                        if (IsHead)
                                        {
                                            FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, pageAni);
                                            FileManager.Instance.SetFileIsDirty(FileManager.Instance.CurrentFile, true);
                                        }
                                        else
                                        {
                                            FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile, pageAni);
                                        }
                                        for (int j = 0; j < FileManager.Instance.CurrentFile.PageAnimationCount; j++)
                                        {
                                            if (FileManager.Instance.CurrentFile.GetPageAnimation(j).isHead != pageAni.isHead)
                                            {

                                            }
                                        }
                                        currentPageAnimationDatas.Add(pageAni);
                                        PageAnimationManager.Instance.GetSelectPageAniPreview(gameObject, pageAni.isHead);
                                    }
                                }
                            }
                            // True when either slot is empty, i.e. a lone opening or ending. The
                            // file's entries on the other side from the working slot are then
                            // copied into the after list; e.g. {opening, null} with count 0 keeps
                            // the file's ending entries.
                            var ishead = false;
                            for (int i = 0; i < tailData.Length; i++)
                            {
                                if (tailData[i]==null)
                                {
                                    ishead =true;
                                }
                            }
                            if(ishead)
                            {
                                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                                {
                                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead != tailData[count].IsHead)
                                    {
                                        PageAnimation pa = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                                        PageAnimation pageAni = new PageAnimation();
                                        pageAni.guid = pa.guid;
                                        pageAni.cover = pa.cover;
                                        pageAni.isHead = pa.isHead;
                                        pageAni.index = pa.index;
                                        pageAni.name = pa.name;
                                        currentPageAnimationDatas.Add(pageAni);
                                    }
                                }
                            }
                            
                            // Records before and after states so the whole apply can be undone in
                            // one step.
                            UndoRedoPageAnimationChangeData opecration = new UndoRedoPageAnimationChangeData(FileManager.Instance.CurrentFile, currentPageAnimationDatas, lastData);
                            UndoRedoManager.Instance.AddOperation(opecration);

                            _applyed = false;
                            _showTime = false;
                        }
                        // Runs whether or not anything was applied, so the overlay always hides
                        // once the two seconds pass.
                        _showTime = false;
                        downLoad.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// 更改Text
        /// <summary>
        public void ChangeText()
        {
            _downLoad.gameObject.SetActive(false);
            _apply.gameObject.SetActive(true);
            int refrenceCount = 0;
            if (FileManager.Instance.CurrentFile != null)
            {
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    if (FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == true)
                    {
                        if (tailData[0] != null)
                        {
                            if (FileManager.Instance.CurrentFile.GetPageAnimation(i).name == tailData[0].Name)
                            {
                                refrenceCount += 1;
                            }
                            else if (FileManager.Instance.CurrentFile.GetPageAnimation(i).guid == tailData[0].Guid 
                                && FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == tailData[0].IsHead)
                            {
                                refrenceCount += 1;
                            }
                        }
                    }
                    else
                    {
                        if (tailData[1] != null)
                        {
                            if (FileManager.Instance.CurrentFile.GetPageAnimation(i).name == tailData[1].Name)
                            {
                                refrenceCount += 2;
                            }
                            else if (FileManager.Instance.CurrentFile.GetPageAnimation(i).guid == tailData[1].Guid 
                                && FileManager.Instance.CurrentFile.GetPageAnimation(i).isHead == tailData[1].IsHead)
                            {
                                refrenceCount += 2;
                            }
                        }
                    }
                }
            }
            // 0 means unused; 1 means opening applied; 2 means ending applied. Higher counts, e.g.
            // 3 when both sides of a suite match, fall to the label with type. Any applied state
            // moves the row to the first sibling so it is listed first.
            if (refrenceCount == 0)
            {
                applyText.text = $"应用{type}";
                chooseTag.SetActive(false);
            }
            else if (refrenceCount == 1)
            {
                applyText.text = $"已应用{"开场"}";
                chooseTag.SetActive(true);
                transform.SetAsFirstSibling();

            }
            else if (refrenceCount == 2)
            {
                applyText.text = $"已应用{"结尾"}";
                chooseTag.SetActive(true);
                transform.SetAsFirstSibling();
            }
            else
            {
                applyText.text = $"已应用{type}";
                chooseTag.SetActive(true);
                transform.SetAsFirstSibling();
            }
        }
        /// <summary>
        /// Resets the label and chosen tag without checking the file, for callers that already know
        /// the entry is no longer applied.
        /// </summary>
        public void NoApply()
        {
            applyText.text = $"应用{type}";
            chooseTag.SetActive(false);
        }
        /// <summary>
        /// Returns quietly on an empty folder path, a null image, an empty name or a folder that
        /// does not exist; it does not create the folder.
        /// </summary>
        private void SaveImage(Texture2D image, string folderPath, string imageName)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            if (image == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(imageName))
            {
                return;
            }

            if (!Directory.Exists(folderPath))
            {
                return;
            }

            try
            {
                string imagePath = Path.Combine(folderPath, $"{imageName}.png");
                // Cover is assigned before encoding, so it already holds the new path even if
                // encoding or writing throws.
                tailData[dataCount].Cover = imagePath;
                // Copies the pixels into a fresh ARGB32 texture and encodes that texture as PNG;
                // File.WriteAllBytes replaces any existing file.
                Texture2D exportImage = new Texture2D(image.width, image.height, TextureFormat.ARGB32, false);
                Color[] colors = image.GetPixels();
                exportImage.SetPixels(colors);
                byte[] buteTexs = exportImage.EncodeToPNG();
                File.WriteAllBytes(imagePath, buteTexs);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller goes on with the cover
                // path already set.
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Must be called before the delete button is used; until then deleting does nothing.
        /// </summary>
        public void GetParent(DlgPageAnimationRes _resParent)
        {
            _pageAniResParent = _resParent;
        }
    }
}
