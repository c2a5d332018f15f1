/*
 * Caches the first Text found under this object on Awake and sets its text on request, ignoring
 * calls when no Text was found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    public class TipView : MonoBehaviour
    {
        private Text _tipText;

        private void Awake()
        {
            _tipText = GetComponentInChildren<Text>();
        }
            
        public void SetTip(string str)
        {
            if (_tipText)
            {
                _tipText.text = str;
            }
        }
    }
}
