/*
 * Loads a list of word-art style entries from a JSON file under streaming assets, caches it in a
 * static list, and runs a UI item that shows one entry's icon and raises click, preview and
 * cancel-preview events for it. WordArtConfig.wordArtConfigs fills the list on first use: it reads
 * the file directly on Windows and through WWWUtility.LoadTextSync on other platforms. Each
 * WordArtItem gets an entry through SetItem, loads that entry's icon in a coroutine, and reports
 * pointer enter, pointer exit and click through its events. A static preview flag, shared by all
 * items, decides whether HighLightItem swaps the button's highlighted sprite.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PriviZo.FlyingText3D;
using SylaTec;
using Newtonsoft.Json;
using UnityEngine.Rendering;
using WWWUtility = SylaTec.WWWUtility;
namespace EltaTix
{
    public class WordArtConfig
    {
        static List<WordArtJsonInfo> _wordArtConfigs = new List<WordArtJsonInfo>();

        public static List<WordArtJsonInfo> wordArtConfigs
        {
            get
            {
                // An empty list counts as not loaded, so a missing, empty or failed file is read
                // again on every access.
                if (_wordArtConfigs.Count == 0)
                {
                    LoadJson();
                }
                return _wordArtConfigs;
            }
        }

        static void LoadJson()
        {
            if (_wordArtConfigs != null && _wordArtConfigs.Count > 0)
            {
                return;
            }
            string filePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DText/WordArt/WordArtConfig.json");
            // Only the Windows branch catches exceptions. A caught failure leaves the list empty,
            // so the next access tries again.
            if (PlatformUtility.IsWindows)
            {
                if (System.IO.File.Exists(filePath))
                {
                    try
                    {
                        string jsonStr = System.IO.File.ReadAllText(filePath);
                        if (jsonStr != null)
                        {
                            _wordArtConfigs = JsonConvert.DeserializeObject<List<WordArtJsonInfo>>(jsonStr);
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
                else
                {
                    LogHelper.Log("Load Chart Config Color: Can't find config file. File Path: " + filePath);
                }
            }
            else
            {
                var jsonStr = WWWUtility.LoadTextSync(filePath);
                if (!string.IsNullOrEmpty(jsonStr))
                {
                    _wordArtConfigs = JsonConvert.DeserializeObject<List<WordArtJsonInfo>>(jsonStr);
                }
            }
        }
    }

    /// <summary>
    /// Newtonsoft fills these public fields by matching their names against the JSON keys.
    /// </summary>
    public class WordArtJsonInfo
    {
        public WordArtType wordArtType;
        public WordArtGlyphType glyphType;
        public FillingType textFillType;
        public Color32 textColor;
        public FillingType edgeFillType;
        public Color32 edgeColor;
        public string iconPath;
    }
    public class WordArtItem : MonoBehaviour
    {
        public class WordArtEvent : UnityEvent<WordArtJsonInfo>
        { }
        WordArtEvent _onClick = new WordArtEvent();
        public WordArtEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }
        WordArtEvent _onPreview = new WordArtEvent();
        public WordArtEvent onPreview
        {
            get { return _onPreview; }
            set { _onPreview = value; }
        }
        WordArtEvent _onCancelPreview = new WordArtEvent();
        public WordArtEvent onCancelPreview
        {
            get { return _onCancelPreview; }
            set { _onCancelPreview = value; }
        }

        UnityEngine.UI.Image _selectImg;
        UnityEngine.UI.RawImage _icon;
        UnityEngine.UI.Button _iconButton;
        Sprite _temHighlightedSprite = null;
        WordArtJsonInfo _wordArtInfo;
        bool _isInit = false;
        /// <summary>
        /// Static, so it is shared by every item. Hovering any item turns it on, and a click or a
        /// cancelled preview turns it off.
        /// </summary>
        static bool _isPreview = false;
        public WordArtType wordArtType { get { return _wordArtInfo.wordArtType; } }
        /// <summary>
        /// Set by a click, so the pointer exit that follows does not cancel the chosen style.
        /// Entering an item clears it again.
        /// </summary>
        bool _isSetWordArtType = false;

        void InitComponent()
        {
            if (!_isInit)
            {
                _selectImg = transform.FindDeepChildComponent<UnityEngine.UI.Image>("Highlight", true);
                _icon = transform.FindDeepChildComponent<UnityEngine.UI.RawImage>("Icon", true);

                PointerEnterEventListener.Get(gameObject).AddListener(OnEnterItem);
                PointerExitEventListener.Get(gameObject).AddListener(OnExitItem);

                _iconButton = GetComponent<UnityEngine.UI.Button>();
                _iconButton.onClick.AddListener(OnClickItem);
                _isInit = true;
            }
        }

        void Awake()
        {
            InitComponent();
        }

        public void SetItem(WordArtJsonInfo info)
        {
            InitComponent();

            _wordArtInfo = info;
            // Stops any pending load before starting a new one, so an older coroutine cannot
            // overwrite the icon for the new entry.
            if (_loadIconCoroutine != null)
            { 
                StopCoroutine(_loadIconCoroutine);
                _loadIconCoroutine = null;
            }
            // _prefIconPath is set only after a successful load. The same path is therefore
            // skipped, but a failed or interrupted load is retried on the next SetItem.
            if (_prefIconPath != info.iconPath)
            {
                _icon.texture = null;
                _loadIconCoroutine = StartCoroutine(LoadIcon(Path.Combine(Application.streamingAssetsPath, info.iconPath), info.iconPath));
            }
        }
        Coroutine _loadIconCoroutine = null;
        string _prefIconPath = string.Empty;

        void OnDisable()
        {
            // Stopping the load here leaves _prefIconPath unchanged, so the icon loads again the
            // next time SetItem is called.
            if(_loadIconCoroutine != null) { 
                StopCoroutine(_loadIconCoroutine);
                _loadIconCoroutine = null;
            }
        } 

        IEnumerator LoadIcon(string filePath, string iconPath)
        {
            WWW www;
            if (PlatformUtility.IsWindows)
            {
                www = new WWW("file://" + filePath);
            }
            else
            {
                www = new WWW(filePath);
            }

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // The 8x8 size is only a starting size, because LoadImage resizes the texture to
                // the decoded image. Compress(true) asks for high-quality compression, and Apply
                // uploads the result.
                Texture2D tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                tex.LoadImage(www.bytes);
                tex.Compress(true);
                tex.Apply();
                _icon.texture = tex;
                _prefIconPath = iconPath;
            }
            else LogHelper.Log(www.error);
            _loadIconCoroutine = null;
        }

        /// <summary>
        /// When shown, the highlight image takes the button's pressed sprite. Outside a preview,
        /// the hover sprite is also swapped for the pressed sprite so the selected item keeps its
        /// look when hovered. Hiding the highlight restores the saved sprite.
        /// </summary>
        public void HighLightItem(bool show)
        {
            if (show)
            {
                _selectImg.sprite = _iconButton.spriteState.pressedSprite;
                if (!_isPreview && _iconButton.spriteState.highlightedSprite != _iconButton.spriteState.pressedSprite)
                {
                    _temHighlightedSprite = _iconButton.spriteState.highlightedSprite;
                    // spriteState is a struct, so it is copied, changed and assigned back.
                    // Changing the property in place would not compile.
                    var spriteState = _iconButton.spriteState;
                    spriteState.highlightedSprite = _iconButton.spriteState.pressedSprite;
                    _iconButton.spriteState = spriteState;
                }
            }
            else
            {
                _selectImg.sprite = _iconButton.spriteState.disabledSprite;
                if (!_isPreview && _temHighlightedSprite != null)
                {
                    var spriteState = _iconButton.spriteState;
                    spriteState.highlightedSprite = _temHighlightedSprite;
                    _iconButton.spriteState = spriteState;
                }
            }
        }

        public void Interactable(bool interactable)
        {
            if (_iconButton != null)
                _iconButton.interactable = interactable;
        }

        void OnClickItem()
        {
            if (_onClick != null)
            {
                // Clears the preview flag before listeners run, so any HighLightItem they call
                // saves or restores the hover sprite.
                _isPreview = false;
                _isSetWordArtType = true;
                _onClick.Invoke(_wordArtInfo);
            }
        }

        void OnEnterItem(UnityEngine.EventSystems.PointerEventData data)
        {
            _isSetWordArtType = false;
            if (_onPreview != null)
            {
                _isPreview = true;
                _onPreview.Invoke(_wordArtInfo);
            }
        }

        void OnExitItem(UnityEngine.EventSystems.PointerEventData data)
        {
            // Example: after enter then click, _isSetWordArtType is true and no cancel fires.
            // After enter then exit with no click, the preview is cancelled.
            if (!_isSetWordArtType && _onCancelPreview != null)
            {
                _isPreview = false;
                _onCancelPreview.Invoke(_wordArtInfo);
            }
        }
    }
}
