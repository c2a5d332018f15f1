/*
 * Holds a resource id and its last-use time as text.
 */
using SylaTec;
using Newtonsoft.Json;

namespace EltaTix
{
    public  class RecentlyUsedData
    {
        public string id;

        public string lastUsedTime;
    }
}
