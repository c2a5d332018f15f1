/*
 * Renders one command entry in the voice configuration list and reports clicks back to its owner.
 * Awake binds the child controls before InitData runs. InitData then sets both labels to the
 * keyword and shows either no extras, a sound preview or an animation preview, depending on the
 * asset type. The preview callback passes the item itself so the caller can later drive its sound
 * GIF through PlaySoundGif.
 */
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.VoiceControl
{
    public class VoiceConfigCommondItem : MonoBehaviour
    {
        #region 绑定

        //主体按钮
        [TransformBind("bg", typeof(Button))]
        private Button _mainBtn;

        //指令按钮文本
        [TransformBind("bg/Text", typeof(Text))]
        private Text _title;

        //声音GIF
        [TransformBind("bg/soundgif", typeof(RectTransform))]
        private RectTransform _soundgif;

        //声音预览按钮
        [TransformBind("bg/previewiconSound", typeof(Button))]
        private Button _previewSound;

        //动画预览按钮
        [TransformBind("bg/previewiconAnimation", typeof(Button))]
        private Button _previewAnimation;

        //动画按钮文本
        [TransformBind("bg/Text1", typeof(Text))]
        private Text _titleExt;

        //动画GIF
        [TransformBind("bg/animationgif", typeof(RectTransform))]
        private RectTransform _animationgif;

        //动画图片
        [TransformBind("bg/animationgif", typeof(RawImage))]
        private RawImage _animationRawImage;

        #endregion

        //指令语音
        private string _keyword;
        //资源名称
        private string _assetName;
        //资源类型
        private string _assetType;
        //声音播放GIF
        private GifAnimationComponent _soundGifAnimation;
        private void Awake()
        {
            // Every bound field is filled here, so InitData must not run before Awake.
            this.AutoSetField(transform);
        }

        //初始化数据
        public void InitData(string keyword, string assetName, string assetType, System.Action<string> onMainBtnClick, System.Action<string, string, VoiceConfigCommondItem> onPreviewBtnClick)
        {
            _keyword = keyword;
            _assetName = assetName;
            _assetType = assetType;
            _title.text = _keyword;
            _titleExt.text = _keyword;
            // The main button reports the keyword, not the asset, so the owner identifies the
            // command by its keyword.
            _mainBtn.onClick.AddListener(() => { onMainBtnClick?.Invoke(_keyword); });
            // The asset type picks which extras are visible. An asset type that matches none of
            // the cases changes no visibility and adds no preview listener.
            switch (assetType)
            {
                //不绑定资源
                case "":
                    _titleExt.gameObject.SetActive(false);
                    _previewSound.gameObject.SetActive(false);
                    _soundgif.gameObject.SetActive(false);
                    _previewAnimation.gameObject.SetActive(false);
                    _animationgif.gameObject.SetActive(false);
                    break;
                //绑定声音
                case "audio":
                    _titleExt.gameObject.SetActive(true);
                    _previewSound.gameObject.SetActive(true);
                    // The GIF component is created only on the audio path, so _soundGifAnimation
                    // stays null for the other types.
                    _soundGifAnimation = _soundgif.GetOrAddComponent<GifAnimationComponent>();
                    _soundgif.gameObject.SetActive(true);
                    _animationgif.gameObject.SetActive(false);
                    _previewAnimation.gameObject.SetActive(false);
                    // The owner gets the asset name and type plus this item, which lets it call
                    // PlaySoundGif on the right entry.
                    _previewSound.onClick.AddListener(() => { onPreviewBtnClick?.Invoke(_assetName, _assetType, this); });
                    break;
                //绑定动画
                case "animation":
                    _titleExt.gameObject.SetActive(true);
                    _previewSound.gameObject.SetActive(false);
                    Sprite sprite = null;
                    // The still frame depends on the keyword: "播放开场特效" uses one first frame and
                    // every other keyword uses the other.
                    if (keyword == "播放开场特效")
                    {
                        sprite = VoiceSettingProxy.LoadAsset<Sprite>("animation_0_00.png");
                    }
                    else
                    {
                        sprite = VoiceSettingProxy.LoadAsset<Sprite>("animation_1_00.png");
                    }

                    // The sprite's texture is shown on the RawImage as the animation's still
                    // preview.
                    _animationRawImage.texture = sprite.texture;
                    _animationgif.gameObject.SetActive(true);
                    _previewAnimation.gameObject.SetActive(true);
                    _previewAnimation.onClick.AddListener(() => { onPreviewBtnClick?.Invoke(_assetName , _assetType, this); });
                    break;
            }
        }

        public void PlaySoundGif(float duration, string cover, string[] gifs)
        {
            // Without the audio setup in InitData this does nothing. Otherwise it sets the
            // duration, cover and frame list before calling Play.
            if (null == _soundGifAnimation) return;
            _soundGifAnimation.Duration = duration;
            _soundGifAnimation.SetCover(cover);
            _soundGifAnimation.SetPlayerList(gifs);
            _soundGifAnimation.Play();
        }
    }
}
