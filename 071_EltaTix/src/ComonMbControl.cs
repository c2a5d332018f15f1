/*
 * Reports pointer enter and exit on this UI object as true and false through onIsHoverPointer;
 * entering also clears the note and narrow-note enter flags.
 */
using static EltaTix.NoteModel;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using static EltaTix.NoteNarrowModel;

namespace EltaTix
{
    public class ComonMbControl : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public UnityAction<bool> onIsHoverPointer;
        public void OnPointerEnter(PointerEventData eventData)
        {
            // The flags are cleared only when a listener is set, and exit leaves them unchanged.
            if (onIsHoverPointer != null)
            {
                onIsHoverPointer.Invoke(true);
                NoteNarrowPanel.IsEnterNoteNarrow = false;
                NotePanel.IsEnterNote = false;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onIsHoverPointer != null)
            {
                onIsHoverPointer.Invoke(false);
            }
        }
	}
}
