using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using ResTransfer;

namespace ResTransfer
{
    /// <summary>
    /// Carries only the process state and code. Newtonsoft skips JSON members with no matching
    /// field by default, so this can be read from a larger reply.
    /// </summary>
    public class CommonResponceBody
    {
        [JsonProperty("process_state")]
        public string strProcessState;

        [JsonProperty("process_code")]
        public string strProcessCode;
    }

    /// <summary>
    /// Has the same fields as DownloadResponceBody, but the two are separate types, so a field
    /// added to one is not seen in the other.
    /// </summary>
    public class UploadResponceBody
    {
        [JsonProperty("access_key")]
        public string access_key;

        [JsonProperty("access_method")]
        public string access_method;

        [JsonProperty("access_url")]
        public string access_url;

        [JsonProperty("preview")]
        public Dictionary<string, string> preview;

        [JsonProperty("uuid")]
        public string uuid;

        [JsonProperty("session_id")]
        public string session_id;

        [JsonProperty("dist_path")]
        public string dist_path;
        /// <summary>
        /// No JsonProperty here, so TaldanexJsonConverter names this "error_msg" on the wire.
        /// </summary>
        public string errorMsg;
    }

    /// <summary>
    /// No field has a default, and any left null is written as JSON null under the default null
    /// handling.
    /// </summary>
    public class UploadDataBody
    {
        [JsonProperty("path")]
        public string path;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("scope")]
        public string scope;
    }

    public class DownloadResponceBody
    {
        [JsonProperty("access_key")]
        public string access_key;

        [JsonProperty("access_method")]
        public string access_method;

        [JsonProperty("access_url")]
        public string access_url;

        [JsonProperty("preview")]
        public Dictionary<string, string> preview;

        [JsonProperty("session_id")]
        public string session_id;

        [JsonProperty("uuid")]
        public string uuid;

        [JsonProperty("dist_path")]
        public string dist_path;
        /// <summary>
        /// Named "error_msg" by TaldanexJsonConverter, the same as in the upload reply.
        /// </summary>
        public string errorMsg;
    }

    public class LifeCycleItem
    {
        [JsonProperty("version")]
        public string version;

        [JsonProperty("status")]
        public string status;

        [JsonProperty("enable")]
        public bool enable;

        [JsonProperty("creator")]
        public string creator;

        [JsonProperty("publisher")]
        public string publisher;

        [JsonProperty("provider")]
        public string provider;

        [JsonProperty("provider_source")]
        public string providerSource;

        [JsonProperty("create_time")]
        public string createTime;

        [JsonProperty("last_update")]
        public string lastUpdate;


        [JsonProperty("provider_mode")]
        public string providermode;

        /// <summary>
        /// Newtonsoft uses this empty constructor when reading, so fields absent from the JSON stay
        /// null and enable stays false.
        /// </summary>
        public LifeCycleItem()
        {

        }

        /// <summary>
        /// Starts a new item as enabled with the text of ResLifeCycleStatus.CREATED. Publisher,
        /// provider, providerSource, providermode and the time fields stay null until set.
        /// </summary>
        public LifeCycleItem(string version, string creator)
        {
            this.version = version;
            this.status = ResLifeCycleStatus.CREATED.ToString();
            this.enable = true;
            this.creator = creator;
        }
    }

    /// <summary>
    /// interactivity and interactivityLevel are ints, so they read as 0 when absent and are always
    /// written, even if never set.
    /// </summary>
    public class EducationInfoItem
    {
        [JsonProperty("interactivity")]
        public int interactivity;

        [JsonProperty("interactivity_level")]
        public int interactivityLevel;

        [JsonProperty("end_user_type")]
        public string endUserType;

        [JsonProperty("semantic_density")]
        public string semanticDensity;

        [JsonProperty("context")]
        public string context;

        [JsonProperty("age_range")]
        public string ageRange;

        [JsonProperty("difficulty")]
        public string difficulty;

        [JsonProperty("learning_time")]
        public string learningTime;

        [JsonProperty("language")]
        public string language;

        public EducationInfoItem()
        {

        }
    }

    public class CopyRightItem
    {
        [JsonProperty("right")]
        public string right;

        [JsonProperty("description")]
        public string description;

        [JsonProperty("author")]
        public string author;

        public CopyRightItem()
        {

        }

        /// <summary>
        /// Arguments map in order to right, description and author.
        /// </summary>
        public CopyRightItem(string strRight, string strDec, string strAuthor)
        {
            right = strRight;
            description = strDec;
            author = strAuthor;
        }
    }

    public class RequirementItem
    {
        [JsonProperty("type")]
        public string type;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("min_version")]
        public string minVersion;

        [JsonProperty("max_version")]
        public string maxVersion;

        [JsonProperty("installation")]
        public string installation;

        [JsonProperty("installation_file")]
        public string installationFile;

        [JsonProperty("value")]
        public string value;

        public RequirementItem()
        {
            
        }

        /// <summary>
        /// Sets only type and name. The version bounds, installation fields and value stay null.
        /// </summary>
        public RequirementItem(string strType, string strName)
        {
            this.type = strType;
            this.name = strName;
        }
    }

    public class TechInfoItem
    {
        /// <summary>
        /// A long, so byte counts past int.MaxValue fit.
        /// </summary>
        [JsonProperty("size")]
        public long size;

        [JsonProperty("location")]
        public string location;

        [JsonProperty("printable")]
        public bool printable;

        [JsonProperty("format")]
        public string format;

        [JsonProperty("md5")]
        public string md5;

        [JsonProperty("entry")]
        public string entry;

        [JsonProperty("requirements")]
        public List<RequirementItem> requirements;

        public TechInfoItem()
        {
            
        }

        /// <summary>
        /// Marks the file printable by default. Entry and requirements stay null, so the
        /// requirements list must be created before anything can be added to it.
        /// </summary>
        public TechInfoItem(long filesize, string filepath, string fileformat, string md5code)
        {
            this.size = filesize;
            this.location = filepath;
            this.printable = true;
            this.format = fileformat;
            this.md5 = md5code;
        }
    }

    public class CategoryItem
    {
        [JsonProperty("taxonpath")]
        public string taxonpath;

        [JsonProperty("taxoncode")]
        public string taxoncode;

        [JsonProperty("identifier")]
        public string identifier;

        [JsonProperty("taxonname")]
        public string taxonname;

        public CategoryItem()
        {
            
        }

        /// <summary>
        /// Sets taxonpath to an empty string rather than null, so it is written as "", while
        /// identifier and taxonname are written as null.
        /// </summary>
        public CategoryItem(string strTaxoncode)
        {
            this.taxonpath = "";
            this.taxoncode = strTaxoncode;
        }
    }

    public class CoverageItem
    {
        [JsonProperty("target_type")]
        public string targetType;

        [JsonProperty("target")]
        public string target;

        [JsonProperty("target_title")]
        public string targetTitle;

        [JsonProperty("strategy")]
        public string strategy;

        public CoverageItem()
        {

        }

        /// <summary>
        /// Fills the fixed values Org, nd and OWNER, leaving only the title to the caller.
        /// </summary>
        public CoverageItem(string strTargetTitle)
        {
            this.targetType = "Org";
            this.target = "nd";
            this.targetTitle = strTargetTitle;
            this.strategy = "OWNER";
        }

        /// <summary>
        /// Joins type, target and strategy with slashes and leaves out the title. With the
        /// one-argument constructor this gives "Org/nd/OWNER". A null field becomes an empty
        /// segment between slashes.
        /// </summary>
        public string GetCoverage()
        {
            return string.Format("{0}/{1}/{2}", this.targetType, this.target, this.strategy);
        }
    }

    /// <summary>
    /// Uses the same wire names as CoverageItem and adds identifier, resource and resource_type.
    /// </summary>
    public class CoverageInfoBody
    {
        [JsonProperty("identifier")]
        public string identifier;

        [JsonProperty("target")]
        public string target;

        [JsonProperty("target_type")]
        public string target_type;

        [JsonProperty("strategy")]
        public string strategy;

        [JsonProperty("target_title")]
        public string target_title;

        [JsonProperty("resource")]
        public string resource;
        
        [JsonProperty("resource_type")]
        public string resource_type;
    }

    public class RelationItem
    {
        [JsonProperty("source")]
        public string source;

        [JsonProperty("source_type")]
        public string sourceType;

        [JsonProperty("relation_type")]
        public string relationType;

        [JsonProperty("tags")]
        public List<string> tags;

        [JsonProperty("enable")]
        public bool enable;

        public RelationItem()
        {
            
        }

        /// <summary>
        /// Defaults to an enabled ASSOCIATE relation with source type "assets". Tags stays null.
        /// </summary>
        public RelationItem(string strSource)
        {
            this.source = strSource;
            this.sourceType = "assets";
            this.relationType = "ASSOCIATE";
            this.enable = true;
        }
    }

    public class ResInforBody
    {
        /// <summary>
        /// Has no JsonProperty, so through TaldanexJsonConverter it becomes "user_id", as traced in
        /// the resolver. Default Newtonsoft settings would keep "UserID".
        /// </summary>
        public string UserID;

        [JsonProperty("title")]
        public string title;

        [JsonProperty("global_title")]
        public Dictionary<string, string> global_title;

        [JsonProperty("global_description")]
        public Dictionary<string, string> global_description;

        [JsonProperty("global_tags")]
        public Dictionary<string, string> global_tags;

        [JsonProperty("global_kewords")]
        public Dictionary<string, string> global_kewords;

        [JsonProperty("language")]
        public string language;

        [JsonProperty("description")]
        public string description;

        [JsonProperty("keywords")]
        public List<string> keywords;

        [JsonProperty("tags")]
        public List<string> tags;
        
        [JsonProperty("preview")]
        public Dictionary<string, string> preview;

        /// <summary>
        /// A Hashtable takes any keys and values. Nested JSON objects and arrays come back as
        /// Newtonsoft's JObject and JArray rather than typed items.
        /// </summary>
        [JsonProperty("custom_properties")]
        public Hashtable custom_properties;

        [JsonProperty("life_cycle")]
        public LifeCycleItem life_cycle;

        [JsonProperty("education_info")]
        public EducationInfoItem education_info;

        [JsonProperty("copyright")]
        public CopyRightItem copyright;

        /// <summary>
        /// Each string key maps to its own TechInfoItem, with its own size, format and md5.
        /// </summary>
        [JsonProperty("tech_info")]
        public Dictionary<string, TechInfoItem> tech_info;

        /// <summary>
        /// Each key holds a list, so one key can carry several CategoryItem entries.
        /// </summary>
        [JsonProperty("categories")]
        public Dictionary<string, List<CategoryItem>> categories;

        [JsonProperty("coverages")]
        public List<CoverageItem> coverages;

        [JsonProperty("relations")]
        public List<RelationItem> relations;

        [JsonProperty("identifier")] 
        public string identifier;
    }


    /// <summary>
    /// Here limit and total are strings, while ResCategoryBody reads total as an int.
    /// </summary>
    public class ResListBody
    {
        [JsonProperty("limit")]
        public string limit;

        [JsonProperty("total")]
        public string total;

        [JsonProperty("items")]
        public List<ResInforBody> items;
    }

    public class ResCategoryItem
    {
        [JsonProperty("identifier")]
        public string identifier;

        [JsonProperty("title")]
        public string title;

        [JsonProperty("short_name")]
        public string short_name;

        [JsonProperty("nd_code")]
        public string nd_code;           

        [JsonProperty("parent")]
        public string parent;

        [JsonProperty("description")]
        public string description;

        /// <summary>
        /// An int, so it reads as 0 when absent from the JSON, as does is_default below.
        /// </summary>
        [JsonProperty("order_num")]
        public int order_num;

        [JsonProperty("gb_code")]
        public string gb_code;

        /// <summary>
        /// Without an access modifier this field is private. The JsonProperty attribute still makes
        /// Newtonsoft read and write it, but code outside the class cannot reach it.
        /// </summary>
        [JsonProperty("category")]      
        string category;

        [JsonProperty("dimension_path")]
        public string dimension_path;

        [JsonProperty("preview")]
        public string preview;         

        [JsonProperty("is_default")]
        public int is_default;

        [JsonProperty("creator")]
        public string creator;          
        
        [JsonProperty("create_time")]
        public string create_time;   
        
        [JsonProperty("last_update")]
        public string last_update;    
    }

    public class ResCategoryBody
    {
        [JsonProperty("limit")]
        public string limit;

        [JsonProperty("total")]
        public int total;

        /// <summary>
        /// Starts as an empty list, so a reply without "items" leaves it empty instead of null.
        /// Note that the C# name listCategory differs from the wire name.
        /// </summary>
        [JsonProperty("items")]
        public List<ResCategoryItem> listCategory = new List<ResCategoryItem>();
    }

    /// <summary>
    /// These fields have no JsonProperty, but their names are already lowercase with underscores,
    /// so TaldanexJsonConverter writes them unchanged.
    /// </summary>
    [Serializable]
    public class TagsBody
    {
        [Serializable]
        public class InodeItem
        {
            public string rel_id;           //属性关联ID
            public string category_code;    //categoryCode 维度编码
            public string tag_name;          //tag名称
            public string tag_id;            //tagID
        }

        public string total;
        /// <summary>
        /// Starts empty, as in ResCategoryBody, so a missing items key leaves an empty list rather
        /// than null.
        /// </summary>
        public List<InodeItem> items = new List<InodeItem>();
    }
}
