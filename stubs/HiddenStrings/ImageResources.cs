// Stand-in for the add-in's hidden image resources (ImageResources.bg): a ResourceManager with
// nothing in it, so Ribbon_LoadImage gives null (the ribbon XML names no images). Linked as a
// Compile item into 003.
using System.Resources;

namespace ElbeRia.OutlookAddin
{
	internal static class ImageResources
	{
		private static readonly ResourceManager resources = new EmptyResourceManager();

		public static ResourceManager bg()
		{
			return resources;
		}

		private sealed class EmptyResourceManager : ResourceManager
		{
			public override object GetObject(string name)
			{
				return null;
			}

			public override object GetObject(string name, System.Globalization.CultureInfo culture)
			{
				return null;
			}
		}
	}
}
