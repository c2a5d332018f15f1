/*
 * Subclasses TextInputDropDown without adding or overriding any member.
 */
namespace EltaTix
{
    public class WordCloudFontDropdown : TextInputDropDown
    {
    }
}
