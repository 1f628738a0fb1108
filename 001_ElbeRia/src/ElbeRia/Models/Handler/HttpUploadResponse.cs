/*
 * Data contract whose three strings bind to the Error, FileName and FileId members of a serialized
 * reply.
 */
using System.Runtime.Serialization;

namespace ElbeRia.Models.Handler
{
	[DataContract()]
	public class HttpUploadResponse
	{
		[DataMember(Name = "Error")]
		public string Error { get; set; }
		[DataMember(Name = "FileName")]
		public string FileName { get; set; }
		[DataMember(Name = "FileId")]
		public string FileId { get; set; }

		public HttpUploadResponse()
		{
		}
	}
}
