using UnityEngine;

namespace EltaTix {
    /// <summary>
    /// the utility of unity3D render
    /// </summary>
    public class FrameUtility {
        /// <summary>
        /// set the frame rate
        /// </summary>
        /// <param name="rate">the value of frame rate</param>
        public static void SetFrameRate(int rate) {
            // Unity applies this cap only while vSync is off; -1 requests the platform default
            // rate.
            Application.targetFrameRate = rate;
            LogHelper.Log("## Uni Output ## cls:FrameUtility func:SetFrameRate info: Set Frame Rate " + rate);
		}
	}
}
