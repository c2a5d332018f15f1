using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 单条微博。One post of the timeline (the MicroblogItem view of weibo.ab): its author, text and date, the
    /// author's face, and a thumbnail per picture (UIMicroblogImageItem), each of which opens the picture preview.
    /// </summary>
    public class UIMicroblogItem : MonoBehaviour
    {
        private MicroblogInfo _info;
        private List<UIMicroblogImageItem> _imgListComp = new List<UIMicroblogImageItem>();

        /// <summary>
        /// The thumbnails in the order of the post's pictures; the preview pages through them by index.
        /// </summary>
        public List<UIMicroblogImageItem> ImgListComp
        {
            get { return _imgListComp; }
        }

        public void ShowInfo(MicroblogInfo info)
        {
            _info = info;
            SetText("TxtName", info.name);
            SetText("TxtContent", info.content);
            SetText("TxtDate", info.date);
            // * 头像
            RawImage imgFace = UIUtility.FindDeepChildComp<RawImage>(gameObject, "ImgFace");
            if (imgFace != null)
            {
                MicroblogsModule.Instance.GetUserFaceTex(info.uid, (request, args) =>
                {
                    info.faceTex = request.Response.DataAsTexture2D;
                    if (imgFace != null)
                    {
                        imgFace.texture = info.faceTex;
                    }
                });
            }
            CreateImageItems(info.imgListinfo);
        }

        private void SetText(string childName, string value)
        {
            Text text = UIUtility.FindDeepChildComp<Text>(gameObject, childName);
            if (text != null)
            {
                text.text = value;
            }
        }

        /// <summary>
        /// The hidden "ImageItem" child is the template: one copy beside it per picture.
        /// </summary>
        private void CreateImageItems(List<MicroblogImageInfo> imgList)
        {
            Transform template = UIUtility.FindDeepChild(gameObject, "ImageItem");
            if (template == null || imgList == null)
            {
                return;
            }
            template.gameObject.SetActive(false);
            for (int i = 0; i < imgList.Count; i++)
            {
                GameObject go = Instantiate(template.gameObject, template.parent, false);
                go.SetActive(true);
                UIMicroblogImageItem item = go.AddComponent<UIMicroblogImageItem>();
                item.Init(this, i, imgList[i]);
                _imgListComp.Add(item);
            }
        }
    }
}
