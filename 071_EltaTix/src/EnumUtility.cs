using System;
using System.ComponentModel;
using System.Reflection;

namespace EltaTix
{
    public class EnumUtility
    {
        /// <summary>
        ///  get description of enumerate
        /// </summary>
        /// <param name="value">enumerate</param>
        public static string GetDescription(Enum value)
        {
            // Returns the member's DescriptionAttribute text, or null when the value names no
            // member (e.g. an undefined number) or the member has none. A null value throws.
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                        Attribute.GetCustomAttribute(field,
                            typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// returns a value indicating whether the enum's description equals the given value
        /// </summary>
        /// <typeparam name="T">the type of enum</typeparam>
        /// <param name="str">the value of enum's description</param>
        public static bool AccordDescription<T>(string str)
        {
            Type type = typeof(T);
            // T must be an enum type, or Enum.GetValues throws. Members without a description
            // yield null, so a null str matches the first such member.
            foreach(T value in Enum.GetValues(type))
            {
                string description = GetDescription(value as Enum);
                if (str == description)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// get specific enum by enum's description
        /// </summary>
        /// <typeparam name="T">the type of enum</typeparam>
        /// <param name="str">the value of enum's description</param>
        public static T GetValuebyDescription<T>(string str)
        {
            Type type = typeof(T);
            foreach(T value in Enum.GetValues(type))
            {
                string description = GetDescription(value as Enum);
                if (str == description)
                {
                    return value;
                }
            }
            // A miss returns default(T), which is 0 and need not be a named member; use
            // AccordDescription to tell a miss from a match.
            return default(T);
        }
        /// <summary>
        /// get index of enum by description strings
        /// </summary>
        /// <typeparam name="T">the type of enum</typeparam>
        /// <param name="str">the value of enum's description</param>
        public static int GetIndexByDescription<T>(string str)
        {
            Type type = typeof(T);
            // The index follows Enum.GetValues order, which is sorted by underlying value, not by
            // declaration; -1 means no match.
            int index = 0;
            foreach(T value in Enum.GetValues(type))
            {
                string description = GetDescription(value as Enum);
                if (str == description)
                {
                    return index;
                }
                index ++;
            }
            return -1;
        }
    }
}
