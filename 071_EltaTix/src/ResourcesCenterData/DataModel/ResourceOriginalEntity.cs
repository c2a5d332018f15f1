using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ResourceOriginalEntity
    {
        public string identifier; //资源ID
        public string title; //资源标题
        public Dictionary<string, string> preview; //视频预览图
        /// <summary>
        /// File entries keyed by a string, each a TeachInfo.
        /// </summary>
        public Dictionary<string, TeachInfo> tech_info; //文件资源列表

        public CopyRightInfo copyright;

        public JObject categories;
        
        public class TeachInfo
        {
            public string format;

            public long size;
            public string location;

            /// <summary>
            /// Requirement entries, each with a name, a type, an optional version range and
            /// installation details.
            /// </summary>
            public List<Requirement> requirements;
            public string md5;

            public string secure_key;

            public string entry;
            
            public bool printable; //编辑下载权限
        }

        public class Requirement
        {
            public string identifier;

            public string type;

            public string name;

            public string min_version;

            public string max_version;

            public string installation;

            public string installation_file;

            public string value;

            public string resource_model;
        }
        
        /// <summary>
        /// Typed shape for category entries; ResourceEntity.PPtps holds a list of these.
        /// </summary>
        public class CategoriesInfo
        {
            public string identifier;
            
            public string taxonpath;
        
            public string taxonname;
                
            public string taxoncode;
        }
        
        public class CopyRightInfo
        {
            public object description; //资源的描述

            public object author;
            
            public string GetDescription()
            {
                if (this.description == null)
                {
                    return string.Empty;
                }

                // A non-null value is cast straight to string; a null one yields string.Empty.
                return (string)description;
            }
            
            public string GetAuthor()
            {
                if (this.author == null)
                {
                    return string.Empty;
                }

                return (string)author;
            }
        }
    }
}
