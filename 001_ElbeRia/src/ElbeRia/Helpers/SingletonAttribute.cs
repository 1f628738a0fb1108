namespace ElbeRia.Helpers
{
	/// <summary>
	/// A custom attribute that makes singleton classes easier to create.
	/// </summary>
	public class SingletonAttribute : System.Attribute
	{
		/// <summary>
		/// Constructor for the <see cref="SingletonAttribute"/> class.
		/// <param name="fileName">The name of the file that stores the singleton object.</param>
		/// </summary>
		public SingletonAttribute(string fileName)
		{
			FileName = fileName;
		}

		/// <summary>
		/// The name of the store file, such as "FBSettings.xml" or "FBContactsProvider.xml" on the
		/// model classes.
		/// </summary>
		private string fileName;

		/// <summary>
		/// Gets or sets the filename that the singleton class is stored by.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
	}
}
