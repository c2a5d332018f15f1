/*
 * Shows a full-panel voice effect and closes it either on a timer or through the close button.
 * OnEnter binds the button and attaches a VoiceEffectPlayer. InitData then records the asset name
 * and plays the matching effect, and it depends on the player that OnEnter created. Both the timer
 * coroutines and the close button stop the effect before closing the panel through UIManager.
 */
using System.Collections;
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

namespace EltaTix.VoiceControl
{
    /// <summary>
    /// UIManager loads the panel's prefab from this bundle and resource name.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/voicesetting.ab", ResName = "voiceanimationpanel.prefab")]
    public class VoiceAnimationPanel : DlgModelBase
    {
        [TransformBind("closebtn", typeof(Button))]
        private Button _closeBtn;

        //语音特效播放组件 
        private VoiceEffectPlayer _player;

        //当前播放动画名称 
        private string _currentAssetName;

        protected override void OnEnter()
        {
            base.OnEnter();
            this.AutoSetField(this.transform);
            // The panel reuses an existing VoiceEffectPlayer on the object, or adds one if none is
            // there.
            _player = gameObject.GetOrAddComponent<VoiceEffectPlayer>();
            _closeBtn.onClick.AddListener(() =>
            {
                if (_player != null)
                {
                    // Stops only the effect named by _currentAssetName; for any other name the
                    // panel simply closes.
                    switch (_currentAssetName)
                    {
                        case "filework":
                            _player.StopFireWorkEffect();
                            break;
                        case "encourage":
                            _player.StopEncourageEffect();
                            break;
                    }
                }

                UIManager.Instance.Close<VoiceAnimationPanel>();
            });
        }

        /// <summary>
        /// 播放动画特效
        /// </summary>
        public void InitData(string assetName)
        {
            _currentAssetName = assetName;
            // The asset name is kept even when no player exists, so the close button still sees
            // it.
            if (_player == null)
            {
                return;
            }

            // Only "filework" and "encourage" play anything. Any other name leaves the panel open
            // until the close button is used.
            switch (_currentAssetName)
            {
                case "filework":
                    _player.PlayFireWorkEffect();
                    // The close timer is started through MainThreadDispatcher rather than on this
                    // panel.
                    MainThreadDispatcher.SendStartCoroutine(CloseFireWork());
                    break;
                case "encourage":
                    _player.PlayEncourageEffect();
                    MainThreadDispatcher.SendStartCoroutine(CloseEncourage());
                    break;
            }
        }

        private IEnumerator CloseFireWork()
        {
            // The fireworks effect stops and the panel closes after 3 seconds; the encourage
            // effect below uses 2.4 seconds.
            yield return new WaitForSeconds(3f);
            if (_player != null)
            {
                _player.StopFireWorkEffect();
            }

            UIManager.Instance.Close<VoiceAnimationPanel>();
        }

        private IEnumerator CloseEncourage()
        {
            yield return new WaitForSeconds(2.4f);
            if (_player != null)
            {
                _player.StopEncourageEffect();
            }

            UIManager.Instance.Close<VoiceAnimationPanel>();
        }
    }
}
