/*
 * Data record that ResFactorySync stores per GUID, holding the resource paths in use along with
 * the owning file and page.
 */
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace SylaTec
{
    public class ResSpot
    {
        /// <summary>
        /// Starts as an empty list, so ResFactorySync can AddRange into it without setting it
        /// first. The setter replaces the list reference outright.
        /// </summary>
        public List<string> ResPaths
        {
            get
            {
                return listResPath;
            }
            set
            {
                listResPath = value;
            }
        }

        public FileInstance File
        {
            get
            {
                return file;
            }
            set
            {
                file = value;
            }
        }

        public PageInstance Page
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }

        public string GUID
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        #region Veriables

        private List<string> listResPath = new List<string>();
        private FileInstance file = null;
        private PageInstance page = null;
        private string guid = string.Empty;

        #endregion
    }
}
