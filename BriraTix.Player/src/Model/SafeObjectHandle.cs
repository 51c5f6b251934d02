/*
 * Wraps native handles so that releasing them calls NativeMethods.CloseHandle. The base class
 * treats 0 and -1 as invalid and skips the release for them, and also when ownsHandle is false.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Security.Permissions;

namespace BriraTix.Player.Model
{
  [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
  internal sealed class SafeObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Parameterless constructor lets P/Invoke marshaling create the wrapper for a returned
		/// handle, which it then owns.
		/// </summary>
		private SafeObjectHandle() : base(ownsHandle: true)
		{
		}

		internal SafeObjectHandle(IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
		{
			SetHandle(preexistingHandle);
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.CloseHandle(handle);
		}
	}

    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
    internal sealed class SafeProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private SafeProcessHandle() : base(ownsHandle: true)
		{
		}

		internal SafeProcessHandle(IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
		{
			SetHandle(preexistingHandle);
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.CloseHandle(handle);
		}
	}
}
