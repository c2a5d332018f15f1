/*
 * Holds the element type and array/list flags for a type being mapped to JSON; an unset element
 * type reads back as JsonData.
 */
using System;
using LitJson;

namespace PriviZo.ActionComponent
{
	internal struct ArrayMetadata
	{
		private Type element_type;
		private bool is_array;
		private bool is_list;

		public Type ElementType {
			get {
				if (element_type == null)
					return typeof (JsonData);

				return element_type;
			}

			set { element_type = value; }
		}

		public bool IsArray {
			get { return is_array; }
			set { is_array = value; }
		}

		public bool IsList {
			get { return is_list; }
			set { is_list = value; }
		}
	}
}
