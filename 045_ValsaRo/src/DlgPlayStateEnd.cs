/*
 * Shows the end-of-playback screen and reacts to swipes and the return action while it is open. A
 * left swipe or return closes it and moves the state manager to Edit. A right swipe closes it and
 * opens DlgPlayState instead. The swipe and return subscriptions made in OnEnter are removed in
 * OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using GalroRo;
using SylaTec;
using HedgehogTeam.EasyTouch;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgplaystateend.ab")]
    class DlgPlayStateEnd : DlgBase, IReturn
    {
        protected override void OnEnter()
        {
            base.OnEnter();

            EasyTouch.On_SwipeEnd += OnSwipeEnd;

            RegisterReturn();
        }

        protected override void OnExit()
        {
            base.OnExit();

            EasyTouch.On_SwipeEnd -= OnSwipeEnd;

            UnregisterReturn();
        }

        private void OnExitPlayState()
        {
            // The dialog is closed before the move to the Edit state.
            UIManager.Instance.Close(this);

            PPTStateManager.Instance.Transite(FSMStateEnum.Edit); 
        }

        private void OnSwipeEnd(Gesture gesture)
        {
            if (gesture.swipe == EasyTouch.SwipeDirection.Left)
            {
                OnExitPlayState();
            }
            else if (gesture.swipe == EasyTouch.SwipeDirection.Right)
            {
                UIManager.Instance.Close(this);
                UIManager.Instance.Open<DlgPlayState>();
            }
        }

        public void RegisterReturn()
        {
            ResponseReturn.Register(this);
        }

        public void UnregisterReturn()
        {
            ResponseReturn.Unregister(this);
        }

        public void OnReturn()
        {
            OnExitPlayState();
        }
    }
}
