/*
 * This play-mode menu item shows a stop-recording label while recording. On click it performs the
 * usual exit, then asks the recorder to stop, and counts the stop only if it succeeded.
 */
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 播放模式退出，采用录制模式
    /// </summary>
    internal class MenuItemExitPlayModeByVideoRecording : MenuItemExitPlayMode
    {
        public override GameObject Create()
        {
            var go = base.Create();
            // The label is only set when the base created one.
            if (Name != null)
            {
                Name.text = MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_StopReord;
            }
            return go;
        }

        protected override void DoClick()
        {
            base.DoClick();

            NormalVideoRecorderUtility.PlayStateStopRecordTip(success =>
            {
                if (success)
                {
                    StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_RightKeyMenu_Stop);
                }
            });
        }
    }
}
