/*
 * A marker attribute with no properties and no constructor arguments.
 */
using System;

namespace ElbeRia.Helpers
{
	class CryptoSerializableAttribute : Attribute
	{
		public CryptoSerializableAttribute()
		{
		}
	}
}
