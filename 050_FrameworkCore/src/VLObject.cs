using UnityEngine;
using FrameworkCore.Attribute;

namespace FrameworkCore
{
	public class VLObject:MonoBehaviour
	{
		/// <summary>
		/// Only this field carries VLSerializeField; GUID just reads and writes it.
		/// </summary>
		[VLSerializeField]
		public string guid = string.Empty;
		
		public virtual string GUID
		{
			get { return guid; }
			set { guid = value; }
		}
	}
}
