using System.Collections.Generic;
using System.ServiceModel;

namespace ElbeRia.Integration
{
	/// <summary>
	/// The service the Outlook add-in calls over a named pipe; OutlookIntegration implements it in
	/// the program, and the add-in compiles this file too for its channel.
	/// </summary>
	[ServiceContract]
	public interface IOutlookIntegration
	{
		[OperationContract]
		string AddUploadItem(string subject, string sender, string recipientsString, List<string> files);

		[OperationContract]
		string RequestFiles(string subject, string sender, List<string> requestFrom);

		[OperationContract]
		void CheckConnection();
	}
}
