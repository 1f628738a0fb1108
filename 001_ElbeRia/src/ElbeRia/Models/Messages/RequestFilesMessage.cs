/*
 * Message type whose constructor sets a fixed transfer subject line.
 */
namespace ElbeRia.Models.Messages
{
	public class RequestFilesMessage : BaseMessage
	{
		public RequestFilesMessage()
		{
			Subject = "ElbeRia transfer";
		}
	}
}
