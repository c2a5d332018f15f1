/*
 * Process-wide singleton holding two directory paths that other code assigns and reads.
 * TempDirectory starts as an empty string, and RoamingDirectory stays null until set.
 */
namespace EltaTix
{
    public class SelvaNor
    {
        private static SelvaNor instance = null;
        private static object locker = new object();

        /// <summary>
        /// Double-checked locking makes concurrent first calls share one instance.
        /// </summary>
        public static SelvaNor Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new SelvaNor();
                        }
                    }
                }
                return instance;
            }
        }

        private string tempDirectory = string.Empty;
        public string TempDirectory { get { return tempDirectory; } set { tempDirectory = value; } }

        public string RoamingDirectory { get; set; }




        private SelvaNor()
        {

        }

    }
}
