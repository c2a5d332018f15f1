/*
 * Subclasses LocalResourecesProvider, adding only a private entry path field and an empty
 * constructor.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class MLFrameworkResourceProvider : LocalResourecesProvider
    {
        private string ResEntryPath = "";

        public MLFrameworkResourceProvider()
        {

        }
    }
}
