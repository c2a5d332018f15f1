/*
 * Plays a page's actions one after another while recording. Init swaps edit control for play
 * control and listens for completed actions. StartRecordPage starts the first waiting action.
 * After that, each time nothing is left playing, the next waiting action starts, so the chain runs
 * until the wait list is empty. ReleaseRecordComponent removes the listener and swaps the controls
 * back.
 */
using SylaTec;
using PriviZo.ActionComponent;
using UnityEngine.Events;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix {
    public partial class RecordActionComponent : IRecordComponent {

        public void InitRecordComponent() {
            EditActionControl.Instance.ExitControl();
            PlayActionControl.Instance.EnterControl();
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
        }

        public void ReleaseRecordComponent() {
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
            EditActionControl.Instance.EnterControl();
            PlayActionControl.Instance.ExitControl();
        }

        /// <summary>
        /// Waits until no action is still playing, so actions running together all finish before
        /// the next one starts.
        /// </summary>
        private void OnActionCompeleted(ActionData actionData) {
            var playingActions = PlayActionControl.Instance.GetPlayingActions();
            if(playingActions == null || playingActions.Count == 0) {
                PlayNextAction();
            }
        }

        public void SwitchPage(PriviZo.PPTPage.PageInstance page) {
        }

        public void StartRecordPage() {
            PlayNextAction();
        }

        // Nothing is held here: the chain of actions stops when ReleaseRecordComponent removes its listener.
        public void StopRecordPage() {
        }

        private void PlayNextAction() {
            var action = PlayActionControl.Instance.GetPlayWaitActions();
            if(action != null && action.Count > 0) {
                PlayActionControl.Instance.PlayAction(action[0]);
            }
        }
    }
}
