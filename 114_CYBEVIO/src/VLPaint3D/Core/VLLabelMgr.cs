/*
 * Hides and restores either the follow-object button or the board for each id. _labelStateDic
 * remembers which one was visible, so ShowLabel restores that same one.
 */
using System.Collections.Generic;
using CYBEVIO.VREditor.Paint;
using VLPaint.PelmeNo;

namespace VLPaint3D.Core
{
    public class VLLabelMgr {
        public static VLLabelMgr Instance = new VLLabelMgr();
        private Dictionary<string, bool> _labelStateDic = new Dictionary<string, bool>();
        public void HideLabel(string id)
        {
            var btn = VLGraffitiPaintMgr.Instance.GetFollowObjectButton(id);
            if(btn==null) return;
            
            // Records whether the button itself was active. A value of false means the board is
            // what gets hidden here and later shown again.
            _labelStateDic[id] = btn.IsActive; 
            if(btn.IsActive)
                btn.Hide();
            else
                VLGraffitiPaintMgr.Instance.GetBoardById(id).SetActive(false);
        }
        public void ShowLabel(string id)
        {
            var btn = VLGraffitiPaintMgr.Instance.GetFollowObjectButton(id);
            if(btn==null) return;
            bool state = false;

            // If HideLabel was never called for this id, or OnLabelDeleteSelf has removed it,
            // nothing is shown.
            if (!_labelStateDic.TryGetValue(id, out state))
            {
                return; 
            }
            if(state)
                btn.Show();
            else
                VLGraffitiPaintMgr.Instance.GetBoardById(id).SetActive(true);
        }

        public void OnLabelDeleteSelf(string id)
        {
            _labelStateDic.Remove(id); 
        }
    }
}
