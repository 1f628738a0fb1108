using System;

namespace ElbeRia.Helpers
{
	/// <summary>
	/// Marks a type with the app data folder it uses. FolderName defaults to "ElbeRia" when only
	/// the location is given.
	/// </summary>
	class AppDataFolderAttribute : Attribute
	{
		public AppDataFolderLocation FolderLocation { get; set; }
		public string FolderName { get; set; }

		public AppDataFolderAttribute(AppDataFolderLocation folderLocation)
		{
			this.FolderName = "ElbeRia";
			this.FolderLocation = folderLocation;
		}

		public AppDataFolderAttribute(string folderName, AppDataFolderLocation folderLocation)
		{
			this.FolderName = folderName;
			this.FolderLocation = folderLocation;
		}
	} //class
} //ns
