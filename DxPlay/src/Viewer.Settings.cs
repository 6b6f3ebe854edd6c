/*
 * Configures and drives a video viewer control. It takes connection and stream parameters, picks
 * one of two stream channels, builds the RTSP URL, stops and disposes the current playback and
 * starts it again with the new settings. The shared m_viewerSetting object carries the state
 * between these steps, and most player operations are skipped while m_play is null. The sizing,
 * fullscreen and ffdshow resize methods adjust both this control and m_videoDockedContorl. Early
 * exits from stream setup signal m_restartVideoWaitHandle, which a background loop turns into a
 * restart request flag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using DxPlay.Business;
using DxPlay.Repository;

namespace DxPlay
{
    /// <summary>
    /// Summary description for Viewer.
    /// </summary>
    public partial class Viewer : System.Windows.Forms.UserControl, IObjectSafety
    {
        /// <summary>
        /// Reads the amplify level from the current user's registry as a string and parses it as an
        /// integer. Any failure on the way, such as a missing subkey (OpenSubKey returns null), a
        /// missing value or a non-numeric string, lands in the catch and uses
        /// defaultAudioAmplifyLevel instead.
        /// </summary>
        public void loadAudioAmplifyLevel(ViewerSetting viewerSetting)
        {
            try
            {
                Microsoft.Win32.RegistryKey regkey;
                regkey = Microsoft.Win32.Registry.CurrentUser;
                regkey = regkey.OpenSubKey("Software\\Calranex\\Anegada\\", true);
                viewerSetting.AudioAmplifyLevel = int.Parse((string)regkey.GetValue("AmplifyLevel"));
            }
            catch
            {
                viewerSetting.AudioAmplifyLevel = defaultAudioAmplifyLevel;
            }
        }
        /// <summary>
        /// Forwards the volume to the player once for each stream channel whose audio flag is "1",
        /// gated by the numeric value of the current source type. Values up to 2 check channel 0
        /// and values up to 4 check channel 1, so a low source type with both channels enabled
        /// calls setVolume twice with the same value.
        /// </summary>
        private void _setVolume(int value)
        {
            if ((int)m_viewerSetting.VideoSourceType <= 2
                && m_viewerSetting.StreamSettings.Channel[0].AudioEnabled == "1" && m_play != null)
            {
                m_play.setVolume(value);
            }
            if ((int)m_viewerSetting.VideoSourceType <= 4
                && m_viewerSetting.StreamSettings.Channel[1].AudioEnabled == "1" && m_play != null)
            {
                m_play.setVolume(value);
            }
        }
        /// <summary>
        /// Stores the pan value as a decimal string in the PTZ data. When no player exists, the
        /// value is dropped and not kept for later.
        /// </summary>
        public void setPanVaule(int value)
        {
            if (m_play != null)
            {
                m_viewerSetting.PTZDatas.Pan = "" + value;
            }

        }
        /// <summary>
        /// Works like the pan setter: the tilt value is kept as a string and recorded only while a
        /// player exists.
        /// </summary>
        public void setTiltValue(int value)
        {
            if (m_play != null)
            {
                m_viewerSetting.PTZDatas.Tilt = "" + value;
            }
           
        }
        /// <summary>
        /// Fullscreen is refused while zoom or pan-tilt mode is active, and it needs both a viewer
        /// setting and a player. If any of these conditions fails, the call returns without
        /// changing any state.
        /// </summary>
        public void setFullScreen()
        {
            if (m_viewerSetting == null)
            {
                return;
            }

            if (m_viewerSetting.IsZoom || m_viewerSetting.IsPanTilt)
            {
                return;
            }

            if (m_play != null)
            {
                // The player flags are set and the drawing target is switched before the window is
                // built. The joystick flag copies isStopRequestSend as it is at this moment, and
                // this method does not update it later.
                m_viewerSetting.IsFullscreen = true;
                m_play.isFullScreen = true;
                m_play.isJoysticrunning = this.isStopRequestSend;
                m_play.isImageSent = false;
                m_play.setDrawingtoVideo();
               
                m_fullWindow = new FullscreenWindow(m_viewerSetting, this, m_play, m_configuration);
                if (m_fullWindow == null)
                {
                    return;
                }

                // The player is handed the window and the viewer setting before the window is
                // shown.
                m_play.fullScreen(m_fullWindow, m_viewerSetting);
                m_fullWindow.Show();
            }
            return;
        }

        /// <summary>
        /// Reverses setFullScreen's player flags, clearing the joystick flag unconditionally, and
        /// then lets the player leave fullscreen. The window reference is only dropped here, not
        /// closed. Without a player nothing changes, including IsFullscreen.
        /// </summary>
        public void disableFullscreen()
        {

            if (m_play != null)
            {
                m_play.isFullScreen = false;
                m_play.isJoysticrunning = false;
                m_play.isImageSent = false;
                m_play.setDrawingtoVideo();

                m_viewerSetting.IsFullscreen = false;                
                m_play.disableFullScreen();
                m_fullWindow = null;
            }
            return;
        }

        /// <summary>
        /// Polls the player's dewarp status on each tick. While the status is 0 it asks again. On
        /// the first nonzero value the timer stops, so the follow-up steps run only once.
        /// </summary>
        protected void dTimer_Tick(object sender, EventArgs e)
        {
            if (m_play != null)
            {
                if (m_play.dewarpStatus == 0)
                {
                    // restart dewarp
                    m_play.getDewarpConfigureStatus();
                }
                else
                {
                    this.dTimer.Stop();
                    // After the timer stops, three steps run in this order: resizing is enabled
                    // with the fisheye flag, the ffdshow instance is refreshed, and the fisheye
                    // size rule is applied.
                    m_play.enableFFDRegResizeing(true, m_configuration.IsFishEyeCamera, m_viewerSetting);
                    setFFDShowInstance();
                    setVideoViewerSettings();
                }
            }
            return;
        }

        /// <summary>
        /// Applies a fixed 720 by 720 default size only for a fisheye camera whose current stream
        /// reports equal width and height. Any other camera or resolution leaves the size
        /// unchanged.
        /// </summary>
        public void setVideoViewerSettings()
        {
            if (m_play != null)
            {
                if (m_configuration.IsFishEyeCamera)
                {
                    if (currentStream.VideoResolutionWidth == currentStream.VideoResolutionHeight)
                    {
                        setCustomSize(720, 720);
                    }
                }
            }

        }


        /// <summary>
        /// Configures ffdshow resizing for the active filter. With isResize true the filter is
        /// switched to manual resize (resizeX 1, mode 0), and for a square request the output size
        /// is written with each side capped at 720: 1080x1080 becomes 720x720, while 480x480 is
        /// written as is. With isResize false the filter returns to free resize (resizeX 0, mode
        /// 1).
        /// </summary>
        public void setVideo(int RWidth, int RHeight, bool isResize)
        {
            int resizeX = 0;
            int resizeMode = 1;
            bool FF_isResierzeable = false;
            
            try
            {
                // The returned instance is kept in the ffd field, so later calls on ffd use this
                // same object.
                ffd = setFFDShowInstance();
                if (ffd != null)
                {
                    bool ffdResult = ffd.checkFFDShowActive();
                    if (ffdResult == true)
                    {
                        if (isResize == true)
                        {
                            resizeX = 1;
                            resizeMode = 0;  //Manual Resize                        
                            FF_isResierzeable = true;
                            if (RWidth == RHeight)
                            {
                                // Both sides are equal on this path, so testing the width alone
                                // decides the cap.
                                if (RWidth > 720) //ignore resize
                                {
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX, resizeX);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, resizeMode);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutX, 720);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutY, 720);
                                }
                                else
                                {
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX, resizeX);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, resizeMode);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutX, RWidth);
                                    ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutY, RHeight);
                                }
                            }
                        }
                        else
                        {
                            resizeX = 0;
                            resizeMode = 1; //Free Resize  resize                        
                            FF_isResierzeable = false;

                            ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX, resizeX);
                            ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, resizeMode);

                            ffd.ResizeModeFreeResize = FF_isResierzeable;
                        }



                        // The four parameters are read back from the filter after writing, so the
                        // log shows the values the filter actually holds, not the requested ones.
                        int is_resize = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX);
                        int vmode_resize = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed);
                        int width_resize = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutX);
                        int height_resize = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutY); 

                        DebugLog.generateLog("Frame size: ", width_resize.ToString() + " " + height_resize.ToString());
                        DebugLog.generateLog("Frame size: ", "Is Resize: " + is_resize.ToString() + " Resize Mode: " + vmode_resize.ToString());


                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same mode switch as the sized overload but never touches the output dimensions.
        /// True selects manual resize (resizeX 1, mode 0) and false selects free resize (resizeX 0,
        /// mode 1). Both paths write the two parameters and give ResizeModeFreeResize the isResize
        /// value.
        /// </summary>
        public void setVideo( bool isResize)
        {
            int resizeX = 0;
            int resizeMode = 1;
            bool FF_isResierzeable = false;

            try
            {
                ffd = setFFDShowInstance();
                if (ffd != null)
                {
                    bool ffdResult = ffd.checkFFDShowActive();
                    if (ffdResult == true)
                    {
                        if (isResize == true)
                        {
                            resizeX = 1;
                            resizeMode = 0;  //Manual Resize                        
                            FF_isResierzeable = true;
                        }
                        else
                        {
                            resizeX = 0;
                            resizeMode = 1; //Free Resize  resize                        
                            FF_isResierzeable = false;
                        }


                        ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX, resizeX);
                        ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, resizeMode);

                        ffd.ResizeModeFreeResize = FF_isResierzeable;

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// setViewerSize changes only the current size of both controls. setDefaultViewerSize also
        /// stores the size as DefaultSize, which setViewerSize() and setCustomSize later restore
        /// from.
        /// </summary>
        public void setViewerSizeForFisheye(int width, int height)
        {
            setViewerSize(width, height);
            setDefaultViewerSize(new Size(width, height)); //very important to call it. setViewerSize() is used by different mode, say zoom in,out
        }

        /// <summary>
        /// Moves both controls back to the stored default point and resets the zoom counter to 0.
        /// </summary>
        public void setViewerLocation()
        {
            this.Location = m_viewerSetting.DefaultPoint;
            m_videoDockedContorl.Location = m_viewerSetting.DefaultPoint;
            if (m_viewerSetting.ZoomCount != 0)
            {
                m_viewerSetting.ZoomCount = 0;
            }
        }

        /// <summary>
        /// Moves this control and the docked video control together so they stay aligned. The
        /// default point and zoom count are not touched.
        /// </summary>
        public void setViewerLocation(int x, int y)
        {
            this.Location = new Point(x, y);
            m_videoDockedContorl.Location = new Point(x, y);
        }

        public void setViewerSize(int width, int height)
        {
            this.Size = new Size(width, height);
            m_videoDockedContorl.Size = new Size(width, height);
        }

        /// <summary>
        /// The parameters come height first, then width. The size becomes the new default. Only
        /// when a player exists are the controls resized, the docked control rebound to the player
        /// and the player restored; otherwise only the stored default changes. m_fullWindow is
        /// passed as is, which is null outside fullscreen.
        /// </summary>
        public void setCustomSize(int vHeight, int vWidth)
        {
            Size newSize = new Size();
            newSize.Height = vHeight;
            newSize.Width = vWidth;
            this.m_viewerSetting.DefaultSize = newSize;
            if (m_play != null)
            {
                setViewerSize();
                m_videoDockedContorl.setVideoDockedControl(this.m_play);
                m_play.restore();
                m_play.resetVideoControl(this.m_fullWindow);
            }
        }

        /// <summary>
        /// Restores both controls to the stored DefaultSize.
        /// </summary>
        public void setViewerSize()
        {
            this.Size = m_viewerSetting.DefaultSize;
            m_videoDockedContorl.Size = m_viewerSetting.DefaultSize;
        }

        public void setDefaultViewerSize(Size size)
        {
            this.Size = m_viewerSetting.DefaultSize = size;
            m_videoDockedContorl.Size = size;
        }

        /// <summary>
        /// Lets the player fit its video window to the docked control's client area. Nothing
        /// happens without a player.
        /// </summary>
        public void resetViewerSize()
        {
            if (m_play != null)
            {
                m_play.resetVideoWindowPosition(m_videoDockedContorl.ClientRectangle);
            }
        }

        /// <summary>
        /// Forwards a point in normalized coordinates and the zoom count to the player, which
        /// computes the clipping region. The call is ignored when there is no player.
        /// </summary>
        public void setClipRegion(PointF normalizedPoint, int zoomCount)
        {
            if (m_play != null)
            {
                m_play.setClippingRegionForZooming(normalizedPoint, zoomCount);
            }
        }

        /// <summary>
        /// Both strings must be decimal integers, because int.Parse throws on anything else before
        /// any motion detection value changes. The case key is built as width, "x", height; for
        /// example "1280" and "720" give "1280x720".
        /// </summary>
        public void setVideoResolution(string width, string height)
        {
            string resolution = width + "x" + height;
            m_viewerSetting.VideoWidth = int.Parse(width);
            m_viewerSetting.VideoHeight = int.Parse(height);


            switch (resolution)
            {
                // 1080p and 720p use fixed motion detection grid values instead of the scaled ones
                // in the default case.
                case "1920x1080":
                    m_viewerSetting.MotionDetectionSettings.ColumnOffset = 60;
                    m_viewerSetting.MotionDetectionSettings.RowOffset = 60;
                    m_viewerSetting.MotionDetectionSettings.BorderWidth = 1800;
                    m_viewerSetting.MotionDetectionSettings.BorderHeight = 960;

                    m_viewerSetting.MotionDetectionSettings.TileWidth = 150;
                    m_viewerSetting.MotionDetectionSettings.TileHeight = 120;
                    break;
                case "1280x720":
                    m_viewerSetting.MotionDetectionSettings.ColumnOffset = 64;
                    m_viewerSetting.MotionDetectionSettings.RowOffset = 32;
                    m_viewerSetting.MotionDetectionSettings.BorderWidth = 1152;
                    m_viewerSetting.MotionDetectionSettings.BorderHeight = 656;

                    m_viewerSetting.MotionDetectionSettings.TileWidth = 96;
                    m_viewerSetting.MotionDetectionSettings.TileHeight = 82;
                    break;
                // Other resolutions scale a 960 by 720 baseline grid in float arithmetic:
                // horizontal values by width/960 and vertical values by height/720. For 640x480
                // this gives ColumnOffset 48*640/960 = 32, RowOffset 32*480/720 ≈ 21.33,
                // BorderWidth 576, BorderHeight ≈ 437.33, TileWidth 48 and TileHeight ≈ 54.67.
                default:
                    m_viewerSetting.MotionDetectionSettings.ColumnOffset = ((float)48) * m_viewerSetting.VideoWidth / 960;
                    m_viewerSetting.MotionDetectionSettings.RowOffset = ((float)32) * m_viewerSetting.VideoHeight / 720;
                    m_viewerSetting.MotionDetectionSettings.BorderWidth = ((float)864) * m_viewerSetting.VideoWidth / 960;
                    m_viewerSetting.MotionDetectionSettings.BorderHeight = ((float)656) * m_viewerSetting.VideoHeight / 720;

                    m_viewerSetting.MotionDetectionSettings.TileWidth = ((float)72) * m_viewerSetting.VideoWidth / 960;
                    m_viewerSetting.MotionDetectionSettings.TileHeight = ((float)82) * m_viewerSetting.VideoHeight / 720;
                    break;
            }
        }

        /// <summary>
        /// Clears the frame counting state so the next displayed frame count starts from zero.
        /// </summary>
        private void initParameters()
        {
            this.isFirstNumDisplayedFrame = false;
            this.lastNumDisplayedFrame = 0;
        }

        /// <summary>
        /// Masks the session ID in a URL before logging: each occurrence of "sessionID=" followed
        /// by the exact ID becomes "sessionID=***". A null or empty URL or ID returns the URL
        /// unchanged.
        /// </summary>
        private static string hideSessionID(string url, string sessionID)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(sessionID))
            {
                return url;
            }
            return url.Replace("sessionID=" + sessionID, "sessionID=***");
        }

        /// <summary>
        /// Restarts playback on one channel. The whole method runs under m_VideoCtrlMutex, and each
        /// of its three exits releases it. The two early exits also signal m_restartVideoWaitHandle
        /// for the restart loop.
        /// </summary>
        public void setSettings(string ip,
            string port1,
            string version,
            string channelID1,
            string channelName1,
            int width1, int height1, int maxFrameRate1,
            int video_stream_Type,
            string sessionID,
            string securityEnabled1,
            string audioType1,
            string audioSamplingRate1,
            string h264Bitrate1
            )
        {
            // Concurrent callers block here until the current call releases the mutex. It is
            // acquired before any field changes.
            m_VideoCtrlMutex.WaitOne();
            // An IPv6 literal is bracketed here so the ":" before the port in the stream URL stays
            // unambiguous.
            ip = IsIPv6Address(ip);
            rtspPort = port1;
            channelID = channelID1;
            channelName = channelName1;
            // These fields hold the caller's values only until setCurrentStream replaces them with
            // the chosen channel's values.
            width = width1.ToString();
            height = height1.ToString();
            maxFrameRate = maxFrameRate1.ToString();
            securityEnabled = securityEnabled1;
            audioType = audioType1;
            audioSamplingRate = audioSamplingRate1;
            h264Bitrate = h264Bitrate1;

            StreamingChannel streamChannel = null;
            bool isRet = false;

            // The running video is stopped and disposed before the new settings are applied, even
            // when a later check returns early.
            _stopVideo();
            _disposeVideo();
            // This picks streamChannel from the stream type; only types 1, 2, 4 and 6 assign it,
            // so any other type leaves it null and returns at the ChannelEnabled check further down.
            setBesicSettings(ip, version, sessionID, video_stream_Type, Convert.ToInt32(channelID), ref streamChannel);

            // getMainSettings runs after the basic settings are stored on m_viewerSetting. A false
            // result ends setup with no video running.
            isRet = m_configuration.getMainSettings();
            if (!isRet)
            {
                this.m_restartVideoWaitHandle.Set();
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            DebugLog.generateLog("Viewer::setSettings()", "videoSourceType " + video_stream_Type.ToString());
            DebugLog.generateLog("Viewer::setSettings()", "ChannelNo " + ChannelNo.ToString());
            if (streamChannel == null || streamChannel.ChannelEnabled != "1")
            {
                this.m_restartVideoWaitHandle.Set();
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }

            // getStreamURL can also overwrite video_stream_Type and the source type, based on the
            // channel's ID and codec.
            m_viewerSetting.StreamURL = getStreamURL(streamChannel, ip, version, sessionID, ref video_stream_Type);

            currentStream = streamChannel;
            setCurrentStream(ref streamChannel);
            // Width and height now come from the channel, so the motion grid follows the stream's
            // own resolution.
            setVideoResolution(width, height);

            _reinitAndPlayVideo();

            // A fisheye stream with a square resolution sets the docked control's grid bitmap to
            // 720x720 and marks it as fisheye. Other fisheye resolutions use 640x480 and leave the
            // fisheye flag as it was.
            if (m_configuration.IsFishEyeCamera)
            {
                if (currentStream.VideoResolutionWidth == currentStream.VideoResolutionHeight)
                {
                    m_videoDockedContorl.isFishEyeResolution = true;
                    m_videoDockedContorl.oGrid.BITMAP_HEIGHT = 720;
                    m_videoDockedContorl.oGrid.BITMAP_WIDTH = 720;
                }
                else
                {
                    m_videoDockedContorl.oGrid.BITMAP_WIDTH = 640;
                    m_videoDockedContorl.oGrid.BITMAP_HEIGHT = 480;
                }
            }

            // The URL is logged with its session ID masked.
            DebugLog.generateLog("Viewer::setSettings()", hideSessionID(m_viewerSetting.StreamURL, sessionID));
            DebugLog.generateLogOfStreamingSettings(m_viewerSetting, streamChannel);

            DebugLog.generateLog("Viewer::setSettings()", "Played channel[" + channelID.ToString() + "]");

            DebugLog.generateLog("Viewer::setSettings()", "End");
            m_VideoCtrlMutex.ReleaseMutex();
        }
        /// <summary>
        /// Maps the source type and channel ID to a stream type, then follows the same stop,
        /// configure and replay path as the other overload, but without the mutex. Afterwards it
        /// reapplies the motion detection and privacy region flags.
        /// </summary>
        public void setSettings(string ip, string version, string sessionID, VideoSourceType videoSourceType, int channelID)
        {
            ip = IsIPv6Address(ip);
            // These settings are taken before the video is stopped and are used after playback
            // restarts.
            MotionDetectionSetting mdSetting = m_viewerSetting.MotionDetectionSettings;
            PrivacyRegionSetting prSetting = m_viewerSetting.PrivacyRegionSettings;
            bool isRet = false;

            DebugLog.generateLog("Viewer::setSettings1()", "BEGIN");

            // All calls to the Viewer object must arrive at the main UI thread; marshal the call there if needed.
            if (this.InvokeRequired)
            {
                DebugLog.generateLog("Viewer::setSettings1()", "~~~~~~~~~~~InvokeRequired~~~~~~~~");
                MessageBox.Show("setSettings().. We should not get here in the first place...");
                // The call is re-run on the UI thread with the same arguments after ip was
                // bracketed. The second pass leaves ip unchanged because it already contains "[".
                SetSettingsCallback cb = new SetSettingsCallback(setSettings);
                this.Invoke(cb, new object[] { ip, version, sessionID, videoSourceType, channelID });
            }
            else
            {

                //stop video first
                _stopVideo();
                _disposeVideo();

                int videoType = 0;

                StreamingChannel streamChannel = null;
                // H264 on channel 1 gives type 1 and MJPEG on channel 1 gives 2. MJPEG on channel
                // 4 gives 4, MJPEG on channel 6 is rewritten to channel 4 with type 4, and every
                // other combination gives 6.
                if (videoSourceType == VideoSourceType.H264_Stream && channelID == 1)
                {
                    videoType = 1;
                }
                else if (videoSourceType == VideoSourceType.MJPEG_Stream && channelID == 1)
                {
                    videoType = 2;
                }
                else if (videoSourceType == VideoSourceType.MJPEG_Stream && channelID == 4)
                {
                    videoType = 4;
                }
                else if (videoSourceType == VideoSourceType.MJPEG_Stream && channelID == 6)
                {
                    // channelID 6 is rewritten before setBesicSettings stores it, so the viewer
                    // records channel 4.
                    channelID = 4;
                    videoType = 4;
                }
                else
                {
                    videoType = 6;
                }

                // Set known server settings
                setBesicSettings(ip, version, sessionID, videoType, channelID, ref streamChannel);

                // Get other server settings.
                isRet = m_configuration.getMainSettings();
                if (!isRet)
                {
                    DebugLog.generateLog("Viewer::setSettings1()", "Failed to getMainSettings()");
                    this.m_restartVideoWaitHandle.Set();
                    return;
                }

                m_viewerSetting.StreamURL = getStreamURL(streamChannel, ip, version, sessionID, ref videoType);

                DebugLog.generateLog("Viewer::setSettings1()", "videoType " + channelID.ToString());
                currentStream = streamChannel;
                // A disabled channel ends setup with the video already stopped and signals the
                // restart loop. The log names channel 1 for H264 sources and channel 2 for MJPEG
                // sources.
                if (streamChannel.ChannelEnabled != "1")
                {
                    if (videoSourceType == VideoSourceType.H264_Stream)
                    {
                        DebugLog.generateLog("Viewer::setSettings1()", "channel [1] is not enabled");
                    }
                    else if (videoSourceType == VideoSourceType.MJPEG_Stream)
                    {
                        DebugLog.generateLog("Viewer::setSettings1()", "channel [2] is not enabled");
                    }
                    this.m_restartVideoWaitHandle.Set();
                    return;
                }

                setCurrentStream(ref streamChannel);
                // width and height here are the fields that setCurrentStream just filled from the
                // channel.
                setVideoResolution(width, height);

                _reinitAndPlayVideo();

                // Enable motion detection and privacy region
                enableMotionDetection(mdSetting.MotionDetectionEnabled);
                enablePrivacyRegion(prSetting.PrivacyRegionEnabled);

                // For fisheye
                if (m_configuration.IsFishEyeCamera)
                {
                    if (currentStream.VideoResolutionWidth == currentStream.VideoResolutionHeight)
                    {
                        m_videoDockedContorl.isFishEyeResolution = true;
                        m_videoDockedContorl.oGrid.BITMAP_HEIGHT = 720;
                        m_videoDockedContorl.oGrid.BITMAP_WIDTH = 720;
                    }
                    else
                    {
                        m_videoDockedContorl.oGrid.BITMAP_WIDTH = 640;
                        m_videoDockedContorl.oGrid.BITMAP_HEIGHT = 480;
                    }
                }
                // Log the results
                DebugLog.generateLog("Viewer::setSettings1()", hideSessionID(m_viewerSetting.StreamURL, sessionID));
                DebugLog.generateLogOfStreamingSettings(m_viewerSetting, streamChannel);
            }
            DebugLog.generateLog("Viewer::setSettings1()", "END");
        }

        /// <summary>
        /// Returns the address in a form usable in a URL. Input that parses as an IPv6 address and
        /// has no "[" is wrapped in square brackets. IPv4 addresses, host names and unparsable text
        /// come back unchanged.
        /// </summary>
        public string IsIPv6Address(string ip)
        {
            IPAddress address;
            if (IPAddress.TryParse(ip, out address))
            {
                switch (address.AddressFamily)
                {
                    case System.Net.Sockets.AddressFamily.InterNetworkV6:
                        if (!ip.Contains("["))
                        {
                            ip = "[" + ip + "]";
                        }
                        break;
                }
            }

            return ip;
        }

        /// <summary>
        /// Copies the chosen channel's port, identity, resolution, frame rate, security, audio and
        /// bitrate values into the viewer's fields. It then recomputes the motion grid from the
        /// channel's resolution.
        /// </summary>
        private void setCurrentStream(ref StreamingChannel streamChannel)
        {
            rtspPort = streamChannel.RtspPortNo;
            channelID = streamChannel.ChannelID;
            channelName = streamChannel.ChannelName;
            width = streamChannel.VideoResolutionWidth;
            height = streamChannel.VideoResolutionHeight;
            maxFrameRate = streamChannel.MaxFrameRate;
            securityEnabled = streamChannel.SecurityEnabled;
            audioType = streamChannel.AudioCompressionType;
            audioSamplingRate = streamChannel.AudioSamplingRate;
            h264Bitrate = streamChannel.ConstantBitRate;

            setVideoResolution(width, height);
        }
        /// <summary>
        /// Chooses the source type from the channel. ID "1" with codec "2" is MJPEG and ID "1" with
        /// codec "6" is H264; both leave videoStreamType as passed. ID "2" is MJPEG with type 4,
        /// and anything else is H264 with type 6.
        /// </summary>
        private string getStreamURL(StreamingChannel streamChannel, string ip, string version, string sessionID, ref int videoStreamType)
        {
            // Set the streamURL and videoSourceType based on channelID and VideoCodecType
            if (streamChannel.ChannelID == "1" && streamChannel.VideoCodecType == "2")
            {
                setVideoSourceType(VideoSourceType.MJPEG_Stream);
            }
            else if (streamChannel.ChannelID == "1" && streamChannel.VideoCodecType == "6")
            {
                setVideoSourceType(VideoSourceType.H264_Stream);
            }
            else if (streamChannel.ChannelID == "2")
            {
                setVideoSourceType(VideoSourceType.MJPEG_Stream);
                videoStreamType = 4;
            }
            else
            {
                setVideoSourceType(VideoSourceType.H264_Stream);
                videoStreamType = 6;
            }
            // Empty or null audio type and sampling rate fields are set to "0". Neither field is
            // part of the returned URL.
            if (audioType == "" || audioType == null)
            {
                audioType = "0";
            }
            if (audioSamplingRate == "" || audioSamplingRate == null)
            {
                audioSamplingRate = "0";
            }

            // The URL carries version, session ID, channel ID, channel name and a fixed encoder
            // port of "0" as query values. They are concatenated as given, without escaping.
            string encoderPort = "0";
            return "rtsp://" + ip + ":" + streamChannel.RtspPortNo + "/StreamingSetting?version=" + version + "&sessionID=" + sessionID +
                        "&action=getRTSPStream&ChannelID=" + streamChannel.ChannelID + "&ChannelName=" + streamChannel.ChannelName + "&EncoderPort=" + encoderPort;
           
        }

        /// <summary>
        /// Stores address, version, session and channel ID, then selects the stream channel slot.
        /// Types 1 and 2 use slot 0, types 4 and 6 use slot 1, and ChannelNo mirrors the slot. Any
        /// other type leaves streamChannel and ChannelNo unchanged. Exceptions are shown in a
        /// message box and not rethrown, so callers continue with whatever was set before the
        /// failure.
        /// </summary>
        private void setBesicSettings(string ip, string version, string sessionID, int video_stream_Type, int chID, ref StreamingChannel streamChannel)
        {
            try
            {
                setIPAddress(ip);
                setVersion(version);
                setSessionID(sessionID);


                setVideoChennalID(chID);

                switch (video_stream_Type)
                {
                    case 1: //h264
                        setVideoSourceType(VideoSourceType.H264_Stream);
                        ChannelNo = 0;
                        streamChannel = m_viewerSetting.StreamSettings.Channel[0];
                        break;
                    case 2: //mjpeg
                        setVideoSourceType(VideoSourceType.MJPEG_Stream);
                        ChannelNo = 0;
                        streamChannel = m_viewerSetting.StreamSettings.Channel[0];
                        break;
                    case 4: //mjpeg
                        setVideoSourceType(VideoSourceType.MJPEG_Stream);
                        ChannelNo = 1;
                        streamChannel = m_viewerSetting.StreamSettings.Channel[1];
                        break;
                    case 6: //h264
                        setVideoSourceType(VideoSourceType.H264_Stream);
                        ChannelNo = 1;
                        streamChannel = m_viewerSetting.StreamSettings.Channel[1];
                        break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Maps a channel and resolution to an index string from fixed tables. Channels "2" and "3"
        /// share one table, and an unlisted channel or resolution returns null. For example,
        /// channel "1" with 704x576 gives "3", while channel "2" with the same size gives "9".
        /// </summary>
        private string transformResolutionToIndex(string channelID, string width, string height)
        {
            if (channelID == "1")
            {
                if (width == "1920" && height == "1080")
                    return "0";
                else if (width == "1280" && height == "720")
                    return "1";
                else if (width == "720" && height == "480")
                    return "2";
                else if (width == "704" && height == "576")
                    return "3";
                else if (width == "704" && height == "480")
                    return "4";
                else if (width == "352" && height == "288")
                    return "9";
                else if (width == "352" && height == "240")
                    return "10";
                else if (width == "720" && height == "576")
                    return "11";
                else
                    return null;
            }
            else if (channelID == "2")
            {
                if (width == "720" && height == "480")
                    return "0";
                else if (width == "352" && height == "288")
                    return "5";
                else if (width == "352" && height == "240")
                    return "6";
                else if (width == "720" && height == "576")
                    return "8";
                else if (width == "704" && height == "576")
                    return "9";
                else if (width == "704" && height == "480")
                    return "10";
                else
                    return null;

            }
            else if (channelID == "3")
            {
                if (width == "720" && height == "480")
                    return "0";
                else if (width == "352" && height == "288")
                    return "5";
                else if (width == "352" && height == "240")
                    return "6";
                else if (width == "720" && height == "576")
                    return "8";
                else if (width == "704" && height == "576")
                    return "9";
                else if (width == "704" && height == "480")
                    return "10";
                else
                    return null;

            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Writes the stream settings to the registry of the streaming source
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="version"></param>
        /// <param name="channelID"></param>
        /// <param name="channelName"></param>
        /// <param name="videoType"></param>
        /// <param name="frameRate"></param>
        /// <param name="sessionID"></param>
        /// <param name="securityEnabled"></param>
        /// <param name="audioType"></param>
        /// <param name="audioSamplingRate"></param>
        /// <param name="h264ConstantBitrate"></param>
        public bool setStreamSettings(string ip,
                    string port,
                    string version,
                    string channelID,
                    string channelName,
                    string videoType,
                    string frameRate,
                    string sessionID,
                    string securityEnabled,
                    AudioSourceType audioType,
                    string audioSamplingRate,
                    string h264ConstantBitrate
            )
        {
            // All registry steps share one try block. A missing subkey makes OpenSubKey return
            // null and the next SetValue throw, so the method returns false with the earlier
            // values already written.
            try
            {
                // Set OutputDump settings
                Microsoft.Win32.RegistryKey outputDumpKey;
                outputDumpKey = Microsoft.Win32.Registry.CurrentUser;
                outputDumpKey = outputDumpKey.OpenSubKey("Software\\Ambarella\\BralaniaSource\\Main\\", true);
                outputDumpKey.SetValue("OutputDir", @"C:\TempFolder");
                int outputEnable = 0;
                outputDumpKey.SetValue("OutputEnable", outputEnable.ToString());
                int outputMask = 0;
                // OutputMask is passed as an int and so is stored as a DWORD, while the
                // neighbouring values are passed as strings.
                outputDumpKey.SetValue("OutputMask", outputMask);
                int useSdk40 = 2;
                outputDumpKey.SetValue("Source", useSdk40.ToString());

                //Set Stream settings
                Microsoft.Win32.RegistryKey streamRegkey;
                streamRegkey = Microsoft.Win32.Registry.CurrentUser;
                streamRegkey = streamRegkey.OpenSubKey("Software\\Ambarella\\BralaniaSource\\Stream\\", true);
                // For the two G.711 types the enum's numeric value is written as a string. Every
                // other audio type writes "0".
                if (audioType == AudioSourceType.G711_ALAW || audioType == AudioSourceType.G711_ULAW)
                {
                    streamRegkey.SetValue("G.711 Mode", ((int)audioType).ToString());
                }
                else
                {
                    streamRegkey.SetValue("G.711 Mode", 0.ToString());
                }

                streamRegkey.SetValue("SRTPEnable", securityEnabled);

                // The SRTP key comes from m_viewerSetting, not from a parameter.
                streamRegkey.SetValue("SRTPKey", m_viewerSetting.SRTPKeySettings.MasterKey);


                string encoderPort = "0";
                // The URL has the same shape as getStreamURL's. It is kept on m_viewerSetting as
                // well as written to the registry.
                m_viewerSetting.StreamURL = "rtsp://" + ip + ":" + port + "/StreamingSetting?version=" + version + "&sessionID=" + sessionID +
                            "&action=getRTSPStream&ChannelID=" + channelID + "&ChannelName=" + channelName + "&EncoderPort=" + encoderPort;

                streamRegkey.SetValue("StreamURL", m_viewerSetting.StreamURL);

                //Set USB settings
                Microsoft.Win32.RegistryKey usbRegkey;
                usbRegkey = Microsoft.Win32.Registry.CurrentUser;
                usbRegkey = usbRegkey.OpenSubKey("Software\\Ambarella\\BralaniaSource\\USB\\", true);

                //set audioSamplingRate
                if (audioSamplingRate == "48")
                {
                    usbRegkey.SetValue("AudioSampleRate", "0");
                }
                else if (audioSamplingRate == "44")
                {
                    usbRegkey.SetValue("AudioSampleRate", "6");
                }
                else //default
                {
                    usbRegkey.SetValue("AudioSampleRate", "0");
                }

                //set Format
                if (channelID == "1")
                {
                    if (audioType == AudioSourceType.G711_ALAW || audioType == AudioSourceType.G711_ULAW)
                    {
                        usbRegkey.SetValue("Format", "5");
                    }
                    else
                    {
                        usbRegkey.SetValue("Format", "4");
                    }
                }
                else if (channelID == "2")
                {
                    usbRegkey.SetValue("Format", "6");
                }


                usbRegkey.SetValue("FrameRate", frameRate);
                usbRegkey.SetValue("H264Bitrate", h264ConstantBitrate);
                // videoType goes to H264Size for channels "1" and "3" and to MJPEGSize for channel
                // "2". Other channels write neither value.
                if (channelID == "1")
                {
                    usbRegkey.SetValue("H264Size", videoType);
                }
                else if (channelID == "2")
                {
                    usbRegkey.SetValue("MJPEGSize", videoType);
                }
                else if (channelID == "3")
                {
                    usbRegkey.SetValue("H264Size", videoType);
                }


            }
            catch
            {
                return false;
            }

            return true;
        }

        public void setIPAddress(string ip)
        {
            m_viewerSetting.IP = ip;
        }

        public void setPort(string port)
        {

        }

        public void setVersion(string version)
        {
            m_viewerSetting.Version = version;
        }

        public void setSessionID(string sessionID)
        {
            m_viewerSetting.SessionID = sessionID;
        }
        public string getSessionID()
        {
            return m_viewerSetting.SessionID;
        }

        public void setChannelID(string id)
        {
            
        }

        public void setChannelName(string name)
        {
           
        }

        public void setSRTPEnabled(string enabled)
        {
          
        }

        public void setSRTPKey(string key)
        {
           
        }

        public void setAudioEnabled(string audioEnabled)
        {
            
        }

        public void setAudioType(string audioType)
        {
           
        }

        public void setAudioSamplingRate(string audioSamplingRate)
        {
           
        }

        public void setH264Bitrate(string h264Bitrate)
        {
            
        }

        public void setMaxFrameRate(string maxFrameRate)
        {
          
        }

        public void setVideoSourceType(VideoSourceType videoSourceType)
        {
            m_viewerSetting.VideoSourceType = videoSourceType;
        }

        public void setVideoChennalID(int videoChennalID)
        {
            m_viewerSetting.VideoChannelID = videoChennalID;
        }

        public void setPTZ(string enabled)
        {
            m_viewerSetting.PTZSettings.Enabled = enabled;
        }

        /// <summary>
        /// Sets the HTTP protocol type and port
        /// </summary>
        /// <param name="type"></param>
        /// <param name="port"></param>
        public void setProtocolType(string type, int port)
        {
            // Only "http" and "https" keep the given port. Any other type falls back to http on
            // port 80, ignores the port argument and shows a message box.
            if (type == "http")
            {
                m_viewerSetting.HTTPType = "http";
                m_viewerSetting.HTTPPort = "" + port;
            }
            else if (type == "https")
            {
                m_viewerSetting.HTTPType = "https";
                m_viewerSetting.HTTPPort = "" + port;
            }
            else
            {
                m_viewerSetting.HTTPType = "http";
                m_viewerSetting.HTTPPort = "80";
                MessageBox.Show("Http type is invalid, using default type: http and port 80");
            }
        }
        /// <summary>
        /// Replaces the motion detection settings and marks them as received. If a player exists,
        /// it also has the player recompute the tile grid from the vertices.
        /// </summary>
        public void setMD(MotionDetectionSetting mdSetting)
        {
            m_viewerSetting.MotionDetectionSettings = mdSetting;
            isGetMotionDetectionSetting = true;

            if (m_play != null)
            {
                m_play.doMotionDetectionVertexToTile();
            }
        }

        /// <summary>
        /// Stores each value in order, then returns the result of getMainSettings, which runs after
        /// all values are stored. httpPort must be an integer, because int.Parse throws before the
        /// source type and later values are set. videoType is stored as the video channel ID.
        /// </summary>
        public bool setViewerSettings(string ip,
                                      string port,
                                      string version,
                                      string sessionID,
                                      string channelID,
                                      string channelName,
                                      string httpType,
                                      string httpPort,
                                      VideoSourceType videoSourceType,
                                      string securityEnabled,
                                      string srtpKey,
                                      string audioType,
                                      string audioSamplingRate,
                                      string h264Bitrate,
                                      string maxFrameRate,
                                      string width,
                                      string height,
                                      int videoType)
        {
            bool isRet = false;

            setIPAddress(ip);
            setPort(port);
            setVersion(version);
            setSessionID(sessionID);
            setChannelID(channelID);
            setChannelName(channelName);
            setProtocolType(httpType, int.Parse(httpPort));
            setVideoSourceType(videoSourceType);
            setVideoChennalID(videoType);

            setSRTPEnabled(securityEnabled);
            setSRTPKey(srtpKey);
            setAudioType(audioType);
            setAudioSamplingRate(audioSamplingRate);
            setH264Bitrate(h264Bitrate);
            setMaxFrameRate(maxFrameRate);
            isRet = m_configuration.getMainSettings();

            if (!isRet)
            {
                return isRet;
            }

            return isRet;
        }

        /// <summary>
        /// Stores the connection values as the longer overload does and passes empty strings for
        /// the stream values. It does not call getMainSettings.
        /// </summary>
        public bool setViewerSettings(string ip,
                              string version,
                              string sessionID,
                              string channelID,
                              string channelName,
                              string httpType,
                              string httpPort,
                              VideoSourceType videoSourceType)
        {
            bool isRet = false;

            setIPAddress(ip);
            setPort("");
            setVersion(version);
            setSessionID(sessionID);
            setChannelID(channelID);
            setChannelName(channelName);
            setProtocolType(httpType, int.Parse(httpPort));
            setVideoSourceType(videoSourceType);

            setSRTPEnabled("");
            setSRTPKey("");
            setAudioType("");
            setAudioSamplingRate("");
            setH264Bitrate("");
            setMaxFrameRate("");

            return isRet;
        }

        /// <summary>
        /// Switches to file playback: the source type becomes an H264 file and StreamURL holds the
        /// file path.
        /// </summary>
        public bool setViewerSettings(string filePath)
        {
            m_viewerSetting.VideoSourceType = VideoSourceType.H264_File;
            m_viewerSetting.StreamURL = filePath;
            return true;
        }

        /// <summary>
        /// Replaces the motion detection settings only. Unlike setMD, it does not set
        /// isGetMotionDetectionSetting or ask the player to recompute tiles.
        /// </summary>
        public bool setViewerMDSettings(MotionDetectionSetting mdSetting)
        {
            m_viewerSetting.MotionDetectionSettings = mdSetting;

            return true;
        }
        ///<summary>
        ///   Thread method Viewer_Watching.
        ///</summary>
        private void Viewer_Watching()
        {
        }

        ///<summary>
        ///   Thread method Viewer_Restart_Handler.
        ///</summary>
        private void Viewer_Restart_Handler()
        {
            DebugLog.generateLog("Viewer_Restart_Handler() Thread", "BEGIN");
            // Each wake checks the stop flag before anything else. To stop the loop, set
            // m_bRestartVideoThread_shouldStop first and then signal the handle.
            while (true)
            {
                m_restartVideoWaitHandle.WaitOne();
                DebugLog.generateLog("Viewer_Restart_Handler Thread()", "Viewer::m_restartVideoWaitHandle signaled");
                if (m_bRestartVideoThread_shouldStop)
                {
                    break;
                }
                // A signal only raises m_bShouldRestartVideo; this loop does not restart the video
                // itself. The one-second sleep spaces out successive signals.
                m_bShouldRestartVideo = true;
                System.Threading.Thread.Sleep(1000);
            }

            DebugLog.generateLog("Viewer_Restart_Handler() Thread", "END");
        }
    }
}
