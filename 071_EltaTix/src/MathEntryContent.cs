/*
 * A component that, each time it is enabled, looks up the TextContent text and ImgMath image among
 * its children and keeps them in fields.
 */
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 公式文本内容
    /// </summary>
    class MathEntryContent : MonoBehaviour
    {
        private Text _txtContent = null;
        private Image _ImgBG = null;
        
        void OnEnable()
        {
            _txtContent = transform.FindDeepChildComponent<Text>("TextContent");
            _ImgBG = transform.FindDeepChildComponent<Image>("ImgMath");
        }
        void OnDestroy() { }
        void OnDisable() { }
    }
}
