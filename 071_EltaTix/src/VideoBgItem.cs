/*
 * Makes a clickable item that applies a video background to the current page. Awake finds the
 * child Image named tex and the Button on the same object, and wires the click only when a Button
 * exists. A click passes ID to VideoBgPageManger together with the current page of the current
 * file.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTPage;
using SylaTec;
using GalroRo;
using BasicOperation;
namespace EltaTix
{
    public class VideoBgItem : MonoBehaviour
    {
        private int _id;

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        private Image _texImg;

        public Image TexImg
        {
            get
            {
                return _texImg;
            }
            set
            {
                _texImg = value;
            }
        }

        private Button _btnItem;

        void Awake()
        {
            _texImg = AppUtility.FindDeepChildComp<Image>(gameObject, "tex", true);
            _btnItem = gameObject.GetComponent<Button>();
            if (_btnItem != null)
            {
                _btnItem.onClick.AddListener(OnBtnItemClick);
            }
        }

        private void OnBtnItemClick()
        {
            // ID must be set by whoever builds the item before it is clicked; until then it is 0.
            PageInstance tempPage = FileManager.Instance.CurrentFile.CurrentPage;
            VideoBgPageManger.SetPageVideoBG(tempPage, _id);
        }

    }
}
