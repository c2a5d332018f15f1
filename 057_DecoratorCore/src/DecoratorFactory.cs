/*
 * Creates decorators by class name from a registry of Decorator subclasses. The static constructor
 * registers Decorator_Decal and Decorator_Mesh. AddExtensions appends subclasses found in other
 * assemblies and skips any whose short name is already present. CreateDeco finds a type by its
 * short Name and builds it through reflection with its parameterless constructor. CreateDecorator
 * adds Init and, for the mesh kind, creates the scene object, places it on the surface and sets
 * its layer. DecalData and DecoratorData are plain records of placement values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonUtility;
using UnityEngine;

namespace DecoratorCore
{
    public enum Decorator_Type
    {
        MESH,
        DECAL,
    }


    public class DecalData
    {
        public int flag;
        public string path;
        public Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        public Vector3 scale = new Vector3(1,1,1);
        public float Alpha = 1.0f;
        public int tri;
        public Vector2 Texcoord;
        public int flip = 0;
    }

    public class DecoratorData
    {
        public int flag;
        public string path;
        public Vector3 forward;
        public Vector3 position;
        public int tri;
    }

    public class DecoratorFactory
    {
        static Type BaseType;
        public static List<Type> DecoratorTypes;
        private static List<GameObject> listDecoPrefab;

        static DecoratorFactory()
        {
            BaseType = typeof(Decorator);

            DecoratorTypes = new List<Type>
            {
                typeof(Decorator_Decal),
                typeof(Decorator_Mesh),
            };
        }

        public static void AddExtensions(List<Assembly> assems)
        {
            foreach (var assem in assems)
            {
                var types = assem.GetTypes();
                foreach (var item in types)
                {
                    if (isinheritToType(item, typeof(Decorator)))
                    {
                        // Matching uses the short Name, not the namespace-qualified name, so the
                        // first registered type with a given name wins and later ones only log a
                        // warning.
                        if (DecoratorTypes.Exists((key) => { return item.Name == key.Name; }))
                        {
                            Debug.LogWarning("duplicate keyframe:" + item.Name + ", rename it?");
                            continue;
                        }
                        else
                            DecoratorTypes.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the BaseType chain until it reaches null. For example, Decorator_Mesh → Decorator
        /// matches on the second step and returns true; the base type itself also returns true.
        /// </summary>
        private static bool isinheritToType(Type orgintype, Type basetype)
        {
            if (orgintype != null)
            {
                if (orgintype == basetype)
                    return true;
                else
                    return isinheritToType(orgintype.BaseType, basetype);
            }

            return false;
        }

        /// <summary>
        /// For DECAL the method returns straight after Init, so DecoObj, position and normal are
        /// ignored and obj stays unset.
        /// </summary>
        public static Decorator CreateDecorator(Decorator_Type type, GameObject DecoObj, Vector3 position, Vector3 normal, SkinnedMeshRenderer skinMeshRender, DecalPainter painter = null)
        {
            // The two built-in types are registered by the static constructor, so this lookup
            // finds them unless DecoratorTypes has been changed.
            Decorator deco = type == Decorator_Type.DECAL ? CreateDeco<Decorator_Decal>() : CreateDeco<Decorator_Mesh>();
            deco.Init(skinMeshRender, painter);
            if (type == Decorator_Type.DECAL)
            {
                Debug.Log("Is Decal Type don't need Object!");
                return deco;
            }
            
            deco.CreateDecoObj(DecoObj);
            deco.obj.position = position;
            // Points the object's local z axis along the surface normal.
            deco.obj.transform.forward = normal;
            deco.obj.gameObject.layer = LayerMask.NameToLayer("Decorator");

            return deco;
        }

        /// <summary>
        /// T only supplies the name; the instance comes from whichever registered type carries that
        /// name, and the result is null if no type has it.
        /// </summary>
        public static Decorator CreateDeco<T>()
        {
            string name = typeof(T).Name;
            Type plugType = DecoratorTypes.FirstOrDefault(t => t.Name == name);
            if (plugType == null)
                return null;

            var obj = plugType.Assembly.CreateInstance(plugType.FullName);
            var ret = obj as Decorator;
            return ret;
        }

        public static Decorator CreateDeco(string name)
        {
            Type plugType = DecoratorTypes.FirstOrDefault(t => t.Name == name);
            if (plugType == null)
                return null;
            var obj = plugType.Assembly.CreateInstance(plugType.FullName);
            var ret = obj as Decorator;
            return ret;
        }
    }
}
