// Stand-in for the Outlook enums that the interop excerpt lacks (values as in Outlook's type
// library; only the members the code names). Linked as Compile items into 003 and 001.
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlBodyFormat
	{
		olFormatPlain = 1,
		olFormatHTML = 2
	}

	public enum OlAccountType
	{
		olExchange = 0,
		olImap = 1,
		olPop3 = 2,
		olOtherAccount = 5
	}

	public enum OlAddressEntryUserType
	{
		olExchangeUserAddressEntry = 0,
		olExchangeDistributionListAddressEntry = 1,
		olExchangeRemoteUserAddressEntry = 5
	}

	public enum OlDefaultFolders
	{
		olFolderContacts = 10
	}
}
