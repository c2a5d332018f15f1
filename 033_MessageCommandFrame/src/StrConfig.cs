/*
 * Shared constants: a local folder under the app's persistent data path named after the product,
 * JSON message templates with numbered placeholders, and fixed intent and key names for menu
 * messages.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace MessageCommandFrame
{
    public class StrConfig
    {
        public static string PATH_LocalTemp = Path.Combine(Application.persistentDataPath, Application.productName);
        /// <summary>
        /// The placeholders are positional: {0} is the intent, {1} the slot key and {2} the
        /// normalized value.
        /// </summary>
        public static string MESSAGE_Temp = "{\"intent\":\"{0}\",\"slots\":[{\"key\":\"{1}\",\"normValue\":\"{2}\"}]}";
        public static string MESSAGE_Temp_TouchResponse = "{\"eventType\":{0},\"x\":{1},\"y\":{2},\"timestamp\":\"{3}\",\"touchType\":{4},\"touchCount\":{5},\"onPlayer\":{6}}";
        public static string MESSAGE_Temp_WindowInfo = "{\"x\":{0},\"y\":{1}}";

        public static string MESSAGE_Intent_Response_Menu = "3D_menuResponse";
        public static string MESSAGE_Key_menuMsg = "menuId";
        public static string MESSAGE_Intent_Menu = "3D_Item_Order";
    }
}
