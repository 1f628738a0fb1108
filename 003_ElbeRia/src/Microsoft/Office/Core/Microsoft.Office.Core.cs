/*
 * Declares the Office ribbon COM interfaces as embedded type-equivalent types. The host calls
 * GetCustomUI with a ribbon ID to get the ribbon XML, passes an IRibbonControl with its Id,
 * Context and Tag to each callback, and hands back an IRibbonUI whose Invalidate makes the ribbon
 * query its callbacks again.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

// The following code is an excerpt from Office - Runtime Callable Wrapper.

namespace Microsoft.Office.Core
{
	[Guid("000C0395-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface IRibbonControl
	{
		[DispId(1)]
		string Id
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(1)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(2)]
		object Context
		{
			// Context is marshalled as IDispatch and must be cast to a concrete host type before
			// use.
			[MethodImpl(MethodImplOptions.InternalCall), DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}

		[DispId(3)]
		string Tag
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(3)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

	}

	[Guid("000C0396-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface IRibbonExtensibility
	{
		/// <summary>
		/// An empty or null return for a ribbon ID means no custom UI is added to that ribbon.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		string GetCustomUI([In][MarshalAs(UnmanagedType.BStr)] string RibbonID);
	}

	[Guid("000C03A7-0000-0000-C000-000000000046"), ComImport, TypeIdentifier]
	public interface IRibbonUI
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void Invalidate();
	}

}
