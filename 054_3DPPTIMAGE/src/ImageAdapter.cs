/*
 * Holds one FillHandler, built once by the static constructor and readable from anywhere in the
 * assembly.
 */
using _3DPPT_IMAGE.Fill;

namespace _3DPPT_IMAGE
{
    class ImageAdapter
    {
        public static FillHandler FillHandler { get; private set; }

        static ImageAdapter()
        {
            FillHandler = new FillHandler();            
        }

    }
}
