/*
 * Declares the part of the Outlook object model the add-in uses (attachments, address entries and
 * an address list) plus the ItemSend event delegate, as embedded type-equivalent types. Only some
 * members of each interface are declared. The _VtblGap methods fill the vtable slots of the
 * skipped members, so each declared member sits at the same slot as in the real interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;

// The following code is an excerpt from Office - Runtime Callable Wrapper.

namespace Microsoft.Office.Interop.Outlook
{
	[Guid("00063007-0000-0000-C000-000000000046"), ComImport, TypeIdentifier]
	public interface Attachment
	{
		/// <summary>
		/// Fills the four vtable slots ahead of DisplayName; changing a gap's size shifts every
		/// later member, and calls would then reach the wrong COM method.
		/// </summary>
		[SpecialName]
		void _VtblGap1_4();

		[DispId(12289)]
		string DisplayName
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(12289)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall), DispId(12289)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[DispId(14084)]
		string FileName
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(14084)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[SpecialName]
		void _VtblGap2_7();

		/// <summary>
		/// SaveAsFile writes the attachment's content to the given full path.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(104)]
		void SaveAsFile([In][MarshalAs(UnmanagedType.BStr)] string Path);

		[SpecialName]
		void _VtblGap3_1();

		/// <summary>
		/// Size is an int, while AttachInfo keeps FileSize as a long, so copying it across widens
		/// the value.
		/// </summary>
		[DispId(64489)]
		int Size
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(64489)]
			get;
		}

	}

	[Guid("0006303C-0000-0000-C000-000000000046"), TypeIdentifier, ComImport]
	public interface Attachments : IEnumerable
	{
		[SpecialName]
		void _VtblGap1_4();

		[DispId(80)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(80)]
			get;
		}

		/// <summary>
		/// The index travels as a VARIANT; Outlook collections are indexed from 1, so the first
		/// attachment is this[1] and the last is this[Count].
		/// </summary>
		[DispId(0)]
		Attachment this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Source is usually a file path; the optional Type, Position and DisplayName arguments can
		/// be left out.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
		Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [Optional][MarshalAs(UnmanagedType.Struct), In] object Type, [Optional][MarshalAs(UnmanagedType.Struct), In] object Position, [Optional][MarshalAs(UnmanagedType.Struct), In] object DisplayName);

		/// <summary>
		/// Removing shifts the later attachments down by one, so loops that remove items should run
		/// from Count down to 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(84)]
		void Remove([In] int Index);
	}

	[Guid("0006304B-0000-0000-C000-000000000046"), TypeIdentifier, ComImport]
	public interface AddressEntry
	{
		[SpecialName]
		void _VtblGap1_4();

		[DispId(12291)]
		string Address
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(12291)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall), DispId(12291)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[SpecialName]
		void _VtblGap2_16();

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(64241)]
		ExchangeUser GetExchangeUser();

		/// <summary>
		/// The user type tells whether GetExchangeUser or GetExchangeDistributionList applies to
		/// this entry; the other one returns null.
		/// </summary>
		[DispId(64242)]
		OlAddressEntryUserType AddressEntryUserType
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(64242)]
			get;
		}

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(64243)]
		ExchangeDistributionList GetExchangeDistributionList();

		/// <summary>
		/// PropertyAccessor reads MAPI properties that the declared members do not expose.
		/// </summary>
		[DispId(64253)]
		PropertyAccessor PropertyAccessor
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(64253)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

	}

	[Guid("00063049-0000-0000-C000-000000000046"), TypeIdentifier, ComImport]
	public interface AddressList
	{
		[SpecialName]
		void _VtblGap1_4();

		[DispId(256)]
		AddressEntries AddressEntries
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(256)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

	}

	/// <summary>
	/// Outlook raises ItemSend before a message leaves; setting Cancel to true stops the send.
	/// </summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_ItemSendEventHandler")]
	public delegate void ApplicationEvents_11_ItemSendEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object Item, [In][Out] ref bool Cancel);
}
