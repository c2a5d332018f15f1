/*
 * Holds the editor host and app ID as mutable static strings, which the manager reads when it
 * builds the editor URL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvvoTix
{
	public class AICorpusEditorHelper
	{
		public static string AICorpusEditorHost = "corpus-editor.example/";
		public static string AICorpusEditorHideSide = "hide_side_nav=";
		public static string AICorpusEditorAppID = "app_id=";
		public static string AICorpusEditorPost = "#/ai/my-product?";
		public static string AIAPP_ID = "YOUR_APP_ID";
	}
}
