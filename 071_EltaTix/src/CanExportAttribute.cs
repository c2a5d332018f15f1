/*
 * A sealed attribute with no members, usable only as a marker.
 */
using System;

namespace EltaTix
{
	public sealed class CanExportAttribute : Attribute
	{
		public CanExportAttribute()
		{
		}
	}
}
