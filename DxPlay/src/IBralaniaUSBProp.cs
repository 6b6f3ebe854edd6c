/*
 * Declares a COM interface for a native object's encoding settings: format, frame rate, H264 and
 * MJPEG sizes, H264 bitrate, OSD, header appending and audio parameters. Integer codes pass
 * straight through, so their meaning is set by the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace DxPlay {
	/// <summary>
	/// Because the interface derives from IUnknown, methods bind to vtable slots in declaration
	/// order, so members must not be reordered or inserted.
	/// </summary>
	[ComImport, Guid("FD54DC0A-6E47-4915-AC95-E844D99CC95F"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBralaniaUSBProp {
		[PreserveSig]
		void GetEncodeFormat( out int enc_fmt );
		[PreserveSig]
		void SetEncodeFormat( [In] int enc_fmt );

		[PreserveSig]
		void GetFrameRate( out int rate );
		[PreserveSig]
		void SetFrameRate( [In] int rate );

		[PreserveSig]
		void GetH264Size( out int h264_size );
		[PreserveSig]
		void SetH264Size( [In] int h264_size );

		[PreserveSig]
		void GetMJPEGSize( out int mjpeg_size );
		[PreserveSig]
		void SetMJPEGSize( [In] int mjpeg_size );

		[PreserveSig]
		void GetH264Bitrate( out int bitrate );
		[PreserveSig]
		void SetH264Bitrate( [In] int bitrate );

		[PreserveSig]
		void GetOSD( out int osd );
		[PreserveSig]
		void SetOSD( [In] int osd );
		[PreserveSig]
		void GetOSDDefault( out int def );
		[PreserveSig]
		void SetOSDDefault( [In] int def );

		[PreserveSig]
		void GetAppendHeader( out int append );
		[PreserveSig]
		void SetAppendHeader( [In] int append );

		[PreserveSig]
		void GetAudioParam( out int enc_type, out int sample_rate, out int channel_num );
		[PreserveSig]
		void SetAudioParam( [In] int enc_type, [In] int sample_rate, [In] int channel_num );
	}
}
