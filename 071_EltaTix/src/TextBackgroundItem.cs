/*
 * Drives one tile in a list of text background effects. It shows the effect's thumbnail and
 * localized name, forwards hover and click to callbacks, and shows a highlight while selected.
 * Awake finds the button, highlight, icon and label under root and attaches a ComonMbControl whose
 * hover flag is forwarded. Init stores the effect data and callbacks and builds the icon material
 * from an asset bundle. A click reports the item, then highlights it and disables the button until
 * OnClickBtn(false).
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;
using MultiLanguage;
using ND3DPPTCommon;
using PriviZo;
using UnityEngine.UI;

namespace EltaTix
{
    public class TextBackgroundItem : MonoBehaviour
    {
        /// <summary>
        /// Both callbacks receive the style, data and index stored by Init. The bool is true for a
        /// click and is the hover state for a hover.
        /// </summary>
        public UnityEngine.Events.UnityAction<EffectBackGround.BackAnimStyleEnum, EffectBackGround.EffectBackData,int, bool> onClickItemCall;
        public UnityEngine.Events.UnityAction<EffectBackGround.BackAnimStyleEnum, EffectBackGround.EffectBackData,int, bool> onIsHoverCall;
        private Button _btn;
        private EffectBackGround.BackAnimStyleEnum _backAnimStyleEnum = EffectBackGround.BackAnimStyleEnum.None;
        [HideInInspector]
        public EffectBackGround.EffectBackData _data = null;
        private Image _icon;
        private Text _nameText;
        private GameObject _selectobj;
        private int _index = 0;
        private ComonMbControl _comonMbControl;

        /// <summary>
        /// True while the selection highlight is shown, which OnClickBtn switches.
        /// </summary>
        public bool IsHighlight
        {
            get
            {
                return _selectobj != null && _selectobj.activeSelf;
            }
        }


        void Awake()
        {
            // 按钮
            _btn = transform.Find("root").GetComponent<Button>();
            // 高亮
            _selectobj = transform.Find("root/Select").gameObject;
            // 小图标
            _icon = transform.Find("root/Icon").GetComponent<Image>();
            // 小名字
            _nameText = transform.Find("root/Text").GetComponent<Text>();

            _comonMbControl = _btn.gameObject.AddComponent<ComonMbControl>();
            _comonMbControl.onIsHoverPointer = OnIsHoverCall;
        }

        public void Init(EffectBackGround.BackAnimStyleEnum backAnimStyleEnum, EffectBackGround.EffectBackData effectBackData, int index, 
            UnityEngine.Events.UnityAction<EffectBackGround.BackAnimStyleEnum, EffectBackGround.EffectBackData, int, bool> clickItemCall, UnityEngine.Events.UnityAction<EffectBackGround.BackAnimStyleEnum, EffectBackGround.EffectBackData, int, bool> isHoverCall)
        {
            // Any exception is logged and swallowed, so a failure partway leaves later steps, such
            // as the name and click listener, not done.
            try
            {
                _backAnimStyleEnum = backAnimStyleEnum;
                _data = effectBackData;
                _index = index;
                this.onClickItemCall = clickItemCall;
                this.onIsHoverCall = isHoverCall;
                string dirExtension = SylaTec.ScreenResolutionHelper.AddDirExtension;
                var manifestPath = SylaTec.ScreenResolutionHelper.ManifestPath;
                var assetBundleName = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textbackgroundicon.ab");
                // A non-empty resolution extension is appended to the directory name, not to the
                // file name, so the same file is read from a sibling directory.
                if (!String.IsNullOrEmpty(dirExtension))
                {
                    assetBundleName = Path.Combine(Path.GetDirectoryName(assetBundleName) + dirExtension, Path.GetFileName(assetBundleName));
                }
                AssetBundle ab = LoadAssetsByAssetBundle.Instance.LoadAB(assetBundleName, String.IsNullOrEmpty(manifestPath)?String.Empty: Path.Combine(Application.streamingAssetsPath, manifestPath));
                
                
                // Each item gets its own material. Without a bundle the shader is null and the
                // icon is hidden.
                Material m = new Material(ab == null ? null : ab.LoadAsset<Shader>("AnimationShader"));  // 代码构建一个Material
                _icon.material = m;
              
                if (ab == null)
                {
                    _icon.material.mainTexture = null;
                    _icon.gameObject.SetActive(false);
                }
                else
                {
                    // The thumbnail asset is named by the data's tumbpath; a missing texture also
                    // hides the icon.
                    Texture picT = ab.LoadAsset<Texture>(_data.tumbpath);
                  
                    if (picT == null)
                    {
                        _icon.material.mainTexture = null;
                        _icon.gameObject.SetActive(false);
                    }
                    else 
                    {
                        //获取shader进行动态修改 ;
                        if (effectBackData.BackAnimStyleEnum == EffectBackGround.BackAnimStyleEnum.None)
                        {
                            _icon.material.DisableKeyword("Key_DoAnim");
                        }
                        else
                        {
                            _icon.material.EnableKeyword("Key_DoAnim");
                        }
                        // Key_DoAnim was set above from the data's own style, not from the style
                        // passed to Init. The data's column and row counts go to the shader as
                        // _SizeX and _SizeY.
                        _icon.material.mainTexture = picT;
                        _icon.material.SetInt("_SizeX", effectBackData.tumbcol);
                        _icon.material.SetInt("_SizeY", effectBackData.tumbrow);
                        _icon.gameObject.SetActive(true);
                    }

                    // The bundle is unloaded with false after the texture is read; this line is
                    // reached only when the bundle loaded.
                    LoadAssetsByAssetBundle.Instance.UnLoadAssets(assetBundleName, false);
                }

                //设置名称
                MultiLanguageHelper mTitleName = _nameText.gameObject.AddComponent<MultiLanguageHelper>();
                // The helper keeps the language key, and the text is also filled right away from
                // the current language.
                mTitleName.MultiLanguageKey = effectBackData.name;
                _nameText.text = MultiLanguageManager.Instance.GetStringByID(effectBackData.name);
                _selectobj.gameObject.SetActive(false);
                _btn.onClick.AddListener(OnClickBtnFunc);
           

            }
            catch (Exception e)
            {
                Debug.LogException(e);

            }

        }

        void OnIsHoverCall(bool ishover)
        {
            if (onIsHoverCall!=null)
            {
                onIsHoverCall(_backAnimStyleEnum, _data, _index, ishover);
            }
        }
        
        public void OnClickBtnFunc()
        {
            if (onClickItemCall != null)
            {
                onClickItemCall(_backAnimStyleEnum,_data,_index, true);
            }

            OnClickBtn(true);
        }

     

        /// <summary>
        /// A selected tile is highlighted and made non-interactable so it cannot be clicked again;
        /// false restores both.
        /// </summary>
        public void OnClickBtn(bool isOn)
        {
            if (isOn)
            {
                _selectobj.gameObject.SetActive(true);
                _btn.interactable = false;
            }
            else
            {
                _selectobj.gameObject.SetActive(false);
                _btn.interactable = true;
            }
        }
    }
}
