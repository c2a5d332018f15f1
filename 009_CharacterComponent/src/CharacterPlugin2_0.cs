/*
 * Declares a CharacterPlugin2_0 class that has no members and no behaviour.
 */
namespace CharacterComponent
{
    public class CharacterPlugin2_0 
    {
    }
}
