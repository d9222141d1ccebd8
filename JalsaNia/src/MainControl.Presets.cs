/*
 * Keeps the encoder settings and the ribbon controls in step, imports settings files, applies
 * named presets, keeps a recent-file history and reads x264/x265 options from the ini file. Two
 * shared objects carry the state: SettingsPreload holds the display names shown in the galleries,
 * and FFMPEG holds the matching encoder values. ControlsRead copies that state into the controls,
 * and ControlsWrite copies the controls back into it. presetsAdd and the import handler fill the
 * state from an XML source and then refresh the ribbon. While they refresh, they hold LoadedWindow
 * at false so that selection handlers such as VideoCodecsComboboxs_SelectionChanged do not write
 * the half-refreshed values back. Most failures are appended to a log file named by the current
 * minute, and only when the ErrorLOGpath folder exists.
 */
#region Using directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ViennaConv;
using System.IO;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.Forms.MessageBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Clipboard = System.Windows.Clipboard;
using Application = System.Windows.Application;
using Menu = System.Windows.Controls.Menu;
using Binding = System.Windows.Data.Binding;
using Image = System.Windows.Controls.Image;
using System.Diagnostics;
using System.Collections.Generic;
using Res = JalsaNia.Properties.Resources;
using System.Xml.Linq;
using System.Data;
using System.Windows.Controls.Ribbon;
using ViennaEncoderYoutube;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using NAudio.Wave;
using System.Runtime.CompilerServices;
using JalsaNia.Forms;
using System.Xml.Schema;
using System.Xml;
using Window = System.Windows.Window;
using CheckBox = System.Windows.Controls.CheckBox;
using System.CodeDom.Compiler;
using System.Drawing.Text;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using ColorConverter = System.Windows.Media.ColorConverter;
using Brushes = System.Windows.Media.Brushes;
using PixelFormat = System.Windows.Media.PixelFormat;
using PixelFormats = System.Windows.Media.PixelFormats;
#endregion

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Lets the user pick a settings file and hands it to SettingsPreload.SettingsImport. The
        /// ribbon is then rebuilt, and the preset label and icon are updated from what the import
        /// left in SettingsPreload. Only FileName is passed on, which is the first path when
        /// several files are selected.
        /// </summary>
        private void SetInportRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFile_1 = new Microsoft.Win32.OpenFileDialog();
            openFile_1.Filter = "Xml Fájl|*.xml|Minden fájl (*.*)|*.*";
            // FilterIndex is 1-based, so the XML entry is preselected.
            openFile_1.FilterIndex = 1;
            openFile_1.RestoreDirectory = true;
            openFile_1.Multiselect = true;

            if (openFile_1.ShowDialog() == true)
            {
                SettingsPreload.SettingsImport(openFile_1.FileName);




                // The controls and labels are refreshed after the import so the ribbon shows the
                // loaded preset values; the selection handlers stay off meanwhile, as in presetsAdd.
                LoadedWindow = false;
                ControlLoad();
                CodecsLabels();
                LoadedWindow = true;
                // A null PresetName or PresetIcon after the import leaves the current label or
                // icon as it was.
                if (SettingsPreload.PresetName != null)
                    presetsText.Content = SettingsPreload.PresetName;

                if(SettingsPreload.PresetIcon!=null)
                {
                    var ImageIconControl = new BitmapImage();
                    ImageIconControl.BeginInit();
                    // No separator is inserted between RootPath and the stored icon path, so the
                    // stored value must begin with one; presetsAdd builds icon paths the same way.
                    ImageIconControl.UriSource = new Uri(RootPath + SettingsPreload.PresetIcon);
                    ImageIconControl.EndInit();
                    SelectedPresetIcon.Source = ImageIconControl;
                    // Tag keeps the relative path, not the full URI, so the same form is stored
                    // whichever way the icon was loaded.
                    SelectedPresetIcon.Tag= SettingsPreload.PresetIcon;
                }

            }
        }
        #region Create Recent File Item
        /// <summary>
        ///     Append a new item to the recent file history.
        ///     "text" is the new item to append.
        /// </summary>
        /// <param name="text"></param>
        /// 
        private void RecentItemWrite(string text)
        {
            // "Legutóbbi fájlok" off records nothing.
            if (ini.IniReadValue("Settings", "Recent") == "false")
            {
                return;
            }
            // textsearch becomes true when the text is already in the history; a duplicate is
            // never appended a second time.
            bool textsearch = false;
            List<string> lines = new List<string>();
            try
            {
                // When the file does not exist yet, lines stays empty, and the first nonempty text
                // creates the file through WriteAllLines below.
                if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
                {
                    lines = File.ReadLines(RootPath + "\\Configs\\FileHistory.txt").ToList();

                    // The oldest entries are dropped first, so at most 16 stay, and then every
                    // one of them is compared.
                    while (lines.Count >= 17)
                    {
                        // For example, a history of 20 lines loses its first 4 and keeps 16; one
                        // new entry then makes 17 on disk. The trimmed list is saved only when
                        // something is appended, so a duplicate or empty text leaves the file at
                        // its old length.
                        lines.RemoveAt(0);
                    }
                    for (int i = 0; i < lines.Count; i++)
                    {
                        // The comparison is exact and case-sensitive; the loop runs on after a
                        // match without changing the result.
                        if (text == lines[i])
                        {
                            textsearch = true;
                        }
                    }
                }


                // Empty text is never stored, even when the history is empty.
                if (!textsearch && text != "")
                {
                    lines.Add(text);

                    File.WriteAllLines(RootPath + "\\Configs\\FileHistory.txt", lines);

                }

                // RecentFilesAdding is called after any write, and also when nothing was written,
                // for example for a duplicate, for empty text or for an unchanged file.
                RecentFilesAdding();

            }
            catch (Exception ex)
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Nothing is logged unless the log folder exists. The name ends in the minute of
                // the failure, so failures in the same minute share one file. Here WriteAllText
                // replaces that file's contents before the separator is appended, while the other
                // handlers in this class append.
                if (Directory.Exists(ErrorLOGpath))
                {
                    string[] logAdatLog = new string[3];
                    logAdatLog[0] = ErrorLOGpath;
                    logAdatLog[1] = "\\Error_Vienna_Encoder_";
                    logAdatLog[2] = DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    string LogFIle;
                    LogFIle = string.Join("", logAdatLog);
                    string createText = "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString();
                    File.WriteAllText(LogFIle, createText);

                    string append = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(LogFIle, append);
                }
                // If the history file is still missing after a failure, it is created with the
                // text as its only content, written without a trailing newline.
                if (!File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
                {
                    File.Create(RootPath + "\\Configs\\FileHistory.txt").Dispose();
                    File.AppendAllText(RootPath + "\\Configs\\FileHistory.txt", text);
                }
            }

        }
        #endregion

        #region Remove Recent File
        /// <summary>
        /// Removes every line exactly equal to text, duplicates included. A missing history file is
        /// left alone, and no exception is handled here.
        /// </summary>
        private void RecentItemRemove(string text)
        {
            if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
            {
                // Only this entry leaves the history; the others stay in their order.
                File.WriteAllLines(RootPath + "\\Configs\\FileHistory.txt", File.ReadAllLines(RootPath + "\\Configs\\FileHistory.txt").Where(line => line != text));
            }



        }
        #endregion




        /// <summary>
        /// Toggles the warning details panel between collapsed (height 0) and 48 units high. Any
        /// height above 0 counts as open. DetailsImage is mirrored around its centre: horizontally
        /// when the panel collapses, vertically when it opens.
        /// </summary>
        private void WarnImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (WarnDetails.Height > 0)
            {
                WarnDetails.Height = 0;
                DetailsImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                // A new ScaleTransform replaces the previous one on each click instead of
                // combining with it, so only one mirror is ever applied.
                ScaleTransform flipTransform = new ScaleTransform();

                flipTransform.ScaleX = -1;

                DetailsImage.RenderTransform = flipTransform;
            }
            else
            {
                WarnDetails.Height = 48;
                DetailsImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                ScaleTransform flipTransform = new ScaleTransform();

                flipTransform.ScaleY = -1;

                DetailsImage.RenderTransform = flipTransform;
            }


        }

        private void presetsButton_Click(object sender, RoutedEventArgs e)
        {
            // Return the object that the button is contained in.
            // Find its position relative to the parent window.

            GeneralTransform p = presetsButton.TransformToAncestor(System.Windows.Window.GetWindow(this));
            // g is the button's top-left corner in the coordinates of its window.
            System.Windows.Point g = p.Transform(new System.Windows.Point(0, 0));

            PresetsWindow frmPreset = new PresetsWindow(); 

            // For example, with the window at Left 100, Top 50 and the button at (300, 20) inside
            // it, the popup opens at Left 100 + 300 - 140 = 260 and Top 50 + 20 + 32 = 102.
            frmPreset.Top = System.Windows.Window.GetWindow(this).Top + g.Y + 32;
            frmPreset.Left = System.Windows.Window.GetWindow(this).Left + g.X - 140;

               // The handler is attached before Show so that a name picked in the popup reaches
               // FrmPreset_TextAvailable. Each click creates a new popup with its own
               // subscription.
               frmPreset.TextAvailable += new PresetsWindow.TextAvailableEventHandler(FrmPreset_TextAvailable);

            // Show is modeless and returns at once; the result arrives later through the event.
            frmPreset.Show();
        }
        /// <summary>
        /// The label is set before presetsAdd because presetsAdd looks the preset up by
        /// presetsText.Content.
        /// </summary>
        private void FrmPreset_TextAvailable(String NAME)
        {
            presetsText.Content = NAME;
            presetsAdd();
        }
        /// <summary>
        /// Pushes SettingsPreload and FFMPEG into the ribbon. For each gallery whose display name
        /// is nonempty, a new item gets the name as Content and the encoder value as Tag; it is
        /// made the selection, and then SelectedValue is set to the encoder value. A gallery whose
        /// name is null or empty keeps its current selection.
        /// </summary>
        private void ControlsRead()
        {
            try
            {


                //Video codecs
                if (SettingsPreload.VcodecsName != null && SettingsPreload.VcodecsName != "")
                {
                    RibbonGalleryItem VcodecsControl = new RibbonGalleryItem();
                    VcodecsControl.Content = SettingsPreload.VcodecsName;
                    VcodecsControl.Tag = FFMPEG.VCodec;
                    VcodecSel.SelectedItem = VcodecsControl;
                    VcodecSel.SelectedValue = FFMPEG.VCodec;
                }


                //Audio codecs

                if (SettingsPreload.AcodecsName != null && SettingsPreload.AcodecsName != "")
                {
                    RibbonGalleryItem ACControl = new RibbonGalleryItem();
                    ACControl.Content = SettingsPreload.AcodecsName;
                    ACControl.Tag = FFMPEG.ACodec;
                    AcodecSel.SelectedItem = ACControl;
                    AcodecSel.SelectedValue = FFMPEG.ACodec;
                }

                //Container
                if (SettingsPreload.ContainerName != null && SettingsPreload.ContainerName != "")
                {
                    RibbonGalleryItem ContainerControl = new RibbonGalleryItem();
                    ContainerControl.Content = SettingsPreload.ContainerName;
                    ContainerControl.Tag = FFMPEG.Extension;
                    ContainerSel.SelectedItem = ContainerControl;
                    ContainerSel.SelectedValue = FFMPEG.Extension;
                }

                //Resolution
                if (SettingsPreload.ResolutionName != null && SettingsPreload.ResolutionName != "")
                {




                    RibbonGalleryItem ResolutionControl = new RibbonGalleryItem();
                    ResolutionControl.Content = SettingsPreload.ResolutionName;
                    ResolutionControl.Tag = FFMPEG.Resolution;
                    ResolutionSel.SelectedItem = ResolutionControl;
                    ResolutionSel.SelectedValue = FFMPEG.Resolution;




                }

                //Video Bitrate
                if (SettingsPreload.VBitrateName != null && SettingsPreload.VBitrateName != "")
                {
                    RibbonGalleryItem VideoBitrateControl = new RibbonGalleryItem();
                    VideoBitrateControl.Content = SettingsPreload.VBitrateName;
                    VideoBitrateControl.Tag = FFMPEG.VBitrate;
                    // Unlike the other galleries, the video bitrate item is added to
                    // ribbonVidBitrateG, and SelectedItem is given the name string rather than the
                    // item.
                    ribbonVidBitrateG.Items.Add(VideoBitrateControl);
                    VBitrateSel.SelectedItem = SettingsPreload.VBitrateName;
                    VBitrateSel.SelectedValue = FFMPEG.VBitrate;
                }

                //Audio Bitrate
                if (SettingsPreload.ABitrateName != null && SettingsPreload.ABitrateName != "")
                {
                    RibbonGalleryItem ABitrateControl = new RibbonGalleryItem();
                    ABitrateControl.Content = SettingsPreload.ABitrateName;
                    ABitrateControl.Tag = FFMPEG.ABitrate;
                    ABitrateSel.SelectedItem = ABitrateControl;
                    ABitrateSel.SelectedValue = FFMPEG.ABitrate;
                }


                //Audio Sample

                if (SettingsPreload.ASampleName != null && SettingsPreload.ASampleName != "")
                {
                    RibbonGalleryItem ASampleControl = new RibbonGalleryItem();
                    ASampleControl.Content = SettingsPreload.ASampleName;
                    ASampleControl.Tag = FFMPEG.Asample;
                    ASampleSel.SelectedItem = ASampleControl;
                    ASampleSel.SelectedValue = FFMPEG.Asample;
                }

                //Audio Channel 

                if (SettingsPreload.AChannelName != null && SettingsPreload.AChannelName != "")
                {
                    RibbonGalleryItem AChannelControl = new RibbonGalleryItem();
                    AChannelControl.Content = SettingsPreload.AChannelName;
                    AChannelControl.Tag = FFMPEG.AChannels;
                    AchannelSel.SelectedItem = AChannelControl;
                    AchannelSel.SelectedValue = FFMPEG.AChannels;
                }
                //Colorspace 
                if (SettingsPreload.ColorspaceName != null && SettingsPreload.ColorspaceName != "")
                {
                    // For colorspace and FPS the display name goes into SelectedValue and the
                    // encoder value into Tag; ControlsWrite reads them back from the same places.
                    ColorspaceSet.SelectedValue = SettingsPreload.ColorspaceName;
                    ColorspaceSet.Tag = FFMPEG.colorspace;
                }

                //fps

                if (SettingsPreload.FPSName != null && SettingsPreload.FPSName != "")
                {

                    FPSSet.SelectedValue = SettingsPreload.FPSName;
                    FPSSet.Tag = FFMPEG.fps;
                }


                //chekcBoxes


                if (FFMPEG.copyvideocodecs == true)
                {
                    originalcodecsCb.IsChecked = true;
                }
                if (FFMPEG.copyaudiocodecs == true)
                {
                    audiocopyCb.IsChecked = true;
                }
                if (FFMPEG.disable_video == true)
                {
                    onlyaudioCb.IsChecked = true;
                }
                if (FFMPEG.disable_audio == true)
                {
                    audiodisabledCb.IsChecked = true;
                }
                // The two aspect toggles follow the stored value: "16:9" checks asceptwBt only,
                // "4:3" checks asceptsBt only, and any other value clears both.
                if (FFMPEG.videoaspect == "16:9")
                {
                    asceptwBt.IsChecked = true;
                }
                else
                {
                    asceptwBt.IsChecked = false;
                }
                if (FFMPEG.videoaspect == "4:3")
                {
                    asceptsBt.IsChecked = true;
                }
                else
                {
                    asceptsBt.IsChecked = false;
                }




                // The codec labels are refreshed last, after every control has its value.
                CodecsLabels();
            }
            catch (Exception ex)
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // A failure stops the remaining controls from being set. It is appended to the
                // per-minute log when the folder exists, and otherwise it is dropped.
                if (Directory.Exists(ErrorLOGpath))
                {
                    string[] logAdatLog = new string[3];
                    logAdatLog[0] = ErrorLOGpath;
                    logAdatLog[1] = "\\Error_Vienna_Encoder_";
                    logAdatLog[2] = DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    string LogFIle;
                    LogFIle = string.Join("", logAdatLog);
                    File.AppendAllText(LogFIle, "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string append = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(LogFIle, append);


                }
            }
        }
        /// <summary>
        /// Reads the ribbon back into SettingsPreload and FFMPEG, mirroring ControlsRead. Each
        /// gallery's text becomes the display name and its SelectedValue becomes the encoder value.
        /// A gallery with empty text leaves both unchanged.
        /// </summary>
        private void ControlsWrite()
        {

            //Vid codecs

            try
            {


                if (VCCombobox.Text != null && VCCombobox.Text != "")
                {
                    SettingsPreload.VcodecsName = VCCombobox.Text;
                    // If a gallery shows text but has no SelectedValue, ToString throws here. The
                    // catch below logs it, and the fields after it are not written in this call.
                    FFMPEG.VCodec = VcodecSel.SelectedValue.ToString();
                }


                //Aud codecs
                if (ACCombobox.Text != null && ACCombobox.Text != "")
                {
                    SettingsPreload.AcodecsName = ACCombobox.Text;
                    FFMPEG.ACodec = AcodecSel.SelectedValue.ToString();
                }
                //Cont 
                if (ContainerCombobox.Text != null && ContainerCombobox.Text != "")
                {
                    SettingsPreload.ContainerName = ContainerCombobox.Text;
                    FFMPEG.Extension = ContainerSel.SelectedValue.ToString();
                }

                //Reso
                if (ResCombobox.Text != null && ResCombobox.Text != "")
                {
                    SettingsPreload.ResolutionName = ResCombobox.Text;
                    FFMPEG.Resolution = ResolutionSel.SelectedValue.ToString();
                }

                //Vbit
                if (ribbonVidBitrate.Text != null && ribbonVidBitrate.Text != "")
                {
                    SettingsPreload.VBitrateName = ribbonVidBitrate.Text;
                    FFMPEG.VBitrate = VBitrateSel.SelectedValue.ToString();
                }


                //Abit
                if (ABCombobox.Text != null && ABCombobox.Text != "")
                {
                    SettingsPreload.ABitrateName = ABCombobox.Text;
                    FFMPEG.ABitrate = ABitrateSel.SelectedValue.ToString();
                }

                //ASam
                if (ASampleCb.Text != null && ASampleCb.Text != "")
                {
                    SettingsPreload.ASampleName = ASampleCb.Text;
                    FFMPEG.Asample = ASampleSel.SelectedValue.ToString();
                }

                //ACCb 
                if (ACcB.Text != null && ACcB.Text != "")
                {
                    SettingsPreload.AChannelName = ACcB.Text;
                    FFMPEG.AChannels = AchannelSel.SelectedValue.ToString();
                }


                //Colorspace 
                if (ColorspaceSet.SelectedValue != null && ColorspaceSet.SelectedValue.ToString() != "")
                {
                    // The encoder value comes from Tag, matching where ControlsRead stores it; a
                    // null Tag throws into the catch.
                    SettingsPreload.ColorspaceName = ColorspaceSet.SelectedValue.ToString();
                    FFMPEG.colorspace = ColorspaceSet.Tag.ToString();
                }

                //FPS
                if (FPSSet.SelectedValue != null && FPSSet.SelectedValue.ToString() != "")
                {
                    SettingsPreload.FPSName = FPSSet.SelectedValue.ToString();
                    FFMPEG.fps = FPSSet.Tag.ToString();
                }

                //Checbox 
                if (originalcodecsCb.IsChecked == true)
                {
                    FFMPEG.copyvideocodecs = true;
                }
                else
                {
                    FFMPEG.copyvideocodecs = false;
                }

                // CompressionTypeCb sets FFMPEG.IsPass.
                if (CompressionTypeCb.IsChecked == true)
                {
                    FFMPEG.IsPass = true;
                }
                else
                {
                    FFMPEG.IsPass = false;
                }
                if (audiocopyCb.IsChecked == true)
                {
                    FFMPEG.copyaudiocodecs = true;
                }
                else
                {
                    FFMPEG.copyaudiocodecs = false;
                }


                if (onlyaudioCb.IsChecked == true)
                {
                    FFMPEG.disable_video = true;
                }
                else
                {
                    FFMPEG.disable_video = false;
                }
                if (audiodisabledCb.IsChecked == true)
                {
                    FFMPEG.disable_audio = true;
                }
                else
                {
                    FFMPEG.disable_audio = false;
                }
                // videoaspect takes the text of screenCustomBt.Tag; ControlsRead compares this
                // value with "16:9" and "4:3". A null Tag throws into the catch.
                if (screenCustomBt.Tag.ToString() != "0x0 ")
                {
                    FFMPEG.videoaspect = screenCustomBt.Tag.ToString();
                }
                else
                {
                    FFMPEG.videoaspect = screenCustomBt.Tag.ToString();
                }
            }
            catch (Exception ex)
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The failure is appended to the per-minute log when the folder exists; the fields
                // after the failing one keep their previous values.
                if (Directory.Exists(ErrorLOGpath))
                {
                    string[] logAdatLog = new string[3];
                    logAdatLog[0] = ErrorLOGpath;
                    logAdatLog[1] = "\\Error_Vienna_Encoder_";
                    logAdatLog[2] = DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    string LogFIle;
                    LogFIle = string.Join("", logAdatLog);
                    File.AppendAllText(LogFIle, "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string append = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(LogFIle, append);
                }
            }

        }
        /// <summary>
        ///     X264 Preset 
        /// </summary>
        private void X264_X265_Read()
        {
            // Each key is read once; a key that is missing or empty leaves the current encoder
            // value unchanged, and "none" clears it.
            string presets = ini.IniReadValue("x264_x265", "x264Presets");
            // For example, a stored value such as "slow" is copied, "none" clears FFMPEG.presets,
            // and an empty value changes nothing.
            if (presets != "" && presets != null && presets != "none")
            {
                FFMPEG.presets = presets;
            }
            else if (presets == "none")
            {
                FFMPEG.presets = "";
            }
            string level = ini.IniReadValue("x264_x265", "x264ProfileLevel");
            if (level != "" && level != "none")
            {
                FFMPEG.x264ProfileLevel = level;
            }
            else if (level == "none")
            {
                FFMPEG.x264ProfileLevel = "";
            }
            // The placeholders "none" and "Nincs" both mean no CRF value, so either clears it.
            string crf = ini.IniReadValue("x264_x265", "x264crf");
            // For example, a stored "23" becomes FFMPEG.x264crf "23", while "Nincs" sets it to the
            // empty string.
            if (crf != "" && crf != "none" && crf != "Nincs")
            {
                FFMPEG.x264crf = crf;
            }
            else if (crf == "none" || crf == "Nincs")
            {
                FFMPEG.x264crf = "";
            }

        }

        /// <summary>
        /// Applies the preset named in presetsText from Configs\presets.xml to SettingsPreload,
        /// FFMPEG and the ribbon, and then rebuilds the controls. Nothing happens until
        /// LoadedWindow is true and the label has content. Exceptions here are not caught.
        /// </summary>
        private void presetsAdd()
        {

            if (LoadedWindow == true && presetsText.Content != null)
            {
                string filePathPreset = RootPath + "\\Configs\\presets.xml";
                // The file is reloaded from disk on every call into the shared xdoc field, so
                // changes made on disk are seen. A missing or malformed file throws from Load.
                xdoc = XDocument.Load(filePathPreset);
                string TextPresets = presetsText.Content.ToString();
                if (TextPresets != null)
                {
                    // The match on PresetName is exact. A PresetList without a PresetName element
                    // throws when its Value is read. If several presets share the name, they are
                    // applied in document order, so the last one wins for each field it contains.
                    var values1 = from xNode in xdoc.Root.Descendants("PresetList")
                                  where xNode.Element("PresetName").Value == TextPresets
                                  select xNode;

                    foreach (XElement ve in values1)
                    {
                        if (ve.Element("PresetIcon") != null)
                        {
                            var ImageIconControl = new BitmapImage();
                            ImageIconControl.BeginInit();
                            ImageIconControl.UriSource = new Uri(RootPath + ve.Element("PresetIcon").Value);
                            ImageIconControl.EndInit();
                            SelectedPresetIcon.Source = ImageIconControl;
                            SelectedPresetIcon.Tag = ve.Element("PresetIcon").Value;
                        }
                        if (ve.Element("Vcodecs") != null)
                        {


                            // In a preset, each element's text is the display name and its first
                            // attribute is the encoder value; an element without attributes throws
                            // on FirstAttribute.
                            SettingsPreload.VcodecsName = ve.Element("Vcodecs").Value;
                            FFMPEG.VCodec = ve.Element("Vcodecs").FirstAttribute.Value;
                            VcodecSel.SelectedValue = FFMPEG.VCodec;
                        }
                        if (ve.Element("Acodecs") != null)
                        {
                            SettingsPreload.AcodecsName = ve.Element("Acodecs").Value;
                            FFMPEG.ACodec = ve.Element("Acodecs").FirstAttribute.Value;
                            AcodecSel.SelectedValue = FFMPEG.ACodec;
                        }
                        if (ve.Element("Container") != null)
                        {

                            SettingsPreload.ContainerName = ve.Element("Container").Value;
                            FFMPEG.Extension = ve.Element("Container").FirstAttribute.Value;
                            ContainerSel.SelectedValue = ve.Element("Container").FirstAttribute.Value;

                        }
                        if (ve.Element("Resolution") != null)
                        {
                            SettingsPreload.ResolutionName = ve.Element("Resolution").Value;
                            FFMPEG.Resolution = ve.Element("Resolution").FirstAttribute.Value;
                            ResolutionSel.SelectedValue = FFMPEG.Resolution;

                        }
                        if (ve.Element("VBitrate") != null)
                        {
                            // For the video bitrate only SettingsPreload and FFMPEG are updated
                            // here; no gallery's SelectedValue is set.
                            RibbonGalleryItem vBitratePreset = new RibbonGalleryItem();
                            vBitratePreset.Content = ve.Element("VBitrate").Value;
                            vBitratePreset.Tag = ve.Element("VBitrate").FirstAttribute.Value;
                            SettingsPreload.VBitrateName = ve.Element("VBitrate").Value;
                            FFMPEG.VBitrate = ve.Element("VBitrate").FirstAttribute.Value;
                        }
                        if (ve.Element("ABitrate") != null)
                        {
                            SettingsPreload.ABitrateName = ve.Element("ABitrate").Value;
                            FFMPEG.ABitrate = ve.Element("ABitrate").FirstAttribute.Value;
                            ABitrateSel.SelectedValue = FFMPEG.ABitrate;
                        }
                        if (ve.Element("ASample") != null)
                        {
                            SettingsPreload.ASampleName = ve.Element("ASample").Value;
                            FFMPEG.Asample = ve.Element("ASample").FirstAttribute.Value;
                            ASampleSel.SelectedValue = FFMPEG.Asample;
                        }
                        if (ve.Element("AChannel") != null)
                        {
                            SettingsPreload.AChannelName = ve.Element("AChannel").Value;
                            FFMPEG.AChannels = ve.Element("AChannel").FirstAttribute.Value;
                            AchannelSel.SelectedValue = FFMPEG.AChannels;
                        }
                        // CopyVCodecs, CopyACodecs, OnlyAudio, DisableAudio and AscpetRatio are
                        // read without a null check, so a preset missing any of them throws out of
                        // this method. CopyVCodecs and DisableAudio clear their box for any value
                        // other than "true".
                        if (ve.Element("CopyVCodecs").Value == "true")
                        {
                            originalcodecsCb.IsChecked = true;
                        }
                        else
                        {
                            originalcodecsCb.IsChecked = false;
                        }
                        if (ve.Element("CopyACodecs").Value == "true")
                        {
                            audiocopyCb.IsChecked = true;
                        }
                        else if (ve.Element("CopyACodecs").Value == "false")
                        {
                            audiocopyCb.IsChecked = false;
                        }
                        if (ve.Element("OnlyAudio").Value == "true")
                        {
                            onlyaudioCb.IsChecked = true;
                        }
                        else if (ve.Element("OnlyAudio").Value == "false")
                        {
                            onlyaudioCb.IsChecked = false;
                        }
                        if (ve.Element("DisableAudio").Value == "true")
                        {
                            audiodisabledCb.IsChecked = true;
                        }
                        else
                        {
                            audiodisabledCb.IsChecked = false;
                        }
                        // This uses the same aspect rule as ControlsRead, with "AscpetRatio" as
                        // the element name.
                        if (ve.Element("AscpetRatio").Value == "16:9")
                        {
                            asceptwBt.IsChecked = true;
                        }
                        else
                        {
                            asceptwBt.IsChecked = false;
                        }
                        if (ve.Element("AscpetRatio").Value == "4:3")
                        {
                            asceptsBt.IsChecked = true;
                        }
                        else
                        {
                            asceptsBt.IsChecked = false;
                        }
                    }
                    // LoadedWindow is held at false so that the selection handlers return early
                    // while ControlLoad and CodecsLabels rebuild the ribbon. This refresh also
                    // runs when no preset matched the name.
                    LoadedWindow = false;
                    ControlLoad();
                    CodecsLabels();
                    LoadedWindow = true;
                }
            }
        }
        /// <summary>
        /// Runs only when LoadedWindow is true. It stores the newly chosen video codec and, when
        /// videoContainerList is enabled, also switches the container to the one paired with that
        /// codec.
        /// </summary>
        private void VideoCodecsComboboxs_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            if (LoadedWindow == true)
            {
                try
                {
                    if (VCCombobox.Text != null && VCCombobox.Text != "")
                    {
                        SettingsPreload.VcodecsName = VCCombobox.Text;
                        FFMPEG.VCodec = VcodecSel.SelectedValue.ToString();
                        if (videoContainerList.IsEnabled == true)
                        {
                            // Tables[0] and Tables[1] are paired by row index. Column 0 of
                            // Tables[0] holds codec display names, and in Tables[1] column 0 holds
                            // the extension and column 1 the container name. For example, if row 3
                            // of Tables[0] matches, row 3 of Tables[1] supplies the container. The
                            // loop does not stop at a match, so a later match overrides an earlier
                            // one. If Tables[1] has fewer rows, the indexer throws into the catch.
                            for (int i = 0; i < dataSet1.Tables[0].Rows.Count; i++)
                            {
                                DataRow row = dataSet1.Tables[0].Rows[i];
                                if (SettingsPreload.VcodecsName == row[0].ToString())
                                {
                                    DataRow row2 = dataSet1.Tables[1].Rows[i];
                                    FFMPEG.Extension = row2[0].ToString();
                                    SettingsPreload.ContainerName = row2[1].ToString();
                                    // LastVideoContainer keeps the container that was picked this
                                    // way.
                                    LastVideoContainer = SettingsPreload.ContainerName;
                                    ContainerSel.SelectedValue = FFMPEG.Extension;
                                    ContainerCombobox.Text = SettingsPreload.ContainerName;

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // The failure is appended to the per-minute log when the folder exists; the
                    // values already assigned before it stay in place.
                    if (Directory.Exists(ErrorLOGpath))
                    {
                        string[] logAdatLog = new string[3];
                        logAdatLog[0] = ErrorLOGpath;
                        logAdatLog[1] = "\\Error_Vienna_Encoder_";
                        logAdatLog[2] = DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                        string LogFIle;
                        LogFIle = string.Join("", logAdatLog);
                        File.AppendAllText(LogFIle, "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                        string append = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                        File.AppendAllText(LogFIle, append);
                    }
                }
                // The labels are refreshed after the try block, so they also update after a logged
                // failure, but never while LoadedWindow is false.
                CodecsLabels();
            }
        }
    }
}
