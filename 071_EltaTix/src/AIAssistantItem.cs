/*
 * Shows one AI assistant entry in a looping, selectable list. SetData fills in the localized name,
 * the selection highlight and a sprite loaded from an asset bundle. Pointer enter and exit toggle
 * a hover mask. A left click on an entry that is not yet selected is passed to the base class,
 * which selects it, and the highlight is then synced again from the data's Selected flag. The
 * click and exit handlers read back the data stored by the last SetData through GetData.
 */
using MultiLanguage;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class AIAssistantItem : SelectedLoopItem<AIAssistantData>, IPointerEnterHandler, IPointerExitHandler
    {
        private GameObject _mask;
        private Image _image;
        private Text _name;
        private GameObject _gif;
        private GameObject _select;

        /// <summary>
        /// Caches child objects by fixed path names; Transform.Find returns null for a missing
        /// path, so reading .gameObject on it throws here.
        /// </summary>
        protected void Awake()
        {
            _mask = base.transform.Find("Mask").gameObject;
            _image = TransformHelper.FindComponent<Image>(transform, "Image");
            _name = TransformHelper.FindComponent<Text>(transform, "Name/Text");
            _select = base.transform.Find("Select").gameObject;
            _gif = base.transform.Find("Gif").gameObject;
        }

        /// <summary>
        /// Clears the hover mask and the selection highlight whenever the item is enabled; SetData
        /// shows the highlight again from the data.
        /// </summary>
        protected override void OnEnable()
        {
            _mask.SetActive(false);
            _select.SetActive(false);
        }

        public override void SetData(AIAssistantData data)
        {
            // The base call stores the data, and GetData later returns it in the click and exit
            // handlers.
            base.SetData(data);

            _name.text = MultiLanguageManager.Instance.GetStringByID(data.Data.MultiLan);
            _select.SetActive(data.Selected);
            // The sprite name is the entry's Name followed by the resolution-dependent suffix from
            // ScreenResolutionHelper.
            Sprite sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, data.Data.Name + ScreenResolutionHelper.AddDirExtension);
            if (sp != null)
            {
                _image.sprite = sp;
                _image.preserveAspect = true;
            }
            else
            {
                // When no sprite loads, the whole image object is hidden.
                _image.gameObject.SetActive(false);
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                AIAssistantData data = GetData();
                // Clicking an entry that is already selected does nothing, so a second click never
                // deselects it.
                if (!data.Selected)
                {
                    base.OnPointerClick(eventData);
                    // Reads Selected again after the base call, which is where the selection
                    // change happens.
                    _select.SetActive(data.Selected);
                }
            }
        }

        #region IPointerEnterHandler
        public void OnPointerEnter(PointerEventData eventData)
        {
            _mask.SetActive(true);
        }
        #endregion


        #region IPointerExitHandler
        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the entry removes the hover mask, resyncs the highlight with the stored data
            // and hides the gif object.
            AIAssistantData data = GetData();

            _mask.SetActive(false);
            _select.SetActive(data.Selected);
            _gif.SetActive(false);
        }
        #endregion
    }
}
