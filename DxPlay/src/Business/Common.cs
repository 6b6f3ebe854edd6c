/*
 * Static helpers for the player: resizing bitmaps loaded from disk, mapping region colours to
 * six-digit hex strings and back, scaling rectangles and lines between a displayed picture's size
 * and the video size held in ViewerSetting, and locating, installing and cleaning up a filter
 * package through the file system and the Windows registry. The helpers keep no state of their
 * own. Each path helper calls is64BitOS, which reads the processor architecture from the registry
 * on every call, to choose between Program Files and Program Files (x86). installFFDShow joins
 * getSourcePath to stratApplicationProcess, which blocks until the installer exits.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DxPlay.Repository;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace DxPlay.Business
{
    public static class Common
    {
        /// <summary>
        /// Stretches the whole image to exactly width by height, so the aspect ratio is not kept; a
        /// 640x480 image resized to 100x100 comes out squashed. The caller owns the returned
        /// bitmap, and the source image is not disposed here.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            //a holder for the result
            Bitmap result = null;
            Graphics g = null;
            try
            {
                result = new Bitmap(width, height);

                using(g = Graphics.FromImage(result))
                {
                    // set the resize quality modes to high quality
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    //draw the image into the target bitmap
                    g.DrawImage(image, 0, 0, result.Width, result.Height);
                }

                return result;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                result = null;
                g = null;
            }
        }

        /// <summary>
        /// Loads the file, resizes it through ResizeImage, then disposes the loaded image so
        /// Image.FromFile no longer holds the file open; only the resized copy is returned.
        /// </summary>
        public static Bitmap SetImage(string BitmapFilePath, int BITMAP_WIDTH, int BITMAP_HEIGHT)
        {
            Image image = null;
            Bitmap resizedBitmap = null;

            try
            {
                image = Image.FromFile(BitmapFilePath);
                resizedBitmap = ResizeImage(image, BITMAP_WIDTH, BITMAP_HEIGHT);
                image.Dispose();
                return resizedBitmap;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                image = null;
                resizedBitmap = null;
            }
        }

        /// <summary>
        /// Validate the width pass to create schedule does not exceed the video view width
        /// </summary>
        /// <param name="vs"></param>
        /// <param name="Width"></param>
        /// <returns></returns>
        public static string setRectengleWidth(ViewerSetting vs, int Width)
        {
            // Clamps the requested width to the video width and returns it as text; with
            // VideoWidth 640, a width of 800 gives "640" and 300 gives "300".
            if (Width <= vs.VideoWidth) { return Width.ToString(); }
            else { return vs.VideoWidth.ToString(); }
            
        }

        /// <summary>
        /// convert the colour as string to hex code 
        /// </summary>
        /// <param name="colour"></param>
        public static string setColourHEXValue(RegionColor colour)
        {
            string strHEXValue = "";
            // Values outside the four cases fall through to the same string as Black, so passing
            // the result to setRegionColour gives back Black.
            switch (colour)
            {
                case RegionColor.Red:
                    strHEXValue = "FF0000";
                    break;

                case RegionColor.Green:
                    strHEXValue = "00FF00";
                    break;

                case RegionColor.Black:
                    strHEXValue = "000000";
                    break;

                case RegionColor.Blue:
                    strHEXValue = "0000FF";
                    break;

                default:
                    strHEXValue = "000000";
                    break;
            }

            return strHEXValue;
        }

        /// <summary>
        /// provide the RegionColour Enum for given hex code
        /// </summary>
        /// <param name="strHEXValue"></param>
        public static RegionColor setRegionColour(string strHEXValue)
        {
            // The match is exact and case-sensitive, so "ff0000" or "#FF0000" reaches the default
            // and yields Black. The four cases mirror setColourHEXValue, so those four colours
            // survive a round trip.
            switch (strHEXValue)
            {
                case "FF0000":
                    return RegionColor.Red;

                case "00FF00":
                    return RegionColor.Green;

                case "000000":
                    return RegionColor.Black;

                case "0000FF":
                    return RegionColor.Blue;

                default:
                    return RegionColor.Black;
            }
        }

        /// <summary>
        /// File Path zoom lecels should at the relevant rectengle in change to those lecels
        /// </summary>
        /// <param name="rctg"></param>
        /// <param name="m_viewerSettings"></param>
        public static Rectangle setCordinatesToCamera(Rectangle rctg, ViewerSetting m_viewerSettings, int Height, int Width)
        {

            Rectangle rtg = rctg;
            // The factor is video size over displayed size, taken separately for each axis. With
            // VideoWidth 640 and Width 320 it is 2.0, so X 10 and Width 50 become 20 and 100.
            // Convert.ToInt32 rounds to the nearest integer, halves to even. A Width or Height of
            // zero makes the factor infinite, and the conversion then throws OverflowException.
            float zoomPercentage = float.Parse(m_viewerSettings.VideoWidth.ToString()) / Width;

            rtg.X = Convert.ToInt32(rtg.X * zoomPercentage);
            rtg.Width = Convert.ToInt32(rtg.Width * zoomPercentage);

            zoomPercentage = (float.Parse(m_viewerSettings.VideoHeight.ToString()) / Height);

            rtg.Y = Convert.ToInt32(rtg.Y * zoomPercentage);
            rtg.Height = Convert.ToInt32(rtg.Height * zoomPercentage);

            return rtg;
        }

        /// <summary>
        /// File Path zoom lecels should at the relevant line in change to those lecels
        /// </summary>
        /// <param name="line"></param>
        /// <param name="m_viewerSettings"></param>
        public static Line setCordinatesToCamera(Line line, ViewerSetting m_viewerSettings, int Height, int Width)
        {
            Line newLine = line;
            // Uses the same per-axis factors as the rectangle overload and builds a new Line from
            // both scaled end points.
            float zoomPercentageX = float.Parse(m_viewerSettings.VideoWidth.ToString()) / Width;
            float zoomPercentageY = float.Parse(m_viewerSettings.VideoHeight.ToString()) / Height;

            newLine = new Line(Convert.ToInt32(line.StartPoint.X * zoomPercentageX),
                Convert.ToInt32(newLine.StartPoint.Y * zoomPercentageY),
                Convert.ToInt32(newLine.EndPoint.X * zoomPercentageX),
                Convert.ToInt32(newLine.EndPoint.Y * zoomPercentageY));

            return newLine;
        }

        /// <summary>
        /// File Path zoom lecels should at the relevant rectengle in change to those lecels
        /// </summary>
        /// <param name="rctg"></param>
        /// <param name="m_viewerSettings"></param>
        public static Rectangle setCordinatesToPicture(Rectangle rctg, ViewerSetting m_viewerSettings, int Height, int Width)
        {

            Rectangle rtg = rctg;
            // This is the inverse of setCordinatesToCamera: dividing by the same factor maps video
            // coordinates back to the picture, so with VideoWidth 640 and Width 320, X 20 becomes
            // 10. Because each pass rounds, a round trip can be off by one pixel.
            float zoomPercentage = float.Parse(m_viewerSettings.VideoWidth.ToString()) / Width;

            rtg.X = Convert.ToInt32(rtg.X / zoomPercentage);
            rtg.Width = Convert.ToInt32(rtg.Width / zoomPercentage);

            zoomPercentage = (float.Parse(m_viewerSettings.VideoHeight.ToString()) / Height);

            rtg.Y = Convert.ToInt32(rtg.Y / zoomPercentage);
            rtg.Height = Convert.ToInt32(rtg.Height / zoomPercentage);

            return rtg;
        }

        /// <summary>
        /// File Path zoom lecels should at the relevant line in change to those lecels
        /// </summary>
        /// <param name="line"></param>
        /// <param name="m_viewerSettings"></param>
        public static Line setCordinatesToPicture(Line line, ViewerSetting m_viewerSettings, int Height, int Width)
        {
            Line newLine = line;
            float zoomPercentageX = float.Parse(m_viewerSettings.VideoWidth.ToString()) / Width;
            float zoomPercentageY = float.Parse(m_viewerSettings.VideoHeight.ToString()) / Height;

            newLine = new Line(Convert.ToInt32(line.StartPoint.X / zoomPercentageX),
                Convert.ToInt32(newLine.StartPoint.Y / zoomPercentageY),
                Convert.ToInt32(newLine.EndPoint.X / zoomPercentageX),
                Convert.ToInt32(newLine.EndPoint.Y / zoomPercentageY));

            return newLine;
        }

        /// <summary>
        /// Scales the same way as setCordinatesToCamera, then rounds each value up to a multiple of
        /// the block size that CurrentResolution selects (8x8, 24x24 or 32x16), so the region lines
        /// up with that grid.
        /// </summary>
        public static Rectangle setCordinatesToCameraPZ(Rectangle rctg, ViewerSetting m_viewerSettings, int Height, int Width, Resolutions CurrentResolution)
        {
            Rectangle rectengle = rctg;

            // Set Resolution
            int widthRes = 1;
            int heightRes = 1;

            switch (CurrentResolution)
            {
                case Resolutions.EightByEight:
                    widthRes = 8;
                    heightRes = 8;
                    break;
                case Resolutions.TwentyFourByTwentyFour:
                    widthRes = 24;
                    heightRes = 24;
                    break;
                case Resolutions.ThirtyTwoBySixteen:
                    widthRes = 32;
                    heightRes = 16;
                    break;
                default:
                    widthRes = 8;
                    heightRes = 8;
                    break;
            }

            #region X Axis

            // Get Zoom Percentage
            float zoomPercentage = float.Parse(m_viewerSettings.VideoWidth.ToString()) / Width;

            // Get X and Width
            rectengle.X = Convert.ToInt32(rectengle.X * zoomPercentage);
            // Integer division rounds the scaled value up to the next multiple of widthRes. With
            // widthRes 8, X 13 gives (13 + 7) / 8 = 2, and 2 * 8 = 16, while 16 stays 16.
            rectengle.X = (Convert.ToInt32(((rectengle.X + (widthRes - 1)) / widthRes))) * widthRes;
            // A negative X rounds toward zero and can stay negative: -20 gives (-13) / 8 = -1,
            // which becomes -8, so it is clamped to 0.
            if (rectengle.X < 0)
            {
                rectengle.X = 0;
            }

            rectengle.Width = Convert.ToInt32(rectengle.Width * zoomPercentage);
            // Width is rounded up the same way but not clamped; with 8-pixel blocks a scaled width
            // of 30 becomes 32.
            rectengle.Width = (Convert.ToInt32(((rectengle.Width + (widthRes - 1)) / widthRes))) * widthRes;


            #endregion

            #region Y Axis

            // Get Zoom Percentage
            zoomPercentage = (float.Parse(m_viewerSettings.VideoHeight.ToString()) / Height);

            // Get Y and Height
            rectengle.Y = Convert.ToInt32(rectengle.Y * zoomPercentage);
            // heightRes differs from widthRes only for 32x16. With heightRes 16, Y 20 gives (20 +
            // 15) / 16 = 2, which becomes 32.
            rectengle.Y = (Convert.ToInt32(((rectengle.Y + (heightRes - 1)) / heightRes))) * heightRes;
            if (rectengle.Y < 0)
            {
                rectengle.Y = 0;
            }

            rectengle.Height = Convert.ToInt32(rectengle.Height * zoomPercentage);
            rectengle.Height = (Convert.ToInt32(((rectengle.Height + (heightRes - 1)) / heightRes))) * heightRes;

            #endregion

            return rectengle;
        }

        /// <summary>
        /// Install FFDShow to get enable the image quality control
        /// </summary>
        public static void installFFDShow()
        {
            // The folder path ends with a backslash, so the installer file name is appended
            // directly; the call returns only after the installer exits.
            string sourceFile = getSourcePath();

            // FFDShow installation
            stratApplicationProcess(sourceFile + @"ffdshow_rev4500_20130106.exe", @"/VERYSILENT");
        }

        /// <summary>
        /// Remove the FFDShow uninstall information
        /// </summary>
        public static bool removeUninstallInformation()
        {
            // Check registry key is available
            string registryKey = @"Software\Gnu\ffdshow";

            // The uninstall entry is touched only when the package's own HKLM key exists;
            // otherwise nothing changes and the method returns false.
            if (registryValueExists("HKLM", registryKey))
            {
                // when ffdshow is installed
                if (is64BitOS())
                {
                    // On 64-bit Windows, 32-bit programs write their HKLM SOFTWARE keys under
                    // Wow6432Node, so the uninstall entry is looked up there.
                    registryKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\ffdshow_is1";
                }
                else
                {
                    registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ffdshow_is1";
                }

                if (registryValueExists("HKLM", registryKey))
                {
                    // The existence check above guards the delete, and throwOnMissingSubKey is
                    // false as well.
                    Registry.LocalMachine.DeleteSubKey(registryKey, false);
                }

                // True means the package key existed, whether or not an uninstall entry was found.
                return true;
            }

            return false;
        }

        public static string getSourcePath()
        {
            // Get the root folder
            string rootFolder = Path.GetPathRoot(Environment.SystemDirectory);
            // GetPathRoot of the system directory gives the system drive root with its trailing
            // backslash, for example C:\, so folder names are appended without a separator.
            string sourceFile = rootFolder + @"Program Files\Common Files\Calranex IP Camera\filter\";

            // File path generated manullay so the logic need to check with 32bit and 64bits
            if (is64BitOS())
            {
                sourceFile = rootFolder + @"Program Files (x86)\Common Files\Calranex IP Camera\filter\";
            }

            return sourceFile;
        }

        /// <summary>
        /// Ffdshow source Path
        /// </summary>
        /// <returns></returns>
        public static string getFFDShowSourcePath()
        {
            // Get the root folder
            string rootFolder = Path.GetPathRoot(Environment.SystemDirectory);
            // Chooses the drive and the 64-bit folder the same way getSourcePath does.
            string sourceFile = rootFolder + @"Program Files\ffdshow\";

            // File path generated manullay so the logic need to check with 32bit and 64bits
            if (is64BitOS())
            {
                sourceFile = rootFolder + @"Program Files (x86)\ffdshow\";
            }

            return sourceFile;
        }

        /// <summary>
        /// Start application process
        /// </summary>
        /// <param name="setup_path"></param>
        /// <param name="args"></param>
        public static void stratApplicationProcess(string setup_path, string args)
        {
            // Blocks the caller until the process exits. DoEvents pumps pending window messages so
            // the UI keeps responding, and the 250 ms sleep limits how often HasExited is polled.
            Process installer = Process.Start(new ProcessStartInfo() { CreateNoWindow = false, WindowStyle = ProcessWindowStyle.Minimized, FileName = setup_path, Arguments = args });
            while (!installer.HasExited)
            {
                System.Windows.Forms.Application.DoEvents();
                // add 250 ms to prevent flod the main loop
                System.Threading.Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Check the machine is 64bit or not
        /// </summary>
        /// <returns></returns>
        public static bool is64BitOS()
        {
            // Reads the machine-wide environment setting; a value containing x86 counts as 32-bit,
            // and any other value, such as AMD64, counts as 64-bit.
            string RegistryReader = Common.registryValue("HKLM", @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "PROCESSOR_ARCHITECTURE");
            int os_bit = 0;
            if (RegistryReader.Contains("x86")) { os_bit = 32; }
            else { os_bit = 64; }

            if (os_bit == 64)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the common IP camera folder path
        /// </summary>
        /// <returns></returns>
        public static string getCommonPath()
        {
            // Get the root folder
            string rootFolder = Path.GetPathRoot(Environment.SystemDirectory);
            // This is the parent of the folder getSourcePath returns, chosen between the two
            // Program Files folders in the same way.
            string sourceFile = rootFolder + @"Program Files\Common Files\Calranex IP Camera\";

            // File path generated manullay so the logic need to check with 32bit and 64bits
            if (is64BitOS())
            {
                sourceFile = rootFolder + @"Program Files (x86)\Common Files\Calranex IP Camera\";
            }

            return sourceFile;
        }

        public static bool registryValueExists(string hive_HKLM_or_HKCU, string registryRoot)
        {
            RegistryKey regview;
            // The hive name goes through ToUpper, so "hklm" also matches; any other string throws
            // InvalidOperationException.
            switch (hive_HKLM_or_HKCU.ToUpper())
            {
                case "HKLM":
                    // Opens the key read-only; OpenSubKey returns null for an absent key, and the
                    // check below relies on that. Only the key's presence is tested, not any value
                    // in it.
                    regview = Registry.LocalMachine.OpenSubKey(registryRoot, false);
                    break;
                case "HKCU":
                    regview = Registry.CurrentUser.OpenSubKey(registryRoot, false);
                    break;
                default:
                    throw new InvalidOperationException("parameter registryRoot must be either \"HKLM\" or \"HKCU\"");
            }

            if (regview != null)
            {
                regview.Close();
                return true;
            }
            return false;
        }

        public static string registryValue(string hive_HKLM_or_HKCU, string registryRoot, string itemName)
        {

            RegistryKey regview;
            switch (hive_HKLM_or_HKCU.ToUpper())
            {
                case "HKLM":
                    regview = Registry.LocalMachine.OpenSubKey(registryRoot, false);
                    break;
                case "HKCU":
                    regview = Registry.CurrentUser.OpenSubKey(registryRoot, false);
                    break;
                default:
                    throw new InvalidOperationException("parameter registryRoot must be either \"HKLM\" or \"HKCU\"");
            }
            if (regview != null)
            {
                using (regview)
                {
                    return regview.GetValue(itemName).ToString();
                }
            }

            // An absent key yields an empty string rather than null.
            return "";
        }

        public static string getRegValue(RegistryKey root, string key)
        {
            // A missing value gives an empty string; otherwise the value is read a second time and
            // converted with ToString.
            if (root.GetValue(key) == null)
            {
                return "";
            }
            else
            {
                return root.GetValue(key).ToString();
            }
        }

        public static bool addRegisterRegFile(string filepath)
        {
            try
            {
                // The /s switch makes regedit import the file without prompting. The quotes keep a
                // path with spaces as one argument, and WaitForExit blocks until the import ends.
                Process installer = Process.Start("regedit.exe", "/s \"" + filepath + "\"");
                installer.WaitForExit();
                while (!installer.HasExited)
                {
                    System.Windows.Forms.Application.DoEvents();
                    // add 250 ms to prevent flod the main loop
                    System.Threading.Thread.Sleep(250);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure is shown to the user in a message box and reported as false.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
        }

    }
}
