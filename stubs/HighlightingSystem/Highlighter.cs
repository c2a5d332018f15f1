// Stands in for Highlighting System's HighlightingSystem.Highlighter: the per-object highlight component; it keeps
// the mode and colours the code sets (seen through occluders, flashing between two colours) and draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        private bool seeThrough;
        private bool flashing;
        private Color flashingColorMin;
        private Color flashingColorMax;
        private float flashingFrequency;

        // True while a highlight mode is on.
        public bool highlighted
        {
            get { return flashing; }
        }

        public void SeeThroughOn()
        {
            seeThrough = true;
        }

        public void FlashingOn(Color color1, Color color2, float freq)
        {
            flashingColorMin = color1;
            flashingColorMax = color2;
            flashingFrequency = freq;
            flashing = true;
        }
    }
}
