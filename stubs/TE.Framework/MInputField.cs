// Stands in for TE.Framework.Community.MInputField: the framework's input field, here Unity's InputField (text, caret,
// content type, character limit, focus and edit events) with nothing added, as the editor calls only those members.
using UnityEngine.UI;

namespace TE.Framework.Community
{
    public class MInputField : InputField
    {
    }
}
