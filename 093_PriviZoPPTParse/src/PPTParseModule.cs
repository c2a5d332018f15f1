using System.Collections.Generic;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// The import module: holds the parser and the saver the editor chose for this platform and
    /// passes the editor's requests to them.
    /// </summary>
    public class PPTParseModule
    {
        /// <summary>
        /// What the saver needs to write a file back: the native callback message, the flat-ODP
        /// file, the images it refers to and the notes.
        /// </summary>
        public class SaveInfo
        {
            public string saveCallBackMessage;
            public string odpFilePath;
            public List<string> imagePathList;
            public List<string> notesContent;
        }

        private static PPTParseModule _instance;

        public static PPTParseModule Instance
        {
            get { return _instance ?? (_instance = new PPTParseModule()); }
        }

        private IPPTParser _parser;
        private IPPTSaver _saver;

        public void Initialize(IPPTParser parser, IPPTSaver saver)
        {
            _parser = parser;
            _saver = saver;
            _parser?.Initialize();
        }

        public void Parse(string filePath, int parsePageIndex)
        {
            _parser?.ParseStart(filePath, parsePageIndex);
        }

        public void Save(string data)
        {
            _saver?.Save(data);
        }

        public void SaveOdp(SaveInfo saveInfo)
        {
            _saver?.SaveOdp(saveInfo);
        }

        public void Clear()
        {
            _parser?.Clear();
        }

        public void DoRelease()
        {
            _parser?.DoRelease();
        }
    }
}
