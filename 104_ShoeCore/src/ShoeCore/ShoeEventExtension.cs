/*
 * Default no-op hooks that ShoeMaster.Init obtains from the adapter before calling
 * OnCreateNewShoe.
 */
using ShoeCore;

namespace ShoeCore
{
    public class ShoeEventExtension
    {
        public virtual void OnCreateNewShoe(Shoe shoe)
        {

        }
        public virtual void OnChangePart(ShoePart targetPart)
        {

        }
    }
}
