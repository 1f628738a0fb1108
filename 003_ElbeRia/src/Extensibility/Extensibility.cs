/*
 * Declares the COM add-in connection contract IDTExtensibility2 and its two mode enums as
 * embedded, type-equivalent interop types, so the add-in can implement the host's lifecycle
 * callbacks. The host calls OnConnection when it loads the add-in, OnStartupComplete after its own
 * startup, OnAddInsUpdate when the add-in list changes, OnBeginShutdown before closing and
 * OnDisconnection on unload. The mode enums tell each callback why it was called. Every custom
 * argument is a SAFEARRAY of VARIANTs passed by reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The following code is an excerpt from Office - Runtime Callable Wrapper.

namespace Extensibility
{
	/// <summary>
	/// COM finds this interface by its IID, so the Guid must stay exactly as it is for the host to
	/// call into it.
	/// </summary>
	[Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744"), ComImport, TypeIdentifier]
	public interface IDTExtensibility2
	{
		/// <summary>
		/// Methods are called through vtable slots in declaration order and DispIds, so reordering
		/// or removing them breaks the contract.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void OnConnection([In][MarshalAs(UnmanagedType.IDispatch)] object Application, [In] ext_ConnectMode ConnectMode, [In][MarshalAs(UnmanagedType.IDispatch)] object AddInInst, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void OnDisconnection([In] ext_DisconnectMode RemoveMode, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void OnAddInsUpdate([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void OnStartupComplete([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void OnBeginShutdown([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
	}

	/// <summary>
	/// These numeric values are the ones the host passes, so they must not be renumbered.
	/// </summary>
	[Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4"), TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_DisconnectMode")]
	public enum ext_DisconnectMode
	{
		ext_dm_HostShutdown = 0,
		ext_dm_UserClosed = 1,
		ext_dm_UISetupComplete = 2,
		ext_dm_SolutionClosed = 3,
	}
	[Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4"), TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_ConnectMode")]
	public enum ext_ConnectMode
	{
		/// <summary>
		/// Startup means the add-in loaded with the host; AfterStartup means it was connected
		/// later, after the host was already running.
		/// </summary>
		ext_cm_AfterStartup = 0,
		ext_cm_Startup = 1,
		ext_cm_External = 2,
		ext_cm_CommandLine = 3,
		ext_cm_Solution = 4,
		ext_cm_UISetup = 5,
	}
}
