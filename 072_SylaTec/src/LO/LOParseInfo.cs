/*
 * Holds one file's identifier, its path, the current and previous page indexes (both -1 until set)
 * and an import flag.
 */
using HTTPClient;
using UnityEngine;
using Common;
using PriviZo.PPTParse;


using SylaTec.LO;
using Debug = UnityEngine.Debug;


namespace SylaTec.LO
{
    class LOParseInfo
    {
        public string fileId;
        public string filePath;
        public int pageIndex = -1;
        public int prevPageIndex = -1;
        public bool isImportPPT = false;
    }
}
