// The project's own rules for which members of slide data are saved in the JSON form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// Members marked [Regardless] are not saved. Unity's value types (vectors, colours, rects...)
    /// are saved by their fields, as Unity saves them, not by their computed properties. Properties
    /// are read back through their setter, public or not.
    /// </summary>
    internal class DataContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    .Cast<MemberInfo>().ToList();
            }
            return base.GetSerializableMembers(objectType);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (member.IsDefined(typeof(RegardlessAttribute), true))
            {
                property.Ignored = true;
            }
            else if (member.DeclaringType.IsValueType && member.DeclaringType.Namespace == "UnityEngine")
            {
                property.Readable = true;
                property.Writable = true;
            }
            else if (member is PropertyInfo setter && setter.GetSetMethod(true) != null)
            {
                // A property with a private setter (a presenter's talk line) is read back too.
                property.Writable = true;
            }
            return property;
        }
    }
}
