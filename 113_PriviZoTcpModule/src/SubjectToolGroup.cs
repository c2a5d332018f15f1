using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// A group of the phone's tool bar (a menu) with its tools, sent to the phone as the JSON of a package.
    /// </summary>
    public class SubjectToolGroup
    {
        public string GroupName;
        public int GroupId;
        public List<SubjectToolPackage> Tools;

        public SubjectToolGroup(string groupName, int groupId, List<SubjectToolPackage> tools)
        {
            GroupName = groupName;
            GroupId = groupId;
            Tools = tools;
        }

        /// <summary>
        /// The group as UTF-8 JSON.
        /// </summary>
        public byte[] Seriliaze()
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
        }
    }
}
