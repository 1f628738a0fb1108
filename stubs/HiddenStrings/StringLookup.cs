// Stand-in for the add-in's hidden-string runtime (StringLookup.cv), whose strings are kept
// encoded. It decodes nothing: it returns the id's digits. Linked as a Compile item into 003.
using System;
using System.Globalization;

namespace ElbeRia.OutlookAddin
{
	internal static class StringLookup
	{
		public static string cv(int id)
		{
			return Math.Abs((long)id).ToString(CultureInfo.InvariantCulture);
		}
	}
}
