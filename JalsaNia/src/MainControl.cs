/*
 * Builds the main control's whole interface in code and hooks each control's events to handlers
 * that live in the other part of this partial class. The result is a Ribbon with a quick access
 * toolbar, an application menu and six tabs, plus a target path row, a presets panel, the file
 * list, a getting-started hint and a status bar. All of these are children of one Grid, added in
 * the order MainRibbon, target row, grid1, ListViewBorder, GetStart, label1, label4, progressBar1,
 * Statusbar, FileNamecolumn. The fields stay null until InitializeComponent has run, so handlers
 * and any setup code may use them only after that call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Controls.Ribbon;

namespace JalsaNia {
    /// <summary>
    /// Layout and event wiring of the main control.
    /// </summary>

    public partial class MainControl : UserControl {

        /// <summary>
        /// All children go into this one Grid with no rows or columns set, so they share a cell and
        /// later children draw over earlier ones.
        /// </summary>
        internal Grid LayoutRoot;
        /// <summary>
        /// The first child of LayoutRoot, so anything added later is drawn over it. Tabs are added
        /// in the order Video, Audio, Download, Capture, DownloadTab0, View, and that is the order
        /// the user sees. Tab changes go to Ribbon_SelectionChanged.
        /// </summary>
        internal Ribbon MainRibbon;
        /// <summary>
        /// Same Click handler as CustSaveRibbonMenu; changing that handler changes both.
        /// </summary>
        internal RibbonButton QATButton1;
        /// <summary>
        /// Same Click handler as FileAddRibbonMenu and the Video tab add button.
        /// </summary>
        internal RibbonButton QATButton2;
        /// <summary>
        /// Set as the ribbon's HelpPaneContent rather than placed in a tab, and wired to HelpClick.
        /// </summary>
        internal RibbonButton HelpButton;
        /// <summary>
        /// RecentFilesLabel and recentFileItems share a StackPanel that becomes the application
        /// menu's AuxiliaryPaneContent. recentFileItems starts empty here.
        /// </summary>
        internal TextBlock RecentFilesLabel;
        internal ItemsControl recentFileItems;
        internal RibbonApplicationMenuItem FileAddRibbonMenu;
        internal RibbonApplicationMenuItem CustSaveRibbonMenu;
        internal RibbonApplicationMenuItem SetExportRibbonMenu;
        internal RibbonApplicationMenuItem SetInportRibbonMenu;
        internal RibbonApplicationMenuItem SettingsRibbonMenu;
        /// <summary>
        /// Holds one child item that is kept only in a local variable and wired to LangItem_Click,
        /// so other code can reach that item only through LanguageRibbonMenu.Items.
        /// </summary>
        internal RibbonApplicationMenuItem LanguageRibbonMenu;
        /// <summary>
        /// Parent of the seven items from MenuShutdown to MenuNothing, each with its own Click
        /// handler.
        /// </summary>
        internal RibbonApplicationMenuItem EventsRibbonMenu;
        internal RibbonApplicationMenuItem MenuShutdown;
        internal RibbonApplicationMenuItem MenuReboot;
        internal RibbonApplicationMenuItem MenuLogout;
        internal RibbonApplicationMenuItem MenuHibernate;
        internal RibbonApplicationMenuItem MenuSleep;
        internal RibbonApplicationMenuItem MenuExit;
        internal RibbonApplicationMenuItem MenuNothing;
        internal RibbonApplicationMenuItem AboutRibbonMenu;
        /// <summary>
        /// Has its own handler, ExitRibbonMenu_Click, which is separate from MenuExit_Click under
        /// the events menu.
        /// </summary>
        internal RibbonApplicationMenuItem ExitRibbonMenu;

        /// <summary>
        /// Group1 also holds an add button and a log button that are locals, not fields. The add
        /// button shares FileAddRibbonMenu_Click and the log button runs Log_Click.
        /// </summary>
        internal RibbonTab VideoTab;
        internal RibbonGroup Group1;
        /// <summary>
        /// Wired to videodisabledCb_Checked and videodisabledCb_Unchecked. The control name and the
        /// handler names differ, so searching by handler name will not find this control.
        /// </summary>
        internal RibbonToggleButton onlyaudioCb;
        /// <summary>
        /// StopBt runs Stop_Click and PauseBt runs Pause_Click, and neither is disabled here.
        /// </summary>
        internal RibbonButton StopBt;
        internal RibbonButton PauseBt;
        internal RibbonGroup Group2;
        /// <summary>
        /// Every selectable ribbon combobox here holds exactly one RibbonGallery, and that gallery
        /// holds the categories. SelectionChanged is attached to the gallery, not the combobox.
        /// </summary>
        internal RibbonComboBox VCCombobox;
        /// <summary>
        /// Unlike the other Video tab galleries, this one has its own handler,
        /// VideoCodecsComboboxs_SelectionChanged.
        /// </summary>
        internal RibbonGallery VcodecSel;
        internal RibbonGalleryCategory VcodecList;
        /// <summary>
        /// The category that holds the resolution items is a local, so the items can be reached
        /// only through their fields or through ResolutionSel.Items.
        /// </summary>
        internal RibbonComboBox ResCombobox;
        /// <summary>
        /// Shares VideoTabComboboxs_SelectionChanged with ContainerSel, VBitrateSel, ColorspaceSet
        /// and FPSSet, so that handler has to tell them apart by sender.
        /// </summary>
        internal RibbonGallery ResolutionSel;
        /// <summary>
        /// The items are added to the category in the same order as these fields are declared, from
        /// screen720x576Bt to screenCustomBt, which fixes their index within the category.
        /// </summary>
        internal RibbonGalleryItem screen720x576Bt;
        internal RibbonGalleryItem screen1280x720Bt;
        internal RibbonGalleryItem screencomputerBt;
        internal RibbonGalleryItem screen320x240Bt;
        internal RibbonGalleryItem screen426x240Bt;
        internal RibbonGalleryItem screendvdBt;
        internal RibbonGalleryItem screen1920x1080Bt;
        internal RibbonGalleryItem screenuhdBt;
        internal RibbonGalleryItem screen1440x816Bt;
        internal RibbonGalleryItem screen640x480Bt;
        internal RibbonGalleryItem screenDVDRBt;
        internal RibbonGalleryItem screenoriginalBt;
        /// <summary>
        /// Has its own Selected handler as well as the gallery's SelectionChanged. Picking it
        /// raises both, so the two handlers must not undo each other.
        /// </summary>
        internal RibbonGalleryItem screenCustomBt;
        /// <summary>
        /// ContainerSel holds two categories, videoContainerList first and then audioContainerList,
        /// so one gallery lists both kinds.
        /// </summary>
        internal RibbonComboBox ContainerCombobox;
        internal RibbonGallery ContainerSel;
        internal RibbonGalleryCategory videoContainerList;
        internal RibbonGalleryCategory audioContainerList;
        internal RibbonComboBox ribbonVidBitrate;
        internal RibbonGallery VBitrateSel;
        internal RibbonGalleryCategory VBitrateList;
        /// <summary>
        /// Holds only CustomVBitrate, kept in a category apart from VBitrateList so the preset list
        /// can be refilled without losing the custom entry.
        /// </summary>
        internal RibbonGalleryCategory ribbonVidBitrateG;
        /// <summary>
        /// Picking this item raises CustomVBitrate_Selected and also VBitrateSel's shared
        /// VideoTabComboboxs_SelectionChanged.
        /// </summary>
        internal RibbonGalleryItem CustomVBitrate;
        internal RibbonComboBox ACCombobox;
        /// <summary>
        /// AcodecSel, ABitrateSel, ASampleSel and AchannelSel share
        /// AudioTabComboboxs_SelectionChanged.
        /// </summary>
        internal RibbonGallery AcodecSel;
        internal RibbonGalleryCategory AcodecList;
        /// <summary>
        /// ABitrateSel holds two categories in the order ABitrateList, ABitrateList2, so their
        /// items appear in one list with the first category on top.
        /// </summary>
        internal RibbonComboBox ABCombobox;
        internal RibbonGallery ABitrateSel;
        internal RibbonGalleryCategory ABitrateList;
        internal RibbonGalleryCategory ABitrateList2;
        internal RibbonGroup Group3;
        /// <summary>
        /// Only VideoJoinBt gets a handler here. JoinVideosCb and CompressionTypeCb have none
        /// attached in InitializeComponent, so their state is only seen when some other code reads
        /// it.
        /// </summary>
        internal RibbonButton VideoJoinBt;
        internal RibbonCheckBox JoinVideosCb;
        internal RibbonCheckBox CompressionTypeCb;

        internal RibbonTab AudioTab;
        internal RibbonGroup group1;
        /// <summary>
        /// The three toggles each have their own Checked handler but all share asceptwBt_Unchecked.
        /// </summary>
        internal RibbonToggleButton asceptwBt;
        internal RibbonToggleButton asceptsBt;
        internal RibbonToggleButton asceptcusBt;
        internal RibbonGroup Group4;
        /// <summary>
        /// ColorspaceGrp and FPSGrp are StackPanels that each wrap one combobox, so the panel
        /// rather than the combobox is the direct item of Group4.
        /// </summary>
        internal StackPanel ColorspaceGrp;
        /// <summary>
        /// Lives on the Audio tab but reports through the Video tab selection handler.
        /// </summary>
        internal RibbonComboBox ColorspaceRcb;
        internal RibbonGallery ColorspaceSet;
        internal StackPanel FPSGrp;
        internal RibbonComboBox FpsRcb;
        internal RibbonGallery FPSSet;
        /// <summary>
        /// Checked and Unchecked run separate handlers, originalcodecsCb_Checked and
        /// originalcodecsCb_Unchecked.
        /// </summary>
        internal RibbonCheckBox originalcodecsCb;
        internal RibbonComboBox ASampleCb;
        internal RibbonGallery ASampleSel;
        internal RibbonGalleryCategory ASampleList;
        internal RibbonComboBox ACcB;
        internal RibbonGallery AchannelSel;
        internal RibbonGalleryCategory AchannelList;
        /// <summary>
        /// AVoltSel and ASpeedSel sit directly in their comboboxes with no category inside and no
        /// SelectionChanged handler attached here.
        /// </summary>
        internal RibbonComboBox ribbonVolumeCB;
        internal RibbonGallery AVoltSel;
        internal RibbonComboBox ribbonASpeed;
        internal RibbonGallery ASpeedSel;
        /// <summary>
        /// Neither checkbox gets a handler in InitializeComponent.
        /// </summary>
        internal RibbonCheckBox audiodisabledCb;
        internal RibbonCheckBox audiocopyCb;

        /// <summary>
        /// The group and the audio bitrate combobox on this tab are locals. Only YoutubeURLBt, the
        /// format toggles, YoutubeAudioBitrate and YTAudioCoverCb can be reached through fields.
        /// </summary>
        internal RibbonTab DownloadTab;
        internal RibbonButton YoutubeURLBt;
        internal StackPanel ydformatsPanel;
        /// <summary>
        /// All five format toggles share ydFormat_Click and use Click rather than Checked, so only
        /// a user click runs it; setting IsChecked in code does not.
        /// </summary>
        internal RibbonToggleButton ydMP3;
        internal RibbonToggleButton ydMP4;
        internal RibbonToggleButton ydOrig;
        internal RibbonToggleButton ydWEBM;
        internal RibbonToggleButton ydBest;
        internal RibbonGallery YoutubeAudioBitrate;
        internal RibbonCheckBox YTAudioCoverCb;

        internal RibbonTab CaptureTab;
        internal RibbonGroup AcapGroup;
        /// <summary>
        /// ARecSel has no SelectionChanged handler here, while ARecCodecSel and ARecBitrateSel each
        /// have their own handler.
        /// </summary>
        internal RibbonComboBox recSourceCb;
        internal RibbonGallery ARecSel;
        internal RibbonGalleryCategory ARecList;
        internal RibbonComboBox recCodecsCb;
        internal RibbonGallery ARecCodecSel;
        internal RibbonGalleryCategory ARecCodecList;
        internal RibbonComboBox recCompressCb;
        internal RibbonGallery ARecBitrateSel;
        internal RibbonGalleryCategory ARecBitrateList;
        internal RibbonButton recStart;
        internal RibbonButton recStop;
        /// <summary>
        /// VolumeL and VolumeR are plain ProgressBars placed straight into the ribbon group, next
        /// to the record buttons.
        /// </summary>
        internal ProgressBar VolumeL;
        internal ProgressBar VolumeR;
        /// <summary>
        /// Its four galleries have no categories and no selection handlers attached here. Only
        /// recCapStart and recCapStop are wired.
        /// </summary>
        internal RibbonGroup VcapGroup;
        internal RibbonComboBox VideoPanel;
        internal RibbonGallery VRecCodecSel;
        internal RibbonComboBox recCapVbitr;
        internal RibbonGallery VRecBitrateSel;
        internal RibbonComboBox recCapScreen;
        internal RibbonGallery VRecInputSel;
        internal RibbonComboBox recCapFps;
        internal RibbonGallery VRecFpsSel;
        internal RibbonButton recCapStart;
        internal RibbonButton recCapStop;
        internal RibbonGroup InfocapGroup;
        internal RibbonTwoLineText RecordingLenghtText;
        internal RibbonTwoLineText RecordingSizeText;
        internal RibbonTwoLineText RecordingStateText;

        /// <summary>
        /// The tab that holds DVDSoureBt, DVDVideoRes, DVDWrite, DVDPathStackPanel and
        /// StartDVDCreate in one local group.
        /// </summary>
        internal RibbonTab DownloadTab0;
        /// <summary>
        /// Holds a single menu item, ISOSelectBt, wired to ISOSelectBt_Click.
        /// </summary>
        internal RibbonMenuButton DVDSoureBt;
        internal RibbonMenuItem ISOSelectBt;
        /// <summary>
        /// Added empty, with no gallery inside, unlike DVDWrite, which holds DVDWriteCat.
        /// </summary>
        internal RibbonComboBox DVDVideoRes;
        internal RibbonComboBox DVDWrite;
        internal RibbonGallery DVDWriteCat;
        internal StackPanel DVDPathStackPanel;
        internal Label DVDPathCaption;
        internal Label DVDPath;
        internal RibbonButton StartDVDCreate;

        internal RibbonTab ViewTab;
        internal RibbonGroup viewGroup1;
        /// <summary>
        /// Jump_Click is also wired to MTargetFolder, so the button and the context menu item act
        /// the same.
        /// </summary>
        internal RibbonMenuButton View1;
        /// <summary>
        /// ShortUp and ShortDown belong to View1. ShortName, ShortDate, ShortTime and ShortSize
        /// belong to View2, and each has its own handler.
        /// </summary>
        internal RibbonMenuItem ShortUp;
        internal RibbonMenuItem ShortDown;
        internal RibbonMenuButton View2;
        internal RibbonMenuItem ShortName;
        internal RibbonMenuItem ShortDate;
        internal RibbonMenuItem ShortTime;
        internal RibbonMenuItem ShortSize;
        internal RibbonButton View5;
        internal RibbonButton View6;
        internal RibbonButton View11;
        internal RibbonGroup viewGroup2;
        /// <summary>
        /// View7, View8 and View9 are wired to Click, not Checked, so setting IsChecked in code
        /// does not run their handlers.
        /// </summary>
        internal RibbonToggleButton View7;
        internal RibbonToggleButton View8;
        internal RibbonToggleButton View9;
        /// <summary>
        /// A menu button whose two items, ColorDefault and ColorGray, each have their own handler.
        /// </summary>
        internal RibbonMenuButton View10;
        internal RibbonMenuItem ColorDefault;
        internal RibbonMenuItem ColorGray;
        internal RibbonGroup viewGroup3;
        internal RibbonButton View12;
        /// <summary>
        /// Added to the ribbon's ContextualTabGroups, and no tab is tied to it in
        /// InitializeComponent.
        /// </summary>
        internal RibbonContextualTabGroup ViewHilight;

        /// <summary>
        /// Shares a StackPanel with a jump button that is a local and runs Jump_Click, plus
        /// TargetBrowseBt and amdAMF_bt. The panel is the second child of LayoutRoot.
        /// </summary>
        internal TextBox TargetTb;
        internal Button TargetBrowseBt;
        /// <summary>
        /// The toggle's Content is amfbtImage, and Checked and Unchecked run separate handlers.
        /// </summary>
        internal ToggleButton amdAMF_bt;
        internal Image amfbtImage;
        /// <summary>
        /// Its background is a LinearGradientBrush with BGColor as its only stop, so changing
        /// BGColor's color recolors grid1. presetStpanel, ErrorPanel and ConvertButton are its
        /// children with no rows or columns, so they share one cell.
        /// </summary>
        internal Grid grid1;
        internal GradientStop BGColor;
        internal StackPanel presetStpanel;
        /// <summary>
        /// The only stop in presetStpanel's background brush, used the same way as BGColor.
        /// </summary>
        internal GradientStop BGColor2;
        internal StackPanel stackPanel1;
        internal Image image1;
        internal Button presetsButton;
        internal Label presetsText;
        internal Image SelectedPresetIcon;
        internal StackPanel stackPanel3;
        internal Image image3;
        /// <summary>
        /// These labels follow image3 in stackPanel3 in the order container, video codecs, video
        /// bitrate, audio codecs, audio bitrate, then countLabel.
        /// </summary>
        internal Label SVContainerLb;
        internal Label SVCodecsLb;
        internal Label SVBitrateLb;
        internal Label SACodecsLb;
        internal Label SABitrateLb;
        internal Label countLabel;
        /// <summary>
        /// InfoGrid places WarningMainInfo, DetailsImage and WarnDetails in one cell. A left press
        /// on DetailsImage runs WarnImage_MouseLeftButtonDown.
        /// </summary>
        internal StackPanel ErrorPanel;
        internal Grid InfoGrid;
        internal TextBlock WarningMainInfo;
        internal Image DetailsImage;
        internal TextBlock WarnDetails;
        /// <summary>
        /// Its content is a StackPanel holding ConvertBtImage and then ConvertBtText.
        /// </summary>
        internal Button ConvertButton;
        internal Image ConvertBtImage;
        internal TextBlock ConvertBtText;
        /// <summary>
        /// listView1 is this Border's Child. listView1 has handlers for SelectionChanged,
        /// MouseDown, MouseLeftButtonDown, DragEnter and Drop, so a left press can reach both
        /// listView1_MouseDown and listView1_MouseClick.
        /// </summary>
        internal Border ListViewBorder;
        /// <summary>
        /// Carries the per-item context menu; ListViewBorder carries a smaller one for the empty
        /// area. MFileAdd_Click and MClearAll_Click appear in both menus.
        /// </summary>
        internal ListView listView1;
        /// <summary>
        /// The third item of the Border's context menu, after an add item and a clear-all item.
        /// </summary>
        internal MenuItem MTargetFolder;
        /// <summary>
        /// The list's GridView has these three columns in this order.
        /// </summary>
        internal GridViewColumn GridViewColumnName1;
        internal GridViewColumn GridViewColumnName2;
        internal GridViewColumn GridViewColumnName3;
        /// <summary>
        /// Added after ListViewBorder, so the hint is drawn over the file list whenever it is
        /// visible.
        /// </summary>
        internal StackPanel GetStart;
        internal Image startImage;
        internal TextBlock startText;
        /// <summary>
        /// progressBar1's ValueChanged runs progressBar1_ValueChanged each time Value changes,
        /// whether the change comes from code or elsewhere.
        /// </summary>
        internal Label label1;
        internal Label label4;
        internal ProgressBar progressBar1;
        /// <summary>
        /// Items are added in the order EventIcon, StatusLabel, TimerIcon, TimerLabel, a Menu
        /// holding convertInfoLabelMenuitem, CPULabel, CPUMeter.
        /// </summary>
        internal StatusBar Statusbar;
        internal Image EventIcon;
        internal Label StatusLabel;
        internal Image TimerIcon;
        internal Label TimerLabel;
        internal MenuItem convertInfoLabelMenuitem;
        /// <summary>
        /// This TextBlock is the Header of convertInfoLabelMenuitem, so clicks on it reach
        /// convertInfoLabelMenuitem_Click.
        /// </summary>
        internal TextBlock convertInfoLabel;
        /// <summary>
        /// CPULabel and CPUMeter are the last two status bar items and have no handlers.
        /// </summary>
        internal Label CPULabel;
        internal ProgressBar CPUMeter;
        /// <summary>
        /// Added to LayoutRoot last, so it is drawn above every other child of the shared cell.
        /// </summary>
        internal Grid FileNamecolumn;

        /// <summary>
        /// Builds the whole visual tree in code and attaches every handler. It is meant to run
        /// once: a second call would add every handler again, so each event would fire twice, and
        /// would replace Content with a new LayoutRoot, leaving the fields pointing at the new
        /// controls. Loaded is hooked before anything is built, so the handler sees a finished
        /// tree.
        /// </summary>
        public void InitializeComponent() {
            Loaded += UserControl_Loaded;

            LayoutRoot = new Grid();
            Content = LayoutRoot;

            // Ribbon
            MainRibbon = new Ribbon();
            MainRibbon.SelectionChanged += Ribbon_SelectionChanged;
            LayoutRoot.Children.Add(MainRibbon);

            QATButton1 = new RibbonButton();
            QATButton1.Click += CustSaveRibbonMenu_Click;
            QATButton2 = new RibbonButton();
            QATButton2.Click += FileAddRibbonMenu_Click;
            RibbonQuickAccessToolBar quickAccess = new RibbonQuickAccessToolBar();
            quickAccess.Items.Add(QATButton1);
            quickAccess.Items.Add(QATButton2);
            MainRibbon.QuickAccessToolBar = quickAccess;

            HelpButton = new RibbonButton();
            HelpButton.Click += HelpClick;
            MainRibbon.HelpPaneContent = HelpButton;

            // Application menu
            RibbonApplicationMenu applicationMenu = new RibbonApplicationMenu();
            RecentFilesLabel = new TextBlock();
            recentFileItems = new ItemsControl();
            StackPanel recentPanel = new StackPanel();
            recentPanel.Children.Add(RecentFilesLabel);
            recentPanel.Children.Add(recentFileItems);
            applicationMenu.AuxiliaryPaneContent = recentPanel;

            FileAddRibbonMenu = new RibbonApplicationMenuItem();
            FileAddRibbonMenu.Click += FileAddRibbonMenu_Click;
            applicationMenu.Items.Add(FileAddRibbonMenu);
            CustSaveRibbonMenu = new RibbonApplicationMenuItem();
            CustSaveRibbonMenu.Click += CustSaveRibbonMenu_Click;
            applicationMenu.Items.Add(CustSaveRibbonMenu);
            SetExportRibbonMenu = new RibbonApplicationMenuItem();
            SetExportRibbonMenu.Click += SetExportRibbonMenu_Click;
            applicationMenu.Items.Add(SetExportRibbonMenu);
            SetInportRibbonMenu = new RibbonApplicationMenuItem();
            SetInportRibbonMenu.Click += SetInportRibbonMenu_Click;
            applicationMenu.Items.Add(SetInportRibbonMenu);
            SettingsRibbonMenu = new RibbonApplicationMenuItem();
            SettingsRibbonMenu.Click += SettingsRibbonMenu_Click;
            applicationMenu.Items.Add(SettingsRibbonMenu);

            LanguageRibbonMenu = new RibbonApplicationMenuItem();
            RibbonApplicationMenuItem langItem = new RibbonApplicationMenuItem();
            langItem.Click += LangItem_Click;
            LanguageRibbonMenu.Items.Add(langItem);
            applicationMenu.Items.Add(LanguageRibbonMenu);

            EventsRibbonMenu = new RibbonApplicationMenuItem();
            MenuShutdown = new RibbonApplicationMenuItem();
            MenuShutdown.Click += MenuShutdown_Click;
            EventsRibbonMenu.Items.Add(MenuShutdown);
            MenuReboot = new RibbonApplicationMenuItem();
            MenuReboot.Click += MenuReboot_Click;
            EventsRibbonMenu.Items.Add(MenuReboot);
            MenuLogout = new RibbonApplicationMenuItem();
            MenuLogout.Click += MenuLogout_Click;
            EventsRibbonMenu.Items.Add(MenuLogout);
            MenuHibernate = new RibbonApplicationMenuItem();
            MenuHibernate.Click += MenuHibernate_Click;
            EventsRibbonMenu.Items.Add(MenuHibernate);
            MenuSleep = new RibbonApplicationMenuItem();
            MenuSleep.Click += MenuSleep_Click;
            EventsRibbonMenu.Items.Add(MenuSleep);
            MenuExit = new RibbonApplicationMenuItem();
            MenuExit.Click += MenuExit_Click;
            EventsRibbonMenu.Items.Add(MenuExit);
            MenuNothing = new RibbonApplicationMenuItem();
            MenuNothing.Click += MenuNothing_Click;
            EventsRibbonMenu.Items.Add(MenuNothing);
            applicationMenu.Items.Add(EventsRibbonMenu);

            AboutRibbonMenu = new RibbonApplicationMenuItem();
            AboutRibbonMenu.Click += AboutRibbonMenu_Click;
            applicationMenu.Items.Add(AboutRibbonMenu);
            ExitRibbonMenu = new RibbonApplicationMenuItem();
            ExitRibbonMenu.Click += ExitRibbonMenu_Click;
            applicationMenu.Items.Add(ExitRibbonMenu);
            MainRibbon.ApplicationMenu = applicationMenu;

            // Video tab
            VideoTab = new RibbonTab();
            MainRibbon.Items.Add(VideoTab);

            Group1 = new RibbonGroup();
            RibbonButton addFileButton = new RibbonButton();
            addFileButton.Click += FileAddRibbonMenu_Click;
            Group1.Items.Add(addFileButton);
            onlyaudioCb = new RibbonToggleButton();
            onlyaudioCb.Checked += videodisabledCb_Checked;
            onlyaudioCb.Unchecked += videodisabledCb_Unchecked;
            Group1.Items.Add(onlyaudioCb);
            StopBt = new RibbonButton();
            StopBt.Click += Stop_Click;
            Group1.Items.Add(StopBt);
            PauseBt = new RibbonButton();
            PauseBt.Click += Pause_Click;
            Group1.Items.Add(PauseBt);
            RibbonButton logButton = new RibbonButton();
            logButton.Click += Log_Click;
            Group1.Items.Add(logButton);
            VideoTab.Items.Add(Group1);

            Group2 = new RibbonGroup();
            VCCombobox = new RibbonComboBox();
            VcodecSel = new RibbonGallery();
            VcodecSel.SelectionChanged += VideoCodecsComboboxs_SelectionChanged;
            VcodecList = new RibbonGalleryCategory();
            VcodecSel.Items.Add(VcodecList);
            VCCombobox.Items.Add(VcodecSel);
            Group2.Items.Add(VCCombobox);

            ResCombobox = new RibbonComboBox();
            ResolutionSel = new RibbonGallery();
            ResolutionSel.SelectionChanged += VideoTabComboboxs_SelectionChanged;
            RibbonGalleryCategory resolutionList = new RibbonGalleryCategory();
            screen720x576Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen720x576Bt);
            screen1280x720Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen1280x720Bt);
            screencomputerBt = new RibbonGalleryItem();
            resolutionList.Items.Add(screencomputerBt);
            screen320x240Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen320x240Bt);
            screen426x240Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen426x240Bt);
            screendvdBt = new RibbonGalleryItem();
            resolutionList.Items.Add(screendvdBt);
            screen1920x1080Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen1920x1080Bt);
            screenuhdBt = new RibbonGalleryItem();
            resolutionList.Items.Add(screenuhdBt);
            screen1440x816Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen1440x816Bt);
            screen640x480Bt = new RibbonGalleryItem();
            resolutionList.Items.Add(screen640x480Bt);
            screenDVDRBt = new RibbonGalleryItem();
            resolutionList.Items.Add(screenDVDRBt);
            screenoriginalBt = new RibbonGalleryItem();
            resolutionList.Items.Add(screenoriginalBt);
            screenCustomBt = new RibbonGalleryItem();
            screenCustomBt.Selected += screenCustomBt_Selected;
            resolutionList.Items.Add(screenCustomBt);
            ResolutionSel.Items.Add(resolutionList);
            ResCombobox.Items.Add(ResolutionSel);
            Group2.Items.Add(ResCombobox);

            ContainerCombobox = new RibbonComboBox();
            ContainerSel = new RibbonGallery();
            ContainerSel.SelectionChanged += VideoTabComboboxs_SelectionChanged;
            videoContainerList = new RibbonGalleryCategory();
            ContainerSel.Items.Add(videoContainerList);
            audioContainerList = new RibbonGalleryCategory();
            ContainerSel.Items.Add(audioContainerList);
            ContainerCombobox.Items.Add(ContainerSel);
            Group2.Items.Add(ContainerCombobox);

            ribbonVidBitrate = new RibbonComboBox();
            VBitrateSel = new RibbonGallery();
            VBitrateSel.SelectionChanged += VideoTabComboboxs_SelectionChanged;
            VBitrateList = new RibbonGalleryCategory();
            VBitrateSel.Items.Add(VBitrateList);
            ribbonVidBitrateG = new RibbonGalleryCategory();
            CustomVBitrate = new RibbonGalleryItem();
            CustomVBitrate.Selected += CustomVBitrate_Selected;
            ribbonVidBitrateG.Items.Add(CustomVBitrate);
            VBitrateSel.Items.Add(ribbonVidBitrateG);
            ribbonVidBitrate.Items.Add(VBitrateSel);
            Group2.Items.Add(ribbonVidBitrate);

            ACCombobox = new RibbonComboBox();
            AcodecSel = new RibbonGallery();
            AcodecSel.SelectionChanged += AudioTabComboboxs_SelectionChanged;
            AcodecList = new RibbonGalleryCategory();
            AcodecSel.Items.Add(AcodecList);
            ACCombobox.Items.Add(AcodecSel);
            Group2.Items.Add(ACCombobox);

            ABCombobox = new RibbonComboBox();
            ABitrateSel = new RibbonGallery();
            ABitrateSel.SelectionChanged += AudioTabComboboxs_SelectionChanged;
            ABitrateList = new RibbonGalleryCategory();
            ABitrateSel.Items.Add(ABitrateList);
            ABitrateList2 = new RibbonGalleryCategory();
            ABitrateSel.Items.Add(ABitrateList2);
            ABCombobox.Items.Add(ABitrateSel);
            Group2.Items.Add(ABCombobox);
            VideoTab.Items.Add(Group2);

            Group3 = new RibbonGroup();
            VideoJoinBt = new RibbonButton();
            VideoJoinBt.Click += VideoJoinBt_Click;
            Group3.Items.Add(VideoJoinBt);
            JoinVideosCb = new RibbonCheckBox();
            Group3.Items.Add(JoinVideosCb);
            CompressionTypeCb = new RibbonCheckBox();
            Group3.Items.Add(CompressionTypeCb);
            VideoTab.Items.Add(Group3);

            // Audio tab
            AudioTab = new RibbonTab();
            MainRibbon.Items.Add(AudioTab);

            group1 = new RibbonGroup();
            asceptwBt = new RibbonToggleButton();
            asceptwBt.Checked += asceptwBt_Checked;
            asceptwBt.Unchecked += asceptwBt_Unchecked;
            group1.Items.Add(asceptwBt);
            asceptsBt = new RibbonToggleButton();
            asceptsBt.Checked += asceptsBt_Checked;
            asceptsBt.Unchecked += asceptwBt_Unchecked;
            group1.Items.Add(asceptsBt);
            asceptcusBt = new RibbonToggleButton();
            asceptcusBt.Checked += asceptcusBt_Checked;
            asceptcusBt.Unchecked += asceptwBt_Unchecked;
            group1.Items.Add(asceptcusBt);
            AudioTab.Items.Add(group1);

            Group4 = new RibbonGroup();
            ColorspaceGrp = new StackPanel();
            ColorspaceRcb = new RibbonComboBox();
            ColorspaceSet = new RibbonGallery();
            ColorspaceSet.SelectionChanged += VideoTabComboboxs_SelectionChanged;
            ColorspaceRcb.Items.Add(ColorspaceSet);
            ColorspaceGrp.Children.Add(ColorspaceRcb);
            Group4.Items.Add(ColorspaceGrp);

            FPSGrp = new StackPanel();
            FpsRcb = new RibbonComboBox();
            FPSSet = new RibbonGallery();
            FPSSet.SelectionChanged += VideoTabComboboxs_SelectionChanged;
            FpsRcb.Items.Add(FPSSet);
            FPSGrp.Children.Add(FpsRcb);
            Group4.Items.Add(FPSGrp);

            originalcodecsCb = new RibbonCheckBox();
            originalcodecsCb.Checked += originalcodecsCb_Checked;
            originalcodecsCb.Unchecked += originalcodecsCb_Unchecked;
            Group4.Items.Add(originalcodecsCb);

            ASampleCb = new RibbonComboBox();
            ASampleSel = new RibbonGallery();
            ASampleSel.SelectionChanged += AudioTabComboboxs_SelectionChanged;
            ASampleList = new RibbonGalleryCategory();
            ASampleSel.Items.Add(ASampleList);
            ASampleCb.Items.Add(ASampleSel);
            Group4.Items.Add(ASampleCb);

            ACcB = new RibbonComboBox();
            AchannelSel = new RibbonGallery();
            AchannelSel.SelectionChanged += AudioTabComboboxs_SelectionChanged;
            AchannelList = new RibbonGalleryCategory();
            AchannelSel.Items.Add(AchannelList);
            ACcB.Items.Add(AchannelSel);
            Group4.Items.Add(ACcB);

            ribbonVolumeCB = new RibbonComboBox();
            AVoltSel = new RibbonGallery();
            ribbonVolumeCB.Items.Add(AVoltSel);
            Group4.Items.Add(ribbonVolumeCB);

            ribbonASpeed = new RibbonComboBox();
            ASpeedSel = new RibbonGallery();
            ribbonASpeed.Items.Add(ASpeedSel);
            Group4.Items.Add(ribbonASpeed);

            audiodisabledCb = new RibbonCheckBox();
            Group4.Items.Add(audiodisabledCb);
            audiocopyCb = new RibbonCheckBox();
            Group4.Items.Add(audiocopyCb);
            AudioTab.Items.Add(Group4);

            // Download tab
            DownloadTab = new RibbonTab();
            MainRibbon.Items.Add(DownloadTab);
            RibbonGroup downloadGroup = new RibbonGroup();
            YoutubeURLBt = new RibbonButton();
            YoutubeURLBt.Click += YoutubeURLBt_Click;
            downloadGroup.Items.Add(YoutubeURLBt);

            ydformatsPanel = new StackPanel();
            ydMP3 = new RibbonToggleButton();
            ydMP3.Click += ydFormat_Click;
            ydformatsPanel.Children.Add(ydMP3);
            ydMP4 = new RibbonToggleButton();
            ydMP4.Click += ydFormat_Click;
            ydformatsPanel.Children.Add(ydMP4);
            ydOrig = new RibbonToggleButton();
            ydOrig.Click += ydFormat_Click;
            ydformatsPanel.Children.Add(ydOrig);
            ydWEBM = new RibbonToggleButton();
            ydWEBM.Click += ydFormat_Click;
            ydformatsPanel.Children.Add(ydWEBM);
            ydBest = new RibbonToggleButton();
            ydBest.Click += ydFormat_Click;
            ydformatsPanel.Children.Add(ydBest);
            downloadGroup.Items.Add(ydformatsPanel);

            RibbonComboBox youtubeAudioBitrateCombobox = new RibbonComboBox();
            YoutubeAudioBitrate = new RibbonGallery();
            youtubeAudioBitrateCombobox.Items.Add(YoutubeAudioBitrate);
            downloadGroup.Items.Add(youtubeAudioBitrateCombobox);
            YTAudioCoverCb = new RibbonCheckBox();
            downloadGroup.Items.Add(YTAudioCoverCb);
            DownloadTab.Items.Add(downloadGroup);

            // Capture tab
            CaptureTab = new RibbonTab();
            MainRibbon.Items.Add(CaptureTab);

            AcapGroup = new RibbonGroup();
            recSourceCb = new RibbonComboBox();
            ARecSel = new RibbonGallery();
            ARecList = new RibbonGalleryCategory();
            ARecSel.Items.Add(ARecList);
            recSourceCb.Items.Add(ARecSel);
            AcapGroup.Items.Add(recSourceCb);

            recCodecsCb = new RibbonComboBox();
            ARecCodecSel = new RibbonGallery();
            ARecCodecSel.SelectionChanged += ARecCodecSel_SelectionChanged;
            ARecCodecList = new RibbonGalleryCategory();
            ARecCodecSel.Items.Add(ARecCodecList);
            recCodecsCb.Items.Add(ARecCodecSel);
            AcapGroup.Items.Add(recCodecsCb);

            recCompressCb = new RibbonComboBox();
            ARecBitrateSel = new RibbonGallery();
            ARecBitrateSel.SelectionChanged += ARecBitrateSel_SelectionChanged;
            ARecBitrateList = new RibbonGalleryCategory();
            ARecBitrateSel.Items.Add(ARecBitrateList);
            recCompressCb.Items.Add(ARecBitrateSel);
            AcapGroup.Items.Add(recCompressCb);

            recStart = new RibbonButton();
            recStart.Click += recStart_Click;
            AcapGroup.Items.Add(recStart);
            recStop = new RibbonButton();
            recStop.Click += recStop_Click;
            AcapGroup.Items.Add(recStop);
            VolumeL = new ProgressBar();
            AcapGroup.Items.Add(VolumeL);
            VolumeR = new ProgressBar();
            AcapGroup.Items.Add(VolumeR);
            CaptureTab.Items.Add(AcapGroup);

            VcapGroup = new RibbonGroup();
            VideoPanel = new RibbonComboBox();
            VRecCodecSel = new RibbonGallery();
            VideoPanel.Items.Add(VRecCodecSel);
            VcapGroup.Items.Add(VideoPanel);
            recCapVbitr = new RibbonComboBox();
            VRecBitrateSel = new RibbonGallery();
            recCapVbitr.Items.Add(VRecBitrateSel);
            VcapGroup.Items.Add(recCapVbitr);
            recCapScreen = new RibbonComboBox();
            VRecInputSel = new RibbonGallery();
            recCapScreen.Items.Add(VRecInputSel);
            VcapGroup.Items.Add(recCapScreen);
            recCapFps = new RibbonComboBox();
            VRecFpsSel = new RibbonGallery();
            recCapFps.Items.Add(VRecFpsSel);
            VcapGroup.Items.Add(recCapFps);
            recCapStart = new RibbonButton();
            recCapStart.Click += recCapStart_Click;
            VcapGroup.Items.Add(recCapStart);
            recCapStop = new RibbonButton();
            recCapStop.Click += recCapStop_Click;
            VcapGroup.Items.Add(recCapStop);
            CaptureTab.Items.Add(VcapGroup);

            InfocapGroup = new RibbonGroup();
            RecordingLenghtText = new RibbonTwoLineText();
            InfocapGroup.Items.Add(RecordingLenghtText);
            RecordingSizeText = new RibbonTwoLineText();
            InfocapGroup.Items.Add(RecordingSizeText);
            RecordingStateText = new RibbonTwoLineText();
            InfocapGroup.Items.Add(RecordingStateText);
            CaptureTab.Items.Add(InfocapGroup);

            // DVD tab
            DownloadTab0 = new RibbonTab();
            MainRibbon.Items.Add(DownloadTab0);
            RibbonGroup dvdGroup = new RibbonGroup();
            DVDSoureBt = new RibbonMenuButton();
            ISOSelectBt = new RibbonMenuItem();
            ISOSelectBt.Click += ISOSelectBt_Click;
            DVDSoureBt.Items.Add(ISOSelectBt);
            dvdGroup.Items.Add(DVDSoureBt);
            DVDVideoRes = new RibbonComboBox();
            dvdGroup.Items.Add(DVDVideoRes);
            DVDWrite = new RibbonComboBox();
            DVDWriteCat = new RibbonGallery();
            DVDWrite.Items.Add(DVDWriteCat);
            dvdGroup.Items.Add(DVDWrite);
            DVDPathStackPanel = new StackPanel();
            // Caption, path, then the remove button, which DVDFileRemove_Click takes out as the
            // third child.
            DVDPathCaption = new Label();
            DVDPathStackPanel.Children.Add(DVDPathCaption);
            DVDPath = new Label();
            DVDPathStackPanel.Children.Add(DVDPath);
            dvdGroup.Items.Add(DVDPathStackPanel);
            StartDVDCreate = new RibbonButton();
            StartDVDCreate.Click += StartDVDCreate_Click;
            dvdGroup.Items.Add(StartDVDCreate);
            DownloadTab0.Items.Add(dvdGroup);

            // View tab
            ViewTab = new RibbonTab();
            MainRibbon.Items.Add(ViewTab);

            viewGroup1 = new RibbonGroup();
            View1 = new RibbonMenuButton();
            ShortUp = new RibbonMenuItem();
            ShortUp.Click += ShortUp_Click;
            View1.Items.Add(ShortUp);
            ShortDown = new RibbonMenuItem();
            ShortDown.Click += ShortDown_Click;
            View1.Items.Add(ShortDown);
            viewGroup1.Items.Add(View1);

            View2 = new RibbonMenuButton();
            ShortName = new RibbonMenuItem();
            ShortName.Click += ShortName_Click;
            View2.Items.Add(ShortName);
            ShortDate = new RibbonMenuItem();
            ShortDate.Click += ShortDate_Click;
            View2.Items.Add(ShortDate);
            ShortTime = new RibbonMenuItem();
            ShortTime.Click += ShortTime_Click;
            View2.Items.Add(ShortTime);
            ShortSize = new RibbonMenuItem();
            ShortSize.Click += ShortSize_Click;
            View2.Items.Add(ShortSize);
            viewGroup1.Items.Add(View2);

            View5 = new RibbonButton();
            View5.Click += View5_Click;
            viewGroup1.Items.Add(View5);
            View6 = new RibbonButton();
            View6.Click += View6_Click;
            viewGroup1.Items.Add(View6);
            View11 = new RibbonButton();
            View11.Click += View11_Click;
            viewGroup1.Items.Add(View11);
            ViewTab.Items.Add(viewGroup1);

            viewGroup2 = new RibbonGroup();
            View7 = new RibbonToggleButton();
            View7.Click += View7_Click;
            viewGroup2.Items.Add(View7);
            View8 = new RibbonToggleButton();
            View8.Click += View8_Click;
            viewGroup2.Items.Add(View8);
            View9 = new RibbonToggleButton();
            View9.Click += View9_Click;
            viewGroup2.Items.Add(View9);
            View10 = new RibbonMenuButton();
            ColorDefault = new RibbonMenuItem();
            ColorDefault.Click += ColorDefault_Click;
            View10.Items.Add(ColorDefault);
            ColorGray = new RibbonMenuItem();
            ColorGray.Click += ColorGray_Click;
            View10.Items.Add(ColorGray);
            viewGroup2.Items.Add(View10);
            ViewTab.Items.Add(viewGroup2);

            viewGroup3 = new RibbonGroup();
            View12 = new RibbonButton();
            View12.Click += View12_Click;
            viewGroup3.Items.Add(View12);
            ViewTab.Items.Add(viewGroup3);

            ViewHilight = new RibbonContextualTabGroup();
            MainRibbon.ContextualTabGroups.Add(ViewHilight);

            // Target path
            StackPanel targetPanel = new StackPanel();
            TargetTb = new TextBox();
            targetPanel.Children.Add(TargetTb);
            Button jumpButton = new Button();
            jumpButton.Click += Jump_Click;
            targetPanel.Children.Add(jumpButton);
            TargetBrowseBt = new Button();
            TargetBrowseBt.Click += TargetBrowse_Click;
            targetPanel.Children.Add(TargetBrowseBt);
            amdAMF_bt = new ToggleButton();
            amdAMF_bt.Checked += amdAMF_bt_Checked;
            amdAMF_bt.Unchecked += amdAMF_bt_Unchecked;
            amfbtImage = new Image();
            amdAMF_bt.Content = amfbtImage;
            targetPanel.Children.Add(amdAMF_bt);
            LayoutRoot.Children.Add(targetPanel);

            // Presets panel
            grid1 = new Grid();
            BGColor = new GradientStop();
            LinearGradientBrush grid1Background = new LinearGradientBrush();
            grid1Background.GradientStops.Add(BGColor);
            grid1.Background = grid1Background;

            presetStpanel = new StackPanel();
            BGColor2 = new GradientStop();
            LinearGradientBrush presetBackground = new LinearGradientBrush();
            presetBackground.GradientStops.Add(BGColor2);
            presetStpanel.Background = presetBackground;

            stackPanel1 = new StackPanel();
            image1 = new Image();
            stackPanel1.Children.Add(image1);
            presetsButton = new Button();
            presetsButton.Click += presetsButton_Click;
            stackPanel1.Children.Add(presetsButton);
            presetsText = new Label();
            stackPanel1.Children.Add(presetsText);
            SelectedPresetIcon = new Image();
            stackPanel1.Children.Add(SelectedPresetIcon);
            presetStpanel.Children.Add(stackPanel1);

            stackPanel3 = new StackPanel();
            image3 = new Image();
            stackPanel3.Children.Add(image3);
            SVContainerLb = new Label();
            stackPanel3.Children.Add(SVContainerLb);
            SVCodecsLb = new Label();
            stackPanel3.Children.Add(SVCodecsLb);
            SVBitrateLb = new Label();
            stackPanel3.Children.Add(SVBitrateLb);
            SACodecsLb = new Label();
            stackPanel3.Children.Add(SACodecsLb);
            SABitrateLb = new Label();
            stackPanel3.Children.Add(SABitrateLb);
            countLabel = new Label();
            stackPanel3.Children.Add(countLabel);
            presetStpanel.Children.Add(stackPanel3);
            grid1.Children.Add(presetStpanel);

            // Warning panel
            ErrorPanel = new StackPanel();
            InfoGrid = new Grid();
            WarningMainInfo = new TextBlock();
            InfoGrid.Children.Add(WarningMainInfo);
            DetailsImage = new Image();
            DetailsImage.MouseLeftButtonDown += WarnImage_MouseLeftButtonDown;
            InfoGrid.Children.Add(DetailsImage);
            WarnDetails = new TextBlock();
            InfoGrid.Children.Add(WarnDetails);
            ErrorPanel.Children.Add(InfoGrid);
            grid1.Children.Add(ErrorPanel);

            // Convert button
            ConvertButton = new Button();
            ConvertButton.Click += ConvertButton_Click;
            StackPanel convertButtonContent = new StackPanel();
            ConvertBtImage = new Image();
            convertButtonContent.Children.Add(ConvertBtImage);
            ConvertBtText = new TextBlock();
            convertButtonContent.Children.Add(ConvertBtText);
            ConvertButton.Content = convertButtonContent;
            grid1.Children.Add(ConvertButton);
            LayoutRoot.Children.Add(grid1);

            // File list
            ListViewBorder = new Border();
            listView1 = new ListView();
            listView1.SelectionChanged += listView1_SelectionChanged;
            listView1.MouseDown += listView1_MouseDown;
            listView1.DragEnter += listView1_DragEnter;
            listView1.Drop += listView1_Drop;
            listView1.MouseLeftButtonDown += listView1_MouseClick;

            ContextMenu itemContextMenu = new ContextMenu();
            MenuItem itemFileAdd = new MenuItem();
            itemFileAdd.Click += MFileAdd_Click;
            itemContextMenu.Items.Add(itemFileAdd);
            MenuItem itemRemove = new MenuItem();
            itemRemove.Click += RemoveListItemContexMenu;
            itemContextMenu.Items.Add(itemRemove);
            MenuItem itemClearAll = new MenuItem();
            itemClearAll.Click += MClearAll_Click;
            itemContextMenu.Items.Add(itemClearAll);
            MenuItem itemRename = new MenuItem();
            itemRename.Click += MRename_Click;
            itemContextMenu.Items.Add(itemRename);
            MenuItem itemSourceFolder = new MenuItem();
            itemSourceFolder.Click += MSourceFolder_Click;
            itemContextMenu.Items.Add(itemSourceFolder);
            MenuItem itemCut = new MenuItem();
            itemCut.Click += CutList;
            itemContextMenu.Items.Add(itemCut);
            MenuItem itemProperties = new MenuItem();
            itemProperties.Click += FilePropertiesContextmenu_Click;
            itemContextMenu.Items.Add(itemProperties);
            listView1.ContextMenu = itemContextMenu;

            ContextMenu listContextMenu = new ContextMenu();
            MenuItem listFileAdd = new MenuItem();
            listFileAdd.Click += MFileAdd_Click;
            listContextMenu.Items.Add(listFileAdd);
            MenuItem listClearAll = new MenuItem();
            listClearAll.Click += MClearAll_Click;
            listContextMenu.Items.Add(listClearAll);
            MTargetFolder = new MenuItem();
            MTargetFolder.Click += Jump_Click;
            listContextMenu.Items.Add(MTargetFolder);
            ListViewBorder.ContextMenu = listContextMenu;

            GridView listGridView = new GridView();
            GridViewColumnName1 = new GridViewColumn();
            listGridView.Columns.Add(GridViewColumnName1);
            GridViewColumnName2 = new GridViewColumn();
            listGridView.Columns.Add(GridViewColumnName2);
            GridViewColumnName3 = new GridViewColumn();
            listGridView.Columns.Add(GridViewColumnName3);
            listView1.View = listGridView;

            ListViewBorder.Child = listView1;
            LayoutRoot.Children.Add(ListViewBorder);

            // Getting started hint
            GetStart = new StackPanel();
            startImage = new Image();
            GetStart.Children.Add(startImage);
            startText = new TextBlock();
            GetStart.Children.Add(startText);
            LayoutRoot.Children.Add(GetStart);

            label1 = new Label();
            LayoutRoot.Children.Add(label1);
            label4 = new Label();
            LayoutRoot.Children.Add(label4);
            progressBar1 = new ProgressBar();
            progressBar1.ValueChanged += progressBar1_ValueChanged;
            LayoutRoot.Children.Add(progressBar1);

            // Status bar
            Statusbar = new StatusBar();
            EventIcon = new Image();
            Statusbar.Items.Add(EventIcon);
            StatusLabel = new Label();
            Statusbar.Items.Add(StatusLabel);
            TimerIcon = new Image();
            Statusbar.Items.Add(TimerIcon);
            TimerLabel = new Label();
            Statusbar.Items.Add(TimerLabel);
            Menu convertInfoMenu = new Menu();
            convertInfoLabelMenuitem = new MenuItem();
            convertInfoLabelMenuitem.Click += convertInfoLabelMenuitem_Click;
            convertInfoLabel = new TextBlock();
            convertInfoLabelMenuitem.Header = convertInfoLabel;
            convertInfoMenu.Items.Add(convertInfoLabelMenuitem);
            Statusbar.Items.Add(convertInfoMenu);
            CPULabel = new Label();
            Statusbar.Items.Add(CPULabel);
            CPUMeter = new ProgressBar();
            Statusbar.Items.Add(CPUMeter);
            LayoutRoot.Children.Add(Statusbar);

            FileNamecolumn = new Grid();
            LayoutRoot.Children.Add(FileNamecolumn);
        }
    }
}
