/*
 * Lazily created singleton holding at most one current IClipboardResponser. Setting a responser
 * replaces the previous one, and removing one clears the slot only if that responser is still
 * current.
 */
using GalroRo;
namespace EltaTix
{
    internal class ClipboardResponControl
    {
        private static ClipboardResponControl instance = null;

        private static readonly object locker = new object();

        public static ClipboardResponControl Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {

                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ClipboardResponControl();
                        }
                    }
                }
                return instance;
            }
        }
        

        private IClipboardResponser currentResponser = null;
        private ClipboardResponControl()
        {

        }
        public IClipboardResponser GetCurrentResponser()
        {
            return currentResponser;
        }

        public void SetCurrentResponser(IClipboardResponser responser)
        {
            currentResponser = responser;
        }

        /// <summary>
        /// A responser that was already replaced cannot clear its successor, because removal
        /// compares against the current one.
        /// </summary>
        public void RemoveResponser(IClipboardResponser responser)
        {
            if (currentResponser == responser)
            {
                currentResponser = null;
            }
        }

      
    }
}
