/*
 * Attaches a text remark to members, and GetEnumRemark reads it back for an enum value.
 */
using System;
using System.Reflection;

namespace RenleNix.UISystem
{
    public class RemarkAttribute : Attribute
    {
        /// <summary>
        /// 备注
        /// </summary>
        private string m_remark;

        public RemarkAttribute(string remark)
        {
            m_remark = remark;
        }

        /// <summary>
        /// 备注
        /// </summary>
		public string Remark
		{
			get { return m_remark; }
			set { m_remark = value; }
		}
		
		/// <summary>
		/// Finds the enum field named by the value. A value with no named member, or a member
		/// without a remark, gives an empty string.
		/// </summary>
		public static string GetEnumRemark( Enum val ){
			FieldInfo info = val.GetType().GetField( val.ToString() );
			if( info == null ){
				return string.Empty;
			}
			object[] attrs = info.GetCustomAttributes( typeof(RemarkAttribute),false );
			string desc = string.Empty;
			foreach( RemarkAttribute attr in attrs ){
				desc = attr.Remark;
			}
			return desc;
		}
    }
}
