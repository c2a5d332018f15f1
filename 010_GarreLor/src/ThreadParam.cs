/*
 * Bundles a file list, a GetCheckedFilesFinish delegate and a duplicate flag into one object that
 * can be passed as a single argument.
 */
using System.Collections.Generic;

namespace GarreLor
{
    class ThreadParam
    {
        public List<BasicModel> _listFiles;
        public GetCheckedFilesFinish _finish;
        public bool _bDuplicate;
        public ThreadParam( List<BasicModel> listFiles, GetCheckedFilesFinish finish , bool bDuplicate)
        {
            _listFiles = new List<BasicModel>();
            // Keeps the caller's list reference; nothing is copied.
            _listFiles = listFiles;
            _finish = finish;
            _bDuplicate = bDuplicate;
        }
    }
}
