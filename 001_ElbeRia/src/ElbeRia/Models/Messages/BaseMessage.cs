namespace ElbeRia.Models.Messages
{
	/// <summary>
	/// What the send and request messages share: the subject.
	/// </summary>
	public class BaseMessage
	{
		public string Subject { get; set; }
	}
}
