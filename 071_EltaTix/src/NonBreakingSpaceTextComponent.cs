/*
 * Stops a Text from wrapping at spaces by replacing each plain space with U+00A0 whenever the Text
 * marks its vertices dirty. Start hooks SetSpaceText into that callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix{
    [RequireComponent(typeof(Text))]
    public class NonBreakingSpaceTextComponent: MonoBehaviour{
        public static readonly string breaking_space = "\u00A0";
        protected Text spaceText;
        void Start()
        {        
            spaceText = GetComponent<Text>();
            (spaceText as Graphic)?.RegisterDirtyVerticesCallback(SetSpaceText);
        }
        
        public void SetSpaceText()
        {
            if (spaceText.text.Contains(" "))
            {
                spaceText.text = spaceText.text.Replace(" ", breaking_space);
            }
        }
        
    }
}
