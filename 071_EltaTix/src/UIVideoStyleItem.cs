/*
 * One selectable tile in a list of video styles. Init has to run before StyleID is set, because it
 * caches the child controls the setter writes to, and it is guarded to run once. Setting StyleID
 * hides the tile for -1, looks the style up and shows either a static icon or a looping GIF.
 * Pointer enter, exit and click pass the current ID to the preview, cancel and choose callbacks;
 * enter and exit are blocked while not interactable, but click depends on the Button's own
 * interactable state.
 */
using PriviZo.MediaComponent;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using EltaTix;
using SylaTec;

public class UIVideoStyleItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    
    /// <summary>
    /// 图标控件
    /// </summary>
    private Image styleIcon = null;
    /// <summary>
    /// 点击按钮
    /// </summary>
    private Button btnClick = null;
    /// <summary>
    /// 名称 控件
    /// </summary>
    private Text nameLable = null;

    /// <summary>
    /// 选中 控件
    /// </summary>
    private GameObject choosedIcon = null;

    /// <summary>
    /// gifIcon
    /// </summary>
    private GameObject gif = null;
    /// <summary>
    /// Copy of the Button's interactable flag, used to block the hover callbacks.
    /// </summary>
    bool interactable = true;

    private int _styleID= -1;
    /// <summary>
    /// 风格ID
    /// </summary>
    public int StyleID
    {
        get { return _styleID; }
        set {
            // Visibility is set before the lookup; for -1 the tile hides, and if a style is still
            // found its label and icon update but the icon and GIF switching below is skipped.
            gameObject.SetActive(value != -1);
            _styleID = value;
                VideoStyle vStyle = VideoStyleData.Instance.getStyleByID(_styleID);

                if(vStyle!=null){
                    nameLable.text = vStyle.name;
                    // A style without an icon falls back to "normal", so "normal.png" is loaded.
                    string icon = string.IsNullOrEmpty(vStyle.icon) ? "normal" : vStyle.icon;
                    Sprite sprite = VideoMenuBar.LoadAsset<Sprite>(string.Format("{0}.png", icon));
                    styleIcon.sprite = sprite;
                    if (value!=-1)
                    {
                        if (vStyle.videoStyleType==VideoStyleType.STATIC_GIF)
                        {
                            // GIF styles hide the static image; the Gif child is optional, so
                            // without it neither image nor GIF shows.
                            this.styleIcon.gameObject.SetActive(false);
                            if (this.gif != null)
                            {
                                this.gif.SetActive(true);
                                GifAnimationComponent gac = this.gif.GetOrAddComponent<GifAnimationComponent>();
                                if (gac != null)
                                {
                                    gac.Duration = -1f;//一直循环播放
                                    // The cover comes from the style's icon name and the frames
                                    // from its gifs list.
                                    gac.SetCover(vStyle.icon);
                                    gac.SetPlayerList(vStyle.gifs);
                                    // Playback starts only if the GIF is already active in the
                                    // hierarchy; this setter does not start it again on later
                                    // activation.
                                    if (this.gif.activeInHierarchy){
                                        gac.Play();
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.styleIcon.gameObject.SetActive(true);
                            if (this.gif != null)
                            {
                                this.gif.SetActive(false);
                            }
                        }
                    }
            }
        }
    }

    UnityAction<int> _onPreview;
    public UnityAction<int> onPreview {
        set { _onPreview = value; }
        get { return _onPreview; }
    }

    UnityAction<int> _onCancelPreview;
    public UnityAction<int> onCancelPreview {
        set { _onCancelPreview = value; }
        get { return _onCancelPreview; }
    }

    UnityAction<int> _onChoose;
    public UnityAction<int> OnChoose
    {
        set { _onChoose = value; }
        get { return _onChoose; }
    }

    /// <summary>
    /// Makes Init run once, so repeated calls do not add the click listener twice.
    /// </summary>
    bool init = false;
    public void Init()
    {
        if (init)
            return;
        nameLable =transform.Find("Name").GetComponent<Text>();
        btnClick = this.GetComponent<Button>();
        btnClick.onClick.AddListener(OnClickItem);
        choosedIcon = transform.Find("Highlight").gameObject;
        styleIcon = transform.Find("Image").GetComponent<Image>();
        // Gif is optional through the null-conditional, while Name, Highlight and Image must
        // exist.
        gif = transform.Find("Gif")?.gameObject;
        if (gif != null)
        {
            gif.SetActive(false);
        }
        init = true;
    }

    public void Interactable(bool _interactable)
    {
        // Before Init btnClick is null, so only the flag is stored.
        if (btnClick != null) {
            btnClick.interactable = _interactable;
        }
        interactable = _interactable;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!interactable)
            return;

        if (_onPreview != null) {
            _onPreview(_styleID);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!interactable)
            return;

        if (_onCancelPreview != null) {
            _onCancelPreview(_styleID);
        }
    }

    /// <summary>
    /// Does not check the interactable flag; clicks are blocked only through Button.interactable.
    /// </summary>
    public void OnClickItem()
    {
        if (_onChoose != null) {
            _onChoose(_styleID);
        }
    }

    /// <summary>
    /// Write-only and requires Init; a selected tile gets white text, others grey at 201/255, about
    /// 0.79 per channel.
    /// </summary>
    public bool IsChoosedItem {
        set {
            choosedIcon.SetActive(value);
            if (value)
            {
                nameLable.color = new Color(1, 1, 1, 1);
            }
            else
            {
                nameLable.color = new Color(201f /255f, 201f / 255f, 201f / 255f, 1);
            }
        }
    }
}
