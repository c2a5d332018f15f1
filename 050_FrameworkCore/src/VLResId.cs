/*
 * Serializable identifier held as text. A uint becomes its decimal string and a string is kept as
 * is, both by implicit conversion, and the id converts back to string. Equality compares the text
 * ordinally, and the text's hash is cached lazily.
 */
using System;

namespace FrameworkCore
{
    [Serializable]
    public struct VLResId
    {
        public string m_strValue;

        public string Value { get { return m_strValue; } }
        private int m_nHashCode;

        private VLResId(uint unValue)
        {
            m_strValue = unValue.ToString();
            m_nHashCode = 0;
        }

        public VLResId(string strValue)
        {
            m_strValue = strValue;
            m_nHashCode = 0;
        }

        /// <summary>
        /// 42u converts to the text "42", so it equals a VLResId made from "42".
        /// </summary>
        public static implicit operator VLResId (uint unValue)
        {
            return new VLResId(unValue);
        }

        public static implicit operator VLResId(string strValue)
        {
            return new VLResId(strValue);
        }

        public static implicit operator String(VLResId id)
        {
            return id.m_strValue;
        }

        public static bool operator ==(VLResId lhs, VLResId rhs)
        {
            return lhs.m_strValue == rhs.m_strValue;
        }

        public static bool operator !=(VLResId lhs, VLResId rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Only a boxed VLResId can be equal; a plain string argument returns false even with the
        /// same text.
        /// </summary>
        public override bool Equals(System.Object other) 
        {
            if (!(other is VLResId))
            {
                return false;
            }
            VLResId obj = (VLResId)other;
            return this == obj;
        }

        public override int GetHashCode()
        {
            // The cache lives in this struct value, so a copy computes it again. Text whose hash
            // is 0 is hashed on every call, and a null value gives 0.
            if (m_nHashCode == 0 && m_strValue != null)
            {
                m_nHashCode = m_strValue.GetHashCode();
            }

            return m_nHashCode;
        }

        public override string ToString()
        {
            return m_strValue;
        }
    }
}
