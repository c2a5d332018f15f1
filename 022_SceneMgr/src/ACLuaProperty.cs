/*
 * Plain data holders that store property values as a list of named classes, each holding a list of
 * named values.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SceneMgr
{
    public class PropertyNode
    {
        public string name;
        public object value;
    }

    public class PropertyClass
    {
        public string className;
        public List<PropertyNode> propertyList;
    }

    public class ACLuaProperty
    {
        public List<PropertyClass> propertyClassList;
    }
}
