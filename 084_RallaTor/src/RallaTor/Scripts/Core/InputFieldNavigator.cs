/*
 * Moves UI focus with the Tab key: Tab goes to the selectable below the current one, and Shift+Tab
 * goes to the one above. Selection events set _isSelect, so only the instance whose object has
 * focus reacts. This matters because every field with this component polls the key in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace RallaTor.Scripts.Core
{
    public class InputFieldNavigator : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
 
        EventSystem system;
        void Start()
        {
            // Cached in Start, which runs before the first Update that uses it.
            system = EventSystem.current;
        }

        bool _isSelect = false;
        // Update is called once per frame
        void Update()
        {

            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
            {
                if (_isSelect)
                {
                    Selectable next = null;
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        // If nothing lies above, this falls back to the event system's last
                        // selected object.
                        next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
                        if (next == null)
                            next = system.lastSelectedGameObject.GetComponent<Selectable>();
                    }
                    else
                    {
                        next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                        // If nothing lies below, focus wraps to firstSelectedGameObject. If that
                        // is unset, GetComponent throws, and the catch leaves next null so the log
                        // below runs.
                        try
                        {
                            if (next == null)
                                next = system.firstSelectedGameObject.GetComponent<Selectable>();
                        }
                        catch
                        {

                        }
                    }

                    if (next != null)
                    {
                        InputField inputfield = next.GetComponent<InputField>();
                        system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                    }
                    else
                    {
                        Debug.Log("找不到下一个控件");
                    }
                }
            }

        }
        public void OnSelect(BaseEventData eventData)
        {
            _isSelect = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _isSelect = false;
        }
    }
}
