/*
 * Base property store: a flat name-to-value dictionary serialized through PropertySerializer, with
 * sceneNode holding a weak reference to the owning node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection.Emit;

namespace SceneMgr
{
    class Property
    {
        public SerializableDictionary<string, object> dirtyProperties = new SerializableDictionary<string,object>();
        public WeakReference sceneNode;         //所属的场景节点

        public virtual void Deserialization(string data)
        {
            PropertySerializer ser = new PropertySerializer();

            if(string.IsNullOrEmpty(data))
            {
                return;
            }

            dirtyProperties = ser.SerializeStringToObject(data);
        }

        public virtual string Serialization()
        {
            string result = "";

            // An empty store serializes to an empty string rather than to an empty dictionary.
            if(dirtyProperties.Count > 0)
            {
                PropertySerializer ser = new PropertySerializer();
                result = ser.SerializeObjectToString(dirtyProperties);
            }

            return result;
        }

        /// <summary>
        /// A stored null cannot be told apart from a missing name.
        /// </summary>
        public virtual object GetSingleProertyData(string propertyName)
        {
            foreach(KeyValuePair<string,object> t in dirtyProperties)
            {
                if( t.Key == propertyName)
                {
                    return t.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds or overwrites the value and always reports success, which ends the Default search
        /// in PropertyData.
        /// </summary>
        public virtual bool SetSingleProperty(string propertyName,object value)
        {
            dirtyProperties[propertyName] = value;
            return true;
        }
    }
}
