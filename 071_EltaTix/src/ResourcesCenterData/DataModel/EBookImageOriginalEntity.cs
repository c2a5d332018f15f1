/*
 * Tree node with an id, a name, page ids and child nodes of the same type.
 */
using System.Collections.Generic;

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class EBookImageOriginalEntity
    {
        public string id; //id

        public string name; //名称

        public List<string> page_ids; //页ID

        public List<EBookImageOriginalEntity> childrens; //树节点
    }
}
