/*
 * Carries a display name, a tooltip and a horizontal space for a property drawer to read from a
 * serialized field.
 */
using UnityEngine;

namespace Localization
{
    public class RenameAttribute : PropertyAttribute
    {
        public readonly string  Name;
        public readonly string  Tooltip;
        public readonly int HorizSpace;

        public RenameAttribute( int hspace , string name , string tooltip = null )
        {
            Name        = name;
            Tooltip     = tooltip;
            HorizSpace  = hspace;
        }

        /// <summary>
        /// Delegates to the main constructor with a horizontal space of 0.
        /// </summary>
        public RenameAttribute( string name, string tooltip = null ) : this( 0 , name , tooltip ) { }
    }
}
