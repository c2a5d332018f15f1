/*
 * Creates editor objects by reflection over the executing assembly's types. A MODIFIER_TYPE value
 * is turned into a type name by a fixed pattern. The first type whose full name ends with that
 * name is built through its parameterless constructor and cast to IModifierData or ILoaderProxy.
 * Loader proxies and loader workers then get the owner, the input data and a callback injected,
 * through public properties or through fields matched by type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonUtility;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ModifierFactory
    {
        private static readonly Type[] IModifierDataType;
        private static readonly Type[] LoadProxyTypes;
        private static readonly Type[] AllTypes;


        static ModifierFactory()
        {
            LoadProxyTypes = LoadTypes(typeof(ILoaderProxy));
            IModifierDataType = LoadTypes(typeof(IModifierData));
            // AllTypes keeps the assembly's type order, and the name lists built from it below
            // keep the same order, so an index found in a name list points at the same type here.
            AllTypes = Assembly.GetExecutingAssembly().GetTypes();
        }

        /// <summary>
        /// Returns the types that have basetype somewhere in their BaseType chain. That chain holds
        /// only classes, so basetype itself is excluded and implemented interfaces never match.
        /// </summary>
        public static Type[] LoadTypes(Type basetype)
        {
            List<Type> tempAllTypes = new List<Type>();
            tempAllTypes = new List<Type>(Assembly.GetExecutingAssembly().GetTypes().Where(type =>
            {
                for (Type current = type.BaseType; current != null; current = current.BaseType)
                {
                    if (current.Equals(basetype))
                        return true;
                }
                return false;
            }));
            return tempAllTypes.ToArray();
        }

        public static IModifierData CreateImodifierData(MODIFIER_TYPE modifytype)
        {
            // A member named Foo gives "ModifierDataFoo". EndsWith matches any full name with that
            // suffix, whatever its namespace, and the first match in assembly order wins.
            string typename = string.Format("{0}{1}", "ModifierData", modifytype);
            List<string> TypeList = AllTypes.Select(x => x.FullName).ToList();
            int index = TypeList.FindIndex(name => name.EndsWith(typename));
            if (index == -1)
            {
                Debug.LogWarningFormat("CreateModifier failed!: {0} ".ToRed(), modifytype);
                return null;
            }

            Type t = AllTypes[index];

            if (t == null)
                return null;

            // CreateInstance needs a public parameterless constructor, and the as-cast below
            // yields null if the type is not an IModifierData.
            object w = t.Assembly.CreateInstance(t.FullName);

            if (w == null || w == null)
                return null;

            IModifierData data = w as IModifierData;
            return data;
        }

        public static ILoaderProxy CreateLoaderProxy(MODIFIER_TYPE modifytype, IModifierData data,CharacterBase owner,Action loadfinished)
        {
            if (modifytype == MODIFIER_TYPE.max)
            {
                Debug.Log("[CreateLoaderProxy:] modifiertype is MODIFIER_TYPE.max cannot create!!");
                return null;
            }

            if (owner == null)
            {
                Debug.Log("[CreateLoaderProxy:] owner is null!!");
                return null;
            }

            // This is built like the data type name, so member Foo looks up a type whose full name
            // ends in "LoaderFooProxy".
            string Typename = "Loader" + modifytype.ToString() + "Proxy";
            List<string> TypeList = AllTypes.Select(x => x.FullName).ToList();
            int index = TypeList.FindIndex(name => name.EndsWith(Typename));
            if (index == -1)
            {
                Debug.LogWarningFormat("CreateLoaderProxy failed!: {0} ".ToRed(), modifytype);
                return null;
            }
            Type t = AllTypes[index];
            if (t == null || string.IsNullOrEmpty(t.FullName)||t.Assembly==null)
            {
                Debug.LogWarningFormat("[CreateLoaderProxy:] CreateModifier failed!: {0} ".ToRed(), Typename);
                return null;
            }

            object w = t.Assembly.CreateInstance(t.FullName);

            if (w == null || w == null)
                return null;

            Type objtype = w.GetType();

            if (objtype == null)
            {
                Debug.LogWarningFormat("[CreateLoaderProxy:] Create Modifier failed :  objtype is null!  {0} ".ToRed(),
                    t.FullName);
                return null;
            }

            // Only public instance properties named Owner, InputData and LoadFinished are filled,
            // and any of them that is absent is skipped. SetValue throws if a matching property
            // has no setter or gets a value of the wrong type. These values are set after
            // construction, so the constructor never sees them.
            PropertyInfo[] fields =
                objtype.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (PropertyInfo info in fields)
            {
                if (info.Name == "Owner")
                {
                    info.SetValue(w, owner, null);
                }
                else if (info.Name=="InputData")
                {
                    info.SetValue(w,data,null);
                }
                else if (info.Name=="LoadFinished")
                {
                    info.SetValue(w,loadfinished,null);
                }
            }
            
            ILoaderProxy proxy = w as ILoaderProxy;
            return proxy;
        }

        public static MODIFIER_TYPE GetModifierTypeByName(string ModifiertypeStr)
        {
            // Enum.GetNames orders names by underlying value, so casting position i back gives the
            // matching member only when values run 0, 1, 2 and so on without gaps. The match is
            // exact and case-sensitive.
            string[] names = Enum.GetNames(typeof (MODIFIER_TYPE));

            for (int i = 0; i < names.Length; i++)
            {
                if (ModifiertypeStr == names[i])
                {
                    return (MODIFIER_TYPE) i;
                }
            }

            return MODIFIER_TYPE.max;
        }

        public static ILoaderWorkerInterface CreateLoaderWorker(string Typename, CharacterBase owner,
            LoaderWorkerInfo inputinfo, Action<string> del)
        {
            Type t = typeof (ResLoaderWorkerBase<,>);
            // Typename must be namespace-qualified, and Activator below requires a public
            // parameterless constructor.
            Type baseType = Assembly.GetExecutingAssembly().GetType(Typename);
            if (baseType == null)
            {
                Debug.LogWarningFormat("this type does not exist ! pls check it! {0} ", Typename);
                return null;
            }
            object thistype = Activator.CreateInstance(baseType);
            if (thistype == null)
            {
                Debug.LogWarningFormat("this type does not exist ! pls check it! {0} ", Typename);
                return null;
            }
            Type thistyp = thistype.GetType();

            // Fields are matched by the full name of their declared type rather than by field
            // name, so every field of a matching type receives the value. Private fields declared
            // in base classes are not returned here and stay unset.
            FieldInfo[] fields =
                thistyp.GetFields(BindingFlags.NonPublic | BindingFlags.Instance|BindingFlags.Public);

            foreach (var info in fields)
            {
                Type fieldtype = info.FieldType;
               // The owner goes into fields typed as its exact runtime class or its direct base
               // class. Owner, inputinfo and del are each dereferenced through GetType, so none
               // may be null.
               if (fieldtype.FullName== owner.GetType().FullName || fieldtype.FullName==owner.GetType().BaseType.FullName) 
               {
                    info.SetValue(thistype, owner);
                }
                else
                {
                    if (fieldtype.FullName == inputinfo.GetType().FullName)
                    {
                        info.SetValue(thistype, inputinfo);
                    }
                    else if (fieldtype.FullName==del.GetType().FullName)
                    {
                        info.SetValue(thistype,del);
                    }
                }
               
            }
            // The result is null if the created object does not implement ILoaderWorkerInterface.
            return thistype as ILoaderWorkerInterface;
        }
    }
}
