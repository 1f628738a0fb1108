using System.Runtime.InteropServices;

namespace ElbeRia.OutlookAddin
{
	/// <summary>
	/// ComVisible(false) keeps this type out of the add-in's COM registration.
	/// </summary>
	[ComVisible(false)]
	public class AttachInfo
	{
		public bool IsFileSelected { get; set; }

		public string FileName { get; set; }

		public long FileSize { get; set; }

		public bool IsBigFile { get; set; }

		public string FullName { get; set; }
	}
}
