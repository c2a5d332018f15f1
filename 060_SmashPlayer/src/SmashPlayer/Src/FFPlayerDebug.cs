/*
 * On each GUI pass, clears and refills the reusable string builder, then draws a 150 by 100 button
 * at (10, 10) whose label is whatever DecoderInfo returns.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace SmashPlayer.Src{
	public class FFPlayerDebug  : MonoBehaviour{
		
		StringBuilder infoBuilder = new StringBuilder();
		void OnGUI(){

			infoBuilder.Remove(0, infoBuilder.Length);
			infoBuilder.Append("BufferSize:");

			if(GUI.Button(new Rect(10, 10, 150, 100), DecoderInfo())){
			}
		}
		
		string DecoderInfo(){
			string info = string.Empty;

			return info;
		}

	}
}
