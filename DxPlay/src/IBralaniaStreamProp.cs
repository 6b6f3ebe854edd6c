/*
 * Declares a COM interface for a native object's stream settings: URL, SRTP enable flag and key,
 * G711 mode and TCP enable, each exposed as a Get/Set pair.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DxPlay {
	[ComImport, Guid("F1270B8A-C39B-4643-9314-8FF83CC04D92"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBralaniaStreamProp {
		/// <summary>
		/// Strings cross as ANSI text, and the caller passes a StringBuilder whose capacity covers
		/// size, the same as with GetSRTPKey.
		/// </summary>
		[PreserveSig]
		void GetStreamURL([Out, MarshalAs( UnmanagedType.LPStr )] StringBuilder url, [In] int size );
		[PreserveSig]
		void SetStreamURL([Out, MarshalAs( UnmanagedType.LPStr )] String url);

		[PreserveSig]
		void GetSRTPEnabled( out int enabled );
		[PreserveSig]
		void SetSRTPEnabled( [In] int enabled );
		[PreserveSig]
		void GetSRTPKey([Out, MarshalAs( UnmanagedType.LPStr )] StringBuilder key, [In] int size );
		[PreserveSig]
		void SetSRTPKey([Out, MarshalAs( UnmanagedType.LPStr )] String key );
		[PreserveSig]
		void GetG711Mode( out int mode );
		[PreserveSig]
		void SetG711Mode( [In] int mode );
		[PreserveSig]
		void GetTCPEnabled( out int enabled );
		[PreserveSig]
		void SetTCPEnabled( [In] int enabled );
	}
}
