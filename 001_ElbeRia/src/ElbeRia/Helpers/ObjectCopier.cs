using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElbeRia.Helpers
{
	public static class ObjectCopier
	{
		/// <summary>
		///     Perform a deep Copy of the object.
		/// </summary>
		public static T Clone<T>(T source)
		{
			// Checks the static type T, not the runtime type of source. This runs before the null
			// check, so a null of a non-serializable T still throws.
			if (!typeof (T).IsSerializable)
			{
				throw new ArgumentException("The type must be serializable.", "source");
			}

			// Don't serialize a null object, simply return the default for that object
			if (ReferenceEquals(source, null))
			{
				return default(T);
			}

			IFormatter formatter = new BinaryFormatter();
			Stream stream = new MemoryStream();
			using (stream)
			{
				formatter.Serialize(stream, source);
				// Serialize leaves the stream at its end, so it has to be rewound before reading
				// back.
				stream.Seek(0, SeekOrigin.Begin);
				return (T)formatter.Deserialize(stream);
			}
		}
	}
}
