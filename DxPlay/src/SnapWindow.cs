/*
 * Shows a snapshot image file in a fixed, top-most dialog and lets the user save it as JPEG or
 * GIF, together with two reports. The constructor loads the file into one bitmap, which the panel
 * displays and Save writes out. After writing the image, Save closes the form and then writes a
 * text report of the channel's public properties and the camera capabilities. It then asks
 * Configuration to download a report archive. Closing by any path runs FormClosed, which disposes
 * the bitmap and deletes the source file. Errors in saving or closing are shown in a message box,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using DxPlay.Repository;
using DxPlay.Business;


namespace DxPlay
{
    public class SnapWindow : Form
    {
        /// <summary>
        /// The bitmap that Save writes out is the same object as the panel's BackgroundImage, so
        /// disposing the background in FormClosed releases this bitmap too.
        /// </summary>
        private Bitmap m_bitmap;
        private StreamingChannel streaminChannel;
        private ViewerSetting m_viewer_setting;
        /// <summary>
        /// The source snapshot path, which is deleted when the form closes, whether or not the user
        /// saved.
        /// </summary>
        private string fileName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Panel panel_ShowSnapImage;
        /// <summary>
        /// These sizing values are read only by the constructor.
        /// </summary>
        private int clientRegionBoderHeight=80;
        private int maxPanelWidth=960;
        private int maxPnaelHeight=540;
        private int nOpenedWindow = 10000;


        /// <summary>
        /// An exception from Image.FromFile, such as a missing or unreadable file, leaves the
        /// constructor before any sizing is done. The channel and setting are kept only for the
        /// reports that Save writes.
        /// </summary>
        public SnapWindow(string path,StreamingChannel currentChennal,ViewerSetting setting)
        {
            InitializeComponent();

            this.streaminChannel = currentChennal;
            this.m_viewer_setting = setting;
            this.fileName=path;

            // Image.FromFile keeps the file locked while the bitmap is alive.
            // SnapWindow_FormClosed disposes it before deleting the file for this reason.
            m_bitmap = (Bitmap)Image.FromFile(fileName);

            // The form is capped at 960x540 plus an 80-pixel band for the buttons, while the panel
            // keeps the full image size and AutoScroll scrolls it. A 1920x1080 snap gives a
            // 960x620 form over a 1920x1080 panel. A 640x480 snap gives 640x560.
            int width=m_bitmap.Width < maxPanelWidth ? m_bitmap.Width : maxPanelWidth;
            int height=m_bitmap.Height < maxPnaelHeight ? m_bitmap.Height : maxPnaelHeight;
            
            this.Width = width;
            this.Height =  height+ clientRegionBoderHeight;

            panel_ShowSnapImage.Width=m_bitmap.Width;
            panel_ShowSnapImage.Height = m_bitmap.Height;

            panel_ShowSnapImage.BackgroundImage = m_bitmap;

        }

        /// <summary>
        /// Cancelling the dialog does nothing and leaves the form open. After OK, the order is:
        /// save the image, close the form, write the text report, then download the archive.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try
            {
                saveFileDialog.Filter = "JPEG files (*.jpg) |*.jpg| GIF files (*.gif) |*.gif";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.OverwritePrompt = true;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // FilterIndex is 1-based, so 1 is the JPEG entry. Any other index saves as
                    // GIF, whatever extension the name has.
                    if (saveFileDialog.FilterIndex == 1)
                    {
                        m_bitmap.Save(saveFileDialog.FileName, ImageFormat.Jpeg);
                    }
                    else
                    {
                        m_bitmap.Save(saveFileDialog.FileName, ImageFormat.Gif);
                    }

                    // Closing raises FormClosed, which disposes m_bitmap and deletes the source
                    // file. The image is already saved, and nothing below may touch m_bitmap.
                    Close();

                    string imageFileOnlyWthtExt = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                    // Both reports go beside the image. For C:\snaps\shot.jpg they are
                    // C:\snaps\shot_settings.txt and C:\snaps\shot_settingreport.tar, and an
                    // existing text report is overwritten.
                    string settingPath = Path.GetDirectoryName(saveFileDialog.FileName) + "\\" + imageFileOnlyWthtExt + "_settings.txt";

                    // FileMode.Create truncates an existing file. The StreamWriter takes over this
                    // stream and releases it at the end of the using block.
                    FileStream fileStream = new FileStream(settingPath, FileMode.Create, FileAccess.Write);


                    using (StreamWriter streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.Write("Image: " + Path.GetFileName(saveFileDialog.FileName) + Environment.NewLine);

                        streamWriter.Write("=================================================================");
                        streamWriter.Write(Environment.NewLine + "Streaming Channel" + Environment.NewLine);
                        streamWriter.Write("=================================================================");
                        streamWriter.Write(Environment.NewLine);

                        // GetType returns the runtime type, so properties declared by a derived
                        // class are listed too. A null channel throws here, after the image is
                        // saved and the form closed, and the catch reports it.
                        Type type =  streaminChannel.GetType();

                        // Every public property of the channel is listed as Name = value. A null
                        // value prints as empty, because string concatenation treats null as
                        // empty.
                        PropertyInfo[] propertyInfos = type.GetProperties();
                        foreach (PropertyInfo each in propertyInfos)
                        {
                            streamWriter.Write(each.Name + " = " + each.GetValue(streaminChannel, null) + Environment.NewLine);
                            
                        }

                        // Each capability is written as Property = Value on its own line, under a
                        // second banner.
                        Configuration configuration = new Configuration(m_viewer_setting);
                        List<Configuration.CameraCapabilities> settingsList = configuration.getCameraCapabilitiesList();

                        streamWriter.Write("=================================================================");
                        streamWriter.Write(Environment.NewLine + "Camera Capabilities" + Environment.NewLine);
                        streamWriter.Write("=================================================================");
                        streamWriter.Write(Environment.NewLine);
                             
                        foreach (Configuration.CameraCapabilities prop in settingsList)
                        {
                            streamWriter.Write(prop.Property + " = " + prop.Value + Environment.NewLine);
                        }
                        streamWriter.Close();
                    }
                    string downloadPath = Path.GetDirectoryName(saveFileDialog.FileName) + "\\" + imageFileOnlyWthtExt + "_settingreport.tar";
                    // A separate Configuration is built from the same setting for the download. A
                    // false return shows an error, and an exception goes to the catch.
                    Configuration config = new Configuration(m_viewer_setting);
                    if (!config.sendDownloadHTTPSRequest(downloadPath))
                        MessageBox.Show("Unable to download the setting report from the camera.", "Error : Saving Snapshot");
                }
                
            }
            catch (Exception ex)
            {
                // Files written before the failure are left in place.
                MessageBox.Show(ex.Message, "Error : Saving Snapshot");
            }
        }
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This runs for Save, Cancel and the title-bar close alike.
        /// </summary>
        private void SnapWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The dispose must come before the delete, because the bitmap holds the file lock.
                panel_ShowSnapImage.BackgroundImage.Dispose();

                // The existence check means a file that is already gone is skipped and does not
                // raise an error.
                if (fileName != "" && fileName != null && System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error : Closing Snap Window");
            }
        }

        /// <summary>
        /// Only the designer container is released here. The bitmap is released in FormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel starts at y=43, below the two buttons, and the constructor later resizes it to
        /// the image size.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Save = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.panel_ShowSnapImage = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // button_Save
            // 
            this.button_Save.Location = new System.Drawing.Point(5, 7);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(59, 30);
            this.button_Save.TabIndex = 0;
            this.button_Save.Text = "Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(70, 7);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(59, 30);
            this.button_Cancel.TabIndex = 1;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // panel_ShowSnapImage
            // 
            this.panel_ShowSnapImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_ShowSnapImage.Location = new System.Drawing.Point(0, 43);
            this.panel_ShowSnapImage.Name = "panel_ShowSnapImage";
            this.panel_ShowSnapImage.Size = new System.Drawing.Size(275, 238);
            this.panel_ShowSnapImage.TabIndex = 1;
            // 
            // SnapWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(275, 288);
            this.Controls.Add(this.panel_ShowSnapImage);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SnapWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Snapshot";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SnapWindow_FormClosed);
            this.ResumeLayout(false);
        }

    }
}
