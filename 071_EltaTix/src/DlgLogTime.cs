/*
 * Shows a dialog with the timings recorded in LogTime, one line per entry, in bold text. The
 * dialog switches on auto-close once the frame it opened in has ended.
 */
using System.Collections;
using System.Text;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlglogtime.ab")]
    class DlgLogTime : DlgFocusable
    {
        private Text _txtLogTime;
        protected override void OnEnter()
        {
            base.OnEnter();
            _txtLogTime = transform.Find("Scroll View/Viewport/Content/Text").GetComponent<Text>();
            _txtLogTime.fontStyle = FontStyle.Bold;
            ShowLog();
            StartCoroutine(WaitSetAutoClose());
        }

        private IEnumerator WaitSetAutoClose()
        {
            // IsAutoClose is set only after the opening frame has finished, so it takes effect
            // from the next frame on.
            yield return new WaitForEndOfFrame();
            IsAutoClose = true;
        }

        private void ShowLog()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var log in LogTime.RecordInfo)
            {
                sb.Append(log.Key);
                sb.Append('：');
                // Each line is the key, a full-width colon, the value to five decimals and the
                // seconds suffix; for example, 0.123456 shows as 0.12346.
                sb.AppendFormat("{0:f5}", log.Value);
                sb.AppendLine("秒");
            }
            _txtLogTime.text = sb.ToString();
        }
    }
}
