// Stands in for Unity's UnityEngine.TouchScreenKeyboard: a desktop player has no on-screen keyboard.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public static bool isSupported { get { return false; } }

        public string text { get; set; }

        public bool done { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
        {
            return new TouchScreenKeyboard(text);
        }
    }
}
