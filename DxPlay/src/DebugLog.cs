/*
 * Writes timestamped debug entries to a text file in a subfolder of the temp directory.
 * generateLogFile builds the file name and creates the file; the other writers reuse that stored
 * name, so it must run first, and generateLog recreates the file if it has vanished. Each write
 * opens, appends to and closes the file while holding an unnamed mutex, so entries from different
 * threads of this process do not interleave. The two generateLogOf helpers format settings into
 * one multi-line string and pass it to generateLog under a fixed title.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using DirectShowLib;

namespace DxPlay
{
	public static class DebugLog
	{
		#region Writing Debug Log
		/// <summary>
		/// Unnamed, so it orders only threads of this process; generateLog also takes thisLock
		/// inside it, while closeLogFile takes only the mutex.
		/// </summary>
		private static Mutex mut = new Mutex();
		private static object thisLock = new object();

		private static StreamWriter debugLog;
		/// <summary>
		/// hh together with tt gives a 12-hour clock, so a stamp ends like (02:05:09 PM): before
		/// the message.
		/// </summary>
		private static string timePatt = "yyyy-MM-dd(hh:mm:ss tt): ";
		
		/// <summary>
		/// Size cap in bytes; once the file reaches it, generateLog drops further entries without
		/// starting a new file.
		/// </summary>
		private static long maxLogSize = 50000000;
		private static string fileName;
		/// <summary>
		/// Second resolution, with no leading zeros on month or day; a call at 2:05:09 PM gives a
		/// name ending in _02_05_09_PM.log.
		/// </summary>
		private static string fileNamePatt = "yyyy_M_d_hh_mm_ss_tt";

		private static string filePath = System.IO.Path.GetTempPath() + "Calranex\\";

		/// <summary>
        /// Create debug log file
        /// </summary>
		public static void generateLogFile()
		{
			fileName = filePath + "video_" + DateTime.Now.ToString(fileNamePatt) + ".log";

			if (! Directory.Exists(filePath))
			{
				Directory.CreateDirectory(filePath);
			}
		
			// Two calls in the same second produce the same name; the older file is deleted so the
			// new log starts with only its header line.
			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}
			
			string timeCurrent = DateTime.Now.ToString(timePatt);
			
			// Append mode; because the file was just removed or never existed, this creates it.
			using (StreamWriter sw = new StreamWriter(fileName, true))
			{
				sw.WriteLine(timeCurrent + "Debug File: Create debug file");
			}
		}
		
		/// <summary>
        /// Close debug log
        /// </summary>
		public static void closeLogFile()
		{
			// Takes the same mutex as generateLog so this closing line cannot land inside another
			// entry; the file stays on disk and later entries still append to it.
			mut.WaitOne();
			try
			{
				string timeCurrent = DateTime.Now.ToString(timePatt);
				
				using (StreamWriter sw = new StreamWriter(fileName, true))
				{
					sw.WriteLine(timeCurrent + "Debug File: Close debug file");
				}
			}
			finally
			{
				mut.ReleaseMutex();
			}
		}

        /// <summary>
        /// Generate debug log
        /// </summary>
        /// <param name="title">Title of log entry</param>
        /// <param name="content">Detail of the error message</param>
	    public static void generateLog(string title, string content)
		{
			mut.WaitOne();
			try
			{
				lock (thisLock)
				{
					FileInfo fileInfo = new FileInfo(fileName);
					// fileName must already be set by generateLogFile, since FileInfo rejects a
					// null path; a deleted file is replaced by a new one under a fresh timestamped
					// name.
					if (!fileInfo.Exists)
					{
						generateLogFile();
						fileInfo = new FileInfo(fileName);
					}
				
					// An entry is skipped silently when the file is held open elsewhere or has
					// reached maxLogSize.
					if(fileInfo != null && !IsFileLocked(fileInfo) && fileInfo.Length < maxLogSize)
					{
						string timeCurrent = DateTime.Now.ToString(timePatt);
						using (StreamWriter sw = new StreamWriter(fileName, true))
						{
							sw.WriteLine(timeCurrent + title + ": " + content);
						}
					}
				}
			}
			finally
			{
				mut.ReleaseMutex();
			}
		}
		#endregion

		/// <summary>
		/// Tries an exclusive read-write open; any IOException, such as a sharing violation from
		/// another process, counts as locked. The probe handle is closed in finally so it does not
		/// block the append that follows.
		/// </summary>
		private static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }


        /// <summary>
        /// Generate log of streaming settings
        /// </summary>
        /// <param name="viewerSetting"></param>
        /// <param name="streamChannel"></param>
        public static void generateLogOfStreamingSettings(Repository.ViewerSetting viewerSetting, Repository.StreamingChannel streamChannel)
        {
            // Stays empty when viewerSetting is null, so only the title and a colon are logged.
            var result = "";
            if(viewerSetting != null)
            {
                result += "\n\tIP:" + viewerSetting.IP + ",\t";
                result += "\tVersion:" + viewerSetting.Version + ",\t";
                result += "\tSessionID:" + viewerSetting.SessionID + ",\t";
                // The enum is cast to int, so its numeric value is logged rather than its name.
                result += "\tVideoSourceType:" + (int)viewerSetting.VideoSourceType + "\n";

                // The channel lines are read from the streamChannel argument whenever
                // viewerSetting carries stream settings.
                if(viewerSetting.StreamSettings != null)
                {
                    result += "\tChannelID:" + streamChannel.ChannelID + ",\n";
                    result += "\tChannelName:" + streamChannel.ChannelName + ",\n";
                    result += "\tRtspPortNo:" + streamChannel.RtspPortNo + ",\n";
                    result += "\tVideoResolutionWidth:" + streamChannel.VideoResolutionWidth + ",\n";
                    result += "\tVideoResolutionHeight:" + streamChannel.VideoResolutionHeight + ",\n";
                    result += "\tMaxFrameRate:" + streamChannel.MaxFrameRate + ",\n";
                    result += "\tSecurityEnabled:" + streamChannel.SecurityEnabled + ",\n";
                    result += "\tAudioCompressionType:" + streamChannel.AudioCompressionType + ",\n";
                    result += "\tAudioSamplingRate:" + streamChannel.AudioSamplingRate + ",\n";
                    result += "\tConstantBitRate:" + streamChannel.ConstantBitRate;
                }
                else
                {
                    result += "\tThere are no streaming settings";
                }
            }

            generateLog("Log of streaming setting", result);
        }


        /// <summary>
        /// Log the viewer settings
        /// </summary>
        /// <param name="info"></param>
        /// <param name="result"></param>
        /// <param name="baseFilter"></param>
        public static void generateLogOfViewerSettings(string info, string result, IBaseFilter baseFilter)
        {
            var resultMsg = "";

            int channel = 0;

            // Buffers for the string getters; their capacity of 512 is passed as the length the
            // filter may fill.
            StringBuilder streamURL = new StringBuilder(512);
            int SRTPEnabled = 0;
            StringBuilder SRTPKey = new StringBuilder(512);
            int G711Mode = 0;
            int framRate = 0;
            int MJPEGSize = 0;
            int H264Size = 0;
            int H264Bitrate = 0;
            int encodeFormat = 0;

            try
            {
                resultMsg += "\n\tInfo:" + info + ", hr:" + result + ",\n";
                if(baseFilter != null)
                {
                    // Each as cast queries the filter for one property interface; if any of the
                    // three is missing, the method returns before generateLog, so nothing is
                    // written.
                    IBralaniaMainProp bralaniaMain = baseFilter as IBralaniaMainProp;
                    IBralaniaUSBProp bralaniaUsb = baseFilter as IBralaniaUSBProp;
                    IBralaniaStreamProp bralaniaStream = baseFilter as IBralaniaStreamProp;

                    if (bralaniaMain == null || bralaniaUsb == null || bralaniaStream == null)
                        return;

                    bralaniaMain.GetChannel(out channel);
                    resultMsg += "\tSource:" + channel + ",\n";
                    bralaniaStream.GetStreamURL(streamURL, streamURL.Capacity);
                    resultMsg += "\tStreamULR:" + streamURL + ",\n";
                    bralaniaStream.GetSRTPEnabled(out SRTPEnabled);
                    resultMsg += "\tSRTPEnabled:" + SRTPEnabled + ",\n";
                    bralaniaStream.GetSRTPKey(SRTPKey, SRTPKey.Capacity);
                    // Only whether a key exists is logged: four asterisks when non-empty, blank
                    // otherwise.
                    resultMsg += "\tSRTPKey:" + (SRTPKey.Length > 0 ? "****" : "") + ",\n";
                    bralaniaStream.GetG711Mode(out G711Mode);
                    resultMsg += "\tG711Mode:" + G711Mode + ",\n";
                    bralaniaUsb.GetFrameRate(out framRate);
                    resultMsg += "\tFrameRate:" + framRate + ",\n";
                    bralaniaUsb.GetMJPEGSize(out MJPEGSize);
                    resultMsg += "\tMJPEGSize:" + MJPEGSize + ",\n";
                    bralaniaUsb.GetH264Size(out H264Size);
                    resultMsg += "\tH264Size:" + H264Size + ",\n";
                    bralaniaUsb.GetH264Bitrate(out H264Bitrate);
                    resultMsg += "\tH264Bitrate:" + H264Bitrate + ",\n";
                    bralaniaUsb.GetEncodeFormat(out encodeFormat);
                    resultMsg += "\tEncodeFormat:" + encodeFormat;
                }
            }
            catch
            {
                // An exception from any getter keeps the fields gathered so far and adds this
                // note; the entry is still logged.
                resultMsg += "\tFailed to get viewer settings";
            }
            
            generateLog("Log of viewer settings", resultMsg);
        }
    }
}
