/*
 * Field attribute that creates identifiers, either a fresh GUID alone or one joined to a prefix;
 * it also stores an optional default value.
 */
using System;

namespace DorviNex
{
	// Generate unique Id
	//
	// usage:
	// public string _id = "default-value";
	//
	[AttributeUsage(AttributeTargets.Field, Inherited=true)]
	public class AutoGenerateIdAttribute : Attribute
	{
		public readonly string prefix;
		public readonly string defaultValue;

		public AutoGenerateIdAttribute(string prefix = null, string defaultValue = null)
		{
			this.prefix = prefix;
			this.defaultValue = defaultValue;
		}

		public string GenerateId()
		{
			string idString = System.Guid.NewGuid().ToString();
			// A prefix of "lvl" gives "lvl-" followed by the GUID; a null prefix gives the bare
			// GUID.
			return prefix != null ? prefix + "-" + idString : idString;
		}
	}
}
