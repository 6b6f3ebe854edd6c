/*
 * Declares a COM interface for a native object's enable flag, separate flag and per-channel
 * volume.
 */
using System;
using System.Runtime.InteropServices;

namespace DxPlay {
	[ComImport, Guid("3FB0116F-52EE-4286-BF3A-65C0055EAA45"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDCAmplify {
		/// <summary>
		/// PreserveSig with a void return discards the native result, so a failed call raises no
		/// exception.
		/// </summary>
		[PreserveSig]
		void get_Enabled(out bool aEnabled);
		[PreserveSig]
		void set_Enabled([In] bool aEnabled );

		[PreserveSig]
		void get_Seperate(out bool aSeperate );
		[PreserveSig]
		void set_Seperate([In] bool aSeperate );

		[PreserveSig]
		void get_Volume([In] byte aChannel, out int aVolume );
		[PreserveSig]
		void set_Volume([In] byte aChannel, [In] int aVolume );
	}
}
