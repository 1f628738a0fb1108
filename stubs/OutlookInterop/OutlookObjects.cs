// Stand-in for the Outlook object model types that the interop excerpt
// (003_ElbeRia/src/Microsoft/Office/Interop/Outlook/Microsoft.Office.Interop.Outlook.cs) lacks.
// Linked as Compile items into 003 (ElbeRia.OutlookAddin.csproj) and 001 (ElbeRia.csproj).
// Only the members the add-in, its base-library stand-in and FBContactsProvider call are declared.
// The interfaces are dispatch-only, so each call is bound by member name through IDispatch and
// the members left out don't matter; the IIDs are those of Outlook's type library (the ones of
// Account, Accounts, ExchangeUser, ExchangeDistributionList and PropertyAccessor are to be checked
// against it on Windows). Outlook itself runs only on Windows: here these types only compile.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// new Application() starts or attaches to Outlook through the ApplicationClass coclass.
	/// </summary>
	[ComImport, Guid("00063001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(ApplicationClass))]
	public interface Application : ApplicationEvents_11_Event
	{
		NameSpace Session { [return: MarshalAs(UnmanagedType.Interface)] get; }

		Inspectors Inspectors { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[return: MarshalAs(UnmanagedType.Interface)]
		NameSpace GetNamespace([In][MarshalAs(UnmanagedType.BStr)] string Type);
	}

	[ComImport, Guid("0006F03A-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
	public class ApplicationClass
	{
	}

	[ComImport, Guid("00063002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface NameSpace
	{
		Accounts Accounts { [return: MarshalAs(UnmanagedType.Interface)] get; }

		AddressLists AddressLists { [return: MarshalAs(UnmanagedType.Interface)] get; }

		[return: MarshalAs(UnmanagedType.Interface)]
		Recipient CreateRecipient([In][MarshalAs(UnmanagedType.BStr)] string RecipientName);

		[return: MarshalAs(UnmanagedType.Interface)]
		AddressEntry GetAddressEntryFromID([In][MarshalAs(UnmanagedType.BStr)] string ID);

		[return: MarshalAs(UnmanagedType.Interface)]
		MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);

		[return: MarshalAs(UnmanagedType.Interface)]
		AddressList GetGlobalAddressList();
	}

	/// <summary>
	/// Close is raised when the window closes; the wrapper kept for it is dropped then.
	/// </summary>
	[ComImport, Guid("00063005-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Inspector : InspectorEvents_10_Event
	{
		object CurrentItem { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
	}

	[ComImport, Guid("00063008-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Inspectors : InspectorsEvents_Event
	{
	}

	[ComImport, Guid("00063034-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface MailItem
	{
		Attachments Attachments { [return: MarshalAs(UnmanagedType.Interface)] get; }

		string Body { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		OlBodyFormat BodyFormat { get; set; }

		Inspector GetInspector { [return: MarshalAs(UnmanagedType.Interface)] get; }

		string HTMLBody { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		PropertyAccessor PropertyAccessor { [return: MarshalAs(UnmanagedType.Interface)] get; }

		Recipients Recipients { [return: MarshalAs(UnmanagedType.Interface)] get; }

		string SenderEmailAddress { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string SenderEmailType { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string SenderName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		Account SendUsingAccount { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }

		string Subject { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}

	[ComImport, Guid("00063045-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Recipient
	{
		string Address { [return: MarshalAs(UnmanagedType.BStr)] get; }

		AddressEntry AddressEntry { [return: MarshalAs(UnmanagedType.Interface)] get; }

		string EntryID { [return: MarshalAs(UnmanagedType.BStr)] get; }

		bool Resolve();
	}

	/// <summary>
	/// foreach walks the recipients through the COM enumerator.
	/// </summary>
	[ComImport, Guid("0006303B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Recipients : IEnumerable
	{
	}

	[ComImport, Guid("00063043-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Account
	{
		OlAccountType AccountType { get; }

		string DisplayName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string SmtpAddress { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string UserName { [return: MarshalAs(UnmanagedType.BStr)] get; }
	}

	[ComImport, Guid("000630C4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Accounts : IEnumerable
	{
	}

	[ComImport, Guid("00063048-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface AddressLists : IEnumerable
	{
	}

	/// <summary>
	/// Outlook collections are 1-based: valid indexes run from 1 to Count.
	/// </summary>
	[ComImport, Guid("0006304A-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface AddressEntries : IEnumerable
	{
		int Count { get; }

		[DispId(0)]
		AddressEntry this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	[ComImport, Guid("000630B4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ExchangeUser
	{
		string Alias { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string FirstName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string LastName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string PrimarySmtpAddress { [return: MarshalAs(UnmanagedType.BStr)] get; }
	}

	[ComImport, Guid("000630B5-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ExchangeDistributionList
	{
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string PrimarySmtpAddress { [return: MarshalAs(UnmanagedType.BStr)] get; }
	}

	/// <summary>
	/// SchemaName is a MAPI property URL such as "http://schemas.microsoft.com/mapi/proptag/0x39FE001E".
	/// </summary>
	[ComImport, Guid("0006302D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface PropertyAccessor
	{
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetProperty([In][MarshalAs(UnmanagedType.BStr)] string SchemaName);

		[return: MarshalAs(UnmanagedType.BStr)]
		string BinaryToString([In][MarshalAs(UnmanagedType.Struct)] object Value);
	}

	[ComImport, Guid("00063006-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface MAPIFolder
	{
		Items Items { [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	/// <summary>
	/// 1-based like the other collections; an item may be of any kind the folder holds.
	/// </summary>
	[ComImport, Guid("00063041-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Items : IEnumerable
	{
		int Count { get; }

		[DispId(0)]
		object this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
	}

	[ComImport, Guid("00063021-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ContactItem
	{
		string Email1Address { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string Email1AddressType { [return: MarshalAs(UnmanagedType.BStr)] get; }

		string FullName { [return: MarshalAs(UnmanagedType.BStr)] get; }
	}
}
