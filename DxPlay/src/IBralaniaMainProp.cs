/*
 * Declares a COM interface for reading and writing a native object's channel and output settings:
 * enable flag, mask, directory and sequence number, each behind a Get/Set pair.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DxPlay {
	[ComImport, Guid("CEB94755-2852-4b7f-9B3A-EED39AFF4D6D"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBralaniaMainProp {
		[PreserveSig]
		void GetChannel( out int source );
		[PreserveSig]
		void SetChannel( [In] int source );

		[PreserveSig]
		void GetOutputEnable( out int enabled );
		[PreserveSig]
		void SetOutputEnable( [In] int enabled );
		[PreserveSig]
		void GetOutputMask( out int mask );
		[PreserveSig]
		void SetOutputMask( [In] int mask );

		/// <summary>
		/// The caller allocates dir with at least size characters of capacity, and the text is
		/// marshalled as an ANSI string.
		/// </summary>
		[PreserveSig]
		void GetOutputDir( [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder dir, [In] int size );
		[PreserveSig]
		void SetOutputDir( [Out, MarshalAs(UnmanagedType.LPStr)] String dir );
		[PreserveSig]
		void GetOutputSeq( out int seq );
		[PreserveSig]
		void SetOutputSeq( [In] int seq );
	}
}
