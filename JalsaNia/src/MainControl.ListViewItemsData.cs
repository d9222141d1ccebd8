/*
 * Gathers shared pieces of MainControl: the application folder path, two static counters, Win32
 * declarations for holding off system sleep and for shell file information, a nested
 * CallerMemberName attribute, and ListViewItemsData, the model for one list view row. A row's
 * properties come in two kinds. Those with a backing field call OnPropertyChanged in their setter,
 * so WPF bindings on that row refresh when they are assigned. The auto-properties only store
 * per-item settings and state and notify nobody.
 */
namespace JalsaNia
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using NAudio.CoreAudioApi;
    using ViennaEncoderYoutube;
    using Forms;

    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Static, so it is computed once from the executing assembly's file location and not from
        /// the current working directory, which can differ when the program is started from
        /// elsewhere.
        /// </summary>
        private static String RootPath = System.IO.Path.GetDirectoryName(
        System.Reflection.Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Both counters are static, so every MainControl instance reads and writes the same two
        /// values; they start at 1 and 0.
        /// </summary>
        public static int statusprocess = 1;
        public static int TaskPercent = 0;

        #region PreventComputerSleep
        /// <summary>
        /// Passing ES_CONTINUOUS | ES_SYSTEM_REQUIRED keeps Windows from sleeping until
        /// SetThreadExecutionState is called again with ES_CONTINUOUS alone, which restores normal
        /// idle behaviour.
        /// </summary>
        internal static class NativeMethods
        {
            // Import SetThreadExecutionState Win32 API and necessary flags
            [DllImport("kernel32.dll")]
            public static extern uint SetThreadExecutionState(uint esFlags);
            /// <summary>
            /// SetThreadExecutionState returns the previous state flags, or zero when the call
            /// fails.
            /// </summary>
            public const uint ES_CONTINUOUS = 0x80000000;
            public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        }
        #endregion

        #region CallerMemberNameAttribute
        /// <summary>
        /// Allows you to obtain the method or property name of the caller to the method.
        /// </summary>
        [AttributeUsage(AttributeTargets.Parameter,
            AllowMultiple = false, Inherited = false)]
        public class CallerMemberNameAttribute : Attribute
        {
            /// <summary>
            /// OnPropertyChanged sits in a class nested in MainControl, and the file does not
            /// import System.Runtime.CompilerServices, so the [CallerMemberName] there resolves to
            /// this nested type.
            /// </summary>
            public CallerMemberNameAttribute() { }
        }
        #endregion

        #region Shell icon handlers

        /// <summary>
        /// Mirrors the Win32 SHFILEINFO layout used by SHGetFileInfo: fields in declaration order,
        /// with strings marshalled as the platform character type by CharSet.Auto, which is UTF-16
        /// on current Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttrs;
            /// <summary>
            /// Inline fixed-size buffers of 260 characters for the display name and 80 for the type
            /// name, matching the native struct so the field offsets line up.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string displayName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
            public string typeName;
        };

        /// <summary>
        /// Values for the flags argument of SHAddToRecentDocs, which tell it whether the second
        /// argument is an item ID list, an ANSI path or a Unicode path.
        /// </summary>
        private enum ShellAddRecentDocs

        {
            SHARD_PIDL = 0x00000001,
            SHARD_PATHA = 0x00000002,
            SHARD_PATHW = 0x00000003
        };

        #endregion

        // a new listviem, noticiform section start
        #region listview content
        public class ListViewItemsData : INotifyPropertyChanged
        {
            /// <summary>
            /// The setter stores the value and then notifies, so a bound control reads the new ID;
            /// assigning the same value raises the event again because there is no equality check.
            /// </summary>
            public int ID
            {
                get { return _ID; }
                set
                {
                    _ID = value;
                    OnPropertyChanged();
                }
            }

            private int _ID;

            /// <summary>
            /// The auto-properties from here to OutTime raise no PropertyChanged, so a binding to
            /// one of them keeps showing the value it first read after later assignments.
            /// </summary>
            public string FullDurationTime { get; set; }
            /// <summary>
            /// IsEncoding and IsPaused are independent flags; nothing here stops both being true or
            /// keeps them in step with ProgressbarIndeterminate.
            /// </summary>
            public bool IsEncoding { get; set; }
            public bool IsPaused { get; set; }
            public bool IsLog { get; set; }
            public string subtitleTb { get; set; }
            public string InterlaceType { get; set; }
            public string SubtitleAddLB { get; set; }

            /// <summary>
            /// RotateValue starts at 0 and the three picture values at 0.0; the string effect
            /// settings start as null, not empty.
            /// </summary>
            public int RotateValue { get; set; }
            public string EffectBWValue { get; set; }
            public string EffectSepiaValue { get; set; }
            public string EffectFadeInValue { get; set; }
            public string EffectFadeOutValue { get; set; }
            public bool EffectFadeAudio { get; set; }
            public string MusicFilePath { get; set; }
            /// <summary>
            /// Brightness_value, Contrast_value and Saturation_value are plain doubles with no
            /// range check here.
            /// </summary>
            public double Brightness_value { get; set; }
            public double Contrast_value { get; set; }
            public double Saturation_value { get; set; }
            public string MetaData { get; set; }
            public string VieoDelay { get; set; }

            /// <summary>
            /// Does not notify, so a bound progress bar keeps the indeterminate mode it first read.
            /// </summary>
            public bool ProgressbarIndeterminate { get; set; }
            public bool IsCover { get; set; }
            public bool SubtitleDisable { get; set; }
            /// <summary>
            /// A TimeSpan that defaults to zero; ListOutTimeLbl below carries the displayed text
            /// separately, and the two are not kept in sync here.
            /// </summary>
            public TimeSpan OutTime { get; set; }

            //ez megy a listview-ba "mellé", mintha TextBlcokba lenne tartalom
            ImageSource _loadingCircle;
            /// <summary>
            /// Typed as ImageSource, unlike ListImage_Thumbnail, which is a string; each assignment
            /// notifies the row.
            /// </summary>
            public ImageSource loadingCircle
            {
                get { return _loadingCircle; }
                set
                {
                    _loadingCircle = value;
                    OnPropertyChanged();
                }
            }

            //név
            string _itemsName;
            public string ItemsName
            {
                get { return _itemsName; }
                set
                {
                    _itemsName = value;
                    OnPropertyChanged();
                }
            }

            //util points eléréséhez
            string _SourceFilePath;
            /// <summary>
            /// Notifies like the display properties even though it holds a path, so anything bound
            /// to it updates when the row is pointed at another file.
            /// </summary>
            public string SourceFilePath
            {
                get { return _SourceFilePath; }
                set
                {
                    _SourceFilePath = value;
                    OnPropertyChanged();
                }
            }

            //Uri to video ICON image
            string _ListImage_Thumbnail;
            /// <summary>
            /// Holds the thumbnail as a string, so a binding to an Image source depends on WPF
            /// converting that text to an image when the binding is evaluated.
            /// </summary>
            public string ListImage_Thumbnail
            {
                get { return _ListImage_Thumbnail; }
                set
                {
                    _ListImage_Thumbnail = value;
                    OnPropertyChanged();
                }
            }

            //durations
            string _ListTimeLbl;
            /// <summary>
            /// The input-side labels from ListTimeLbl to ListFileSizeLbl2 hold preformatted text;
            /// the setters do no parsing or unit handling.
            /// </summary>
            public string ListTimeLbl
            {
                get { return _ListTimeLbl; }
                set
                {
                    _ListTimeLbl = value;
                    OnPropertyChanged();
                }
            }

            //input video codec type
            string _VidCodInfoLbl;
            public string VidCodInfoLbl
            {
                get { return _VidCodInfoLbl; }
                set
                {
                    _VidCodInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //input video width x height
            string _VidSizeInfoLbl;
            public string VidSizeInfoLbl
            {
                get { return _VidSizeInfoLbl; }
                set
                {
                    _VidSizeInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //input video bitrate
            string _VidBitrInfoLbl;
            public string VidBitrInfoLbl
            {
                get { return _VidBitrInfoLbl; }
                set
                {
                    _VidBitrInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //input audio codec type
            string _AudCodInfoLbl;
            public string AudCodInfoLbl
            {
                get { return _AudCodInfoLbl; }
                set
                {
                    _AudCodInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //input audio bitrate
            string _AudBitrInfoLbl;
            public string AudBitrInfoLbl
            {
                get { return _AudBitrInfoLbl; }
                set
                {
                    _AudBitrInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //input audio channels
            string _AudChInfoLbl;
            public string AudChInfoLbl
            {
                get { return _AudChInfoLbl; }
                set
                {
                    _AudChInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //file size
            string _ListFileSizeLbl;
            public string ListFileSizeLbl
            {
                get { return _ListFileSizeLbl; }
                set
                {
                    _ListFileSizeLbl = value;
                    OnPropertyChanged();
                }
            }

            //file size2
            string _ListFileSizeLbl2;
            public string ListFileSizeLbl2
            {
                get { return _ListFileSizeLbl2; }
                set
                {
                    _ListFileSizeLbl2 = value;
                    OnPropertyChanged();
                }
            }

            //cut start
            string _ListStartCutLbl;
            /// <summary>
            /// The start and end cut labels are separate strings, with no check that the start
            /// comes before the end.
            /// </summary>
            public string ListStartCutLbl
            {
                get { return _ListStartCutLbl; }
                set
                {
                    _ListStartCutLbl = value;
                    OnPropertyChanged();
                }
            }

            //cut end
            string _ListEndCutLbl;
            public string ListEndCutLbl
            {
                get { return _ListEndCutLbl; }
                set
                {
                    _ListEndCutLbl = value;
                    OnPropertyChanged();
                }
            }

            string _listCutButtonVis;
            /// <summary>
            /// Like the other ...vis properties below, this is a string rather than a Visibility,
            /// so WPF converts text such as Collapsed into the Visibility value when it is bound.
            /// </summary>
            public string listCutButtonVis
            {
                get { return _listCutButtonVis; }
                set
                {
                    _listCutButtonVis = value;
                    OnPropertyChanged();
                }
            }

            //Listelem ikon vis
            string _listFileIcovis;
            /// <summary>
            /// listFileIcovis, listStartIcovis and listEndIcovis are independent markers; nothing
            /// here stops more than one being visible at once.
            /// </summary>
            public string listFileIcovis
            {
                get { return _listFileIcovis; }
                set
                {
                    _listFileIcovis = value;
                    OnPropertyChanged();
                }
            }
            
            string _listOuttimeIcovis;
            public string listOuttimeIcovis
            {
                get { return _listOuttimeIcovis; }
                set
                {
                    _listOuttimeIcovis = value;
                    OnPropertyChanged();
                }
            }

            //Listelem start ikon vis
            string _listStartIcovis;
            public string listStartIcovis
            {
                get { return _listStartIcovis; }
                set
                {
                    _listStartIcovis = value;
                    OnPropertyChanged();
                }
            }

            //Listelem kész ikon vis
            string _listEndIcovis;
            public string listEndIcovis
            {
                get { return _listEndIcovis; }
                set
                {
                    _listEndIcovis = value;
                    OnPropertyChanged();
                }
            }

            //Listelem Checkbox
            string _ListCheck;
            /// <summary>
            /// ListCheck is text as well, while IsItemSelected below is a plain bool that does not
            /// notify; the two are not linked here.
            /// </summary>
            public string ListCheck
            {
                get { return _ListCheck; }
                set
                {
                    _ListCheck = value;
                    OnPropertyChanged();
                }
            }

            //Listelem video kodek ikon
            string _listVidIcovis;
            public string listVidIcovis
            {
                get { return _listVidIcovis; }
                set
                {
                    _listVidIcovis = value;
                    OnPropertyChanged();
                }
            }

            //Listelem audio kodek ikon
            string _listAudIcovis;
            public string listAudIcovis
            {
                get { return _listAudIcovis; }
                set
                {
                    _listAudIcovis = value;
                    OnPropertyChanged();
                }
            }

            string _ItemModify;
            public string ItemModify
            {
                get { return _ItemModify; }
                set
                {
                    _ItemModify = value;
                    OnPropertyChanged();
                }
            }

            //elemet kjeölöltük vagy sem
            public bool IsItemSelected { get;set;}

            //marker for currenlty  timer part
            string _listTimerVis;
            public string listTimerVis
            {
               
                get { return _listTimerVis; }
                set
                {
                    _listTimerVis = value;
                   OnPropertyChanged();
                }
            }

            //aprogressbar
            string _ProgressbarValue;
            /// <summary>
            /// The value and the maximum are both strings, so a progress bar bound to them gets
            /// numbers only after WPF converts the text; text that is not a number fails that
            /// conversion rather than throwing here.
            /// </summary>
            public string ProgressbarValue
            {
                get { return _ProgressbarValue; }
                set
                {
                    _ProgressbarValue = value;
                    OnPropertyChanged();
                }
            }


            //a progressbar maximuma
            string _ProgressbarMaximumValue;
            public string ProgressbarMaximumValue
            {
                get { return _ProgressbarMaximumValue; }
                set
                {
                    _ProgressbarMaximumValue = value;
                    OnPropertyChanged();
                }
            }

            //output file size
            string _ListOutFileSizeLbl;
            /// <summary>
            /// The output-side labels from ListOutFileSizeLbl to AudOutBitrInfoLbl mirror the input
            /// labels above but describe the encoded result, and each is set on its own.
            /// </summary>
            public string ListOutFileSizeLbl
            {
                get { return _ListOutFileSizeLbl; }
                set
                {
                    _ListOutFileSizeLbl = value;
                    OnPropertyChanged();
                }
            }

            //output file duration
            string _ListOutTimeLbl;
            public string ListOutTimeLbl
            {
                get { return _ListOutTimeLbl; }
                set
                {
                    _ListOutTimeLbl = value;
                    OnPropertyChanged();
                }
            }

            //output video codec & others
            string _VidOutCodInfoLbl;
            public string VidOutCodInfoLbl
            {
                get { return _VidOutCodInfoLbl; }
                set
                {
                    _VidOutCodInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //output video bitrate
            string _VidOutBitrInfoLbl;
            public string VidOutBitrInfoLbl
            {
                get { return _VidOutBitrInfoLbl; }
                set
                {
                    _VidOutBitrInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //output audio codec & others
            string _AudOutCodInfoLbl;
            public string AudOutCodInfoLbl
            {
                get { return _AudOutCodInfoLbl; }
                set
                {
                    _AudOutCodInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //output audio bitrate
            string _AudOutBitrInfoLbl;
            public string AudOutBitrInfoLbl
            {
                get { return _AudOutBitrInfoLbl; }
                set
                {
                    _AudOutBitrInfoLbl = value;
                    OnPropertyChanged();
                }
            }

            //Visszamaradó idő szöveg
            string _RemainTime;
            /// <summary>
            /// RemainTime, ElapsedTime and Percent are display text; nothing here derives one from
            /// another, so each is assigned separately on every update.
            /// </summary>
            public string RemainTime
            {
                get { return _RemainTime; }
                set
                {
                    _RemainTime = value;
                    OnPropertyChanged();
                }
            }

            //Eltelt idő
            string _ElapsedTime;
            public string ElapsedTime
            {
                get { return _ElapsedTime; }
                set
                {
                    _ElapsedTime = value;
                    OnPropertyChanged();
                }
            }

            //current Percent of progressbar
            string _Percent;
            public string Percent
            {
                get { return _Percent; }
                set
                {
                    _Percent = value;
                    OnPropertyChanged();

                }
            }

            //StatusIcon file set it
            string _StatusIcon;
            /// <summary>
            /// StatusIcon, CutButtonIcon and CutButtonText hold text for the row's icons and cut
            /// button; every set notifies, even when the value is unchanged.
            /// </summary>
            public string StatusIcon
            {
                get { return _StatusIcon; }
                set
                {
                    _StatusIcon = value;
                    OnPropertyChanged();
                }
            }


            string _CutButtonIcon;
            public string CutButtonIcon
            {
                get { return _CutButtonIcon; }
                set
                {
                    _CutButtonIcon = value;
                    OnPropertyChanged();
                }
            }

            string _CutButtonText;
            public string CutButtonText
            {
                get { return _CutButtonText; }
                set
                {
                    _CutButtonText = value;
                    OnPropertyChanged();
                }
            }

            // INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Skips the call when no listener is attached, and otherwise raises the event with
            /// this row as sender and the given name; it is virtual so a derived row type can add
            /// work around the notification.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #endregion

    }

}
