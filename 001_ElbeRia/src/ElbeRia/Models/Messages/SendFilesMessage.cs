/*
 * Message type whose constructor sets the same fixed transfer subject line.
 */
namespace ElbeRia.Models.Messages
{
	public class SendFilesMessage : BaseMessage
	{
		public SendFilesMessage()
		{
			Subject = "ElbeRia transfer";
		}
	}
}
