/*
 * Describes one subject tool: key, names, URL, type, icon, editing and insert flags, visibility
 * flags, and lists of subject and platform ids. Field names are lower camel case, and the class
 * has no logic of its own.
 */
using System.Collections.Generic;
namespace EltaTix.ResourcesCenterData.DataModel
{
    public class SubjectToolDataModel
    {
        //工具对象属性
        public string toolKey;
        public Dictionary<string, string> option; //若该键为UrlPage 则option赋值为uid
        public string toolName;
        public string pinyin;
        public string url;
        public int typeId;
        public string typeName;
        public List<int> subjectIdList;
        public string icon;
        public bool hasEditor;
        public bool hasInsert;
        public List<int> platformIdList;
        public bool isAddTool;
        public Dictionary<string, string> i18n;
        public Dictionary<string, string> typei18n;
        public bool istest;
        public bool isToolTop;
        public bool ishidden;
    }
}
