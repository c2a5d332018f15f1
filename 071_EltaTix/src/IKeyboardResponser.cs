/*
 * Contract for objects receiving keyboard events as KeyboardManager response info.
 */
using PriviZo.InputEvent;

namespace EltaTix
{
    internal interface IKeyboardResponser
    {
        void Response(KeyboardManager.ResonseInfo eventinfo);
    }
}
