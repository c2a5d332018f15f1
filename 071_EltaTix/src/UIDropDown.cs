/*
 * A Dropdown that deselects itself as soon as it is selected, so the selected state never stays on
 * it.
 */
using UnityEngine.EventSystems;

namespace EltaTix
{
    public class UIDropDown : UnityEngine.UI.Dropdown
    {
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            this.OnDeselect(eventData);
        }
    }
}
