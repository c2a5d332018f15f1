/*
 * Binds one reflected property to one object instance so its value can be read or written.
 * GetGetMethod(true) and GetSetMethod(true) also return non-public accessors.
 */
using System;
using System.Reflection;
using UnityEngine;
using System.Reflection.Emit;

namespace SceneMgr
{
    class PropertyBase
    {
        public PropertyInfo ObservedProperty;
        public object ObservedInstance;

        public object GetValue()
        {
            if (ObservedProperty.GetGetMethod(true) == null)
            {
                return null;
            }

            return ObservedProperty.GetGetMethod(true).Invoke(ObservedInstance, null);
        }

        public void SetValue(object targetValue)
        {
            if (ObservedProperty.GetSetMethod(true) == null)
            {
                return;
            }

            try
            {
                // The runtime type must equal the property type exactly, so an int 5 sent to a
                // float property, an instance of a subclass, or null is rejected and only logged.
                // Exceptions thrown by the setter are logged, not rethrown.
                if (targetValue != null && ObservedProperty.PropertyType == targetValue.GetType())
                {
                    ObservedProperty.GetSetMethod(true).Invoke(ObservedInstance, new object[] { targetValue });
                }
                else
                {
                    Debug.Log("属性类型传错");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
