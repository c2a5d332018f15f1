/*
 * Plain field-only record; FileInstance matches instances by reference, since Equals is not
 * overridden.
 */
using UnityEngine;

namespace PriviZo.PPTFile
{
    public class PageAnimation
    {
        public string name;
        public int index;
        public string cover;
        public string guid;
        public bool isHead;


    }
}
