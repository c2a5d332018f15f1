/*
 * Holds reflection accessors for the public properties marked with
 * CustomInspectorPropertyAttribute on a GameObject's MonoBehaviours. GetFactoryProperty must fill
 * propertyBases before SetSingleProperty can succeed; reads still go through the base dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Reflection.Emit;

namespace SceneMgr
{
    class FactoryProperty : Property
    {
        public Dictionary<string, PropertyBase> propertyBases = new Dictionary<string, PropertyBase>();

        public override string Serialization()
        {
            string factoryPropertyStr = "";
            return factoryPropertyStr;
        }

        /// <summary>
        /// Writes to the live component, and copies the value into dirtyProperties only when that
        /// name is already there. An unknown name returns false, so PropertyData can try the next
        /// store.
        /// </summary>
        public override bool SetSingleProperty(string propertyName, object value)
        {
            if (propertyBases.ContainsKey(propertyName))
            {
                propertyBases[propertyName].SetValue(value);
                if (dirtyProperties.ContainsKey(propertyName))
                {
                    dirtyProperties[propertyName] = value;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetAllProertyData()
        {

        }

        /// <summary>
        /// Adds to the existing map without clearing it, so a second call, or two components that
        /// declare the same property name, makes Add throw. Only properties declared on each
        /// component's own class are included.
        /// </summary>
        public void GetFactoryProperty(GameObject go)
        {
            MonoBehaviour[] monos = go.GetComponents<MonoBehaviour>();

            for (int i = 0; i < monos.Length; i++)
            {
                PropertyInfo[] properties = monos[i].GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);

                foreach (PropertyInfo info in properties)
                {
                    if (Attribute.GetCustomAttribute(info, typeof(CustomInspectorPropertyAttribute)) as CustomInspectorPropertyAttribute != null)
                    {
                        PropertyBase tempPropertyBase = new PropertyBase();
                        tempPropertyBase.ObservedProperty = info;
                        tempPropertyBase.ObservedInstance = monos[i];

                        propertyBases.Add(info.Name, tempPropertyBase);
                    }
                }
            }
        }

    }
}
