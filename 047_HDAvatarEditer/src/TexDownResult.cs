/*
 * Holds the textures from one load step, the lod that step is reported as, and lookups by local
 * resource name.
 */
using System.Collections.Generic;
using GarreLor;

namespace HDAvatarEditer
{
    public struct TexDownResult
    {

 
        public  List<TexInfo> Texlist;
        public  int lodlevel;

    
        public TexInfo GetTexInfoByResName(string ResName)
        {

            // A null list gives the default TexInfo, the same as no match. Otherwise the first
            // matching entry is returned.
            if (Texlist == null) { return default(TexInfo); }

            foreach (var item in Texlist)
            {
                if (item.LocalName == ResName)
                {
                    return item;
                }
            }
            return default(TexInfo);


        }

        /// <summary>
        /// Scans the whole list without stopping, so with duplicate names it returns the last
        /// match. It returns -1 for a null list, an empty list or no match. Example: for names a,
        /// b, a, looking up "a" gives 2.
        /// </summary>
        public int GetTexInfoIndexByResName(string ResName)
        {
            int inedx = -1;
            if (Texlist == null || Texlist.Count == 0) { return inedx; }

            for(int _i=0; _i < Texlist.Count; _i++)
            {

                if (Texlist[_i].LocalName == ResName)
                {
                    inedx = _i;
                }

            }

            return inedx;


        }

    }
}
