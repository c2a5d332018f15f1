// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.DisplayUGUI: the UI element that shows a player's
// frames; it keeps the player it shows and its settings, and draws nothing.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class DisplayUGUI : MonoBehaviour
    {
        public MediaPlayer _mediaPlayer;
        public bool _noDefaultDisplay = true;
        public Texture _defaultTexture;
    }
}
