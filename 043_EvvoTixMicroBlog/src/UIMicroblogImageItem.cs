using UnityEngine;
using UnityEngine.UI;

namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 微博配图缩略图。One picture of a post: its thumbnail (the default download size), and, when clicked, the
    /// preview dialog showing the picture at its own width.
    /// </summary>
    public class UIMicroblogImageItem : MonoBehaviour
    {
        private UIMicroblogItem _microblog;
        private int _index;
        private MicroblogImageInfo _info;
        private RawImage _rawImg;

        public void Init(UIMicroblogItem microblog, int index, MicroblogImageInfo info)
        {
            _microblog = microblog;
            _index = index;
            _info = info;
            _rawImg = GetComponent<RawImage>();
            Button btn = GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(OnBtnImageClick);
            }
            MicroblogsModule.Instance.GetMicroblogSingleTex(info.id, (request, args) =>
            {
                if (_rawImg != null)
                {
                    _rawImg.texture = request.Response.DataAsTexture2D;
                }
            });
        }

        private void OnBtnImageClick()
        {
            UIDlgMbPreviewImgPanel dlg = MicroBlogPreviewManager.Instance.OpenDlgMbPreviewImgPanel();
            dlg.CurMicroblog = _microblog;
            dlg.CurIndex = _index;
            dlg.RefreshUI();
            GetPreviewTex();
        }

        /// <summary>
        /// 预览大图: the loading spinner turns until the picture arrives in the preview dialog.
        /// </summary>
        public void GetPreviewTex()
        {
            UIDlgMbPreviewImgPanel dlg = MicroBlogPreviewManager.Instance.OpenDlgMbPreviewImgPanel();
            if (dlg.ImgLoading != null)
            {
                dlg.ImgLoading.EnableLoading();
            }
            MicroblogsModule.Instance.GetMicroblogSingleTex(_info.id, (request, args) =>
            {
                dlg.SetImgTex(request.Response.DataAsTexture2D);
                dlg.ResetScale();
                if (dlg.ImgLoading != null)
                {
                    dlg.ImgLoading.DisableLoading();
                }
            }, (int)_info.width);
        }
    }
}
