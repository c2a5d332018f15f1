/*
 * Declares a note type that adds nothing to BaseInstance.
 */
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    public class NoteInstance : BaseInstance
    {
    }
}
