/*
 * A PropertyAttribute marker with no data, whose effect comes from code checking for this type.
 */
using UnityEngine;

namespace Localization.Loc
{
    public class TermsPopup : PropertyAttribute
    {
        public TermsPopup() { }
    }
}
