/*
 * Sets the texts, gallery entries, default choices and file-list cell templates of controls that
 * InitializeComponent has already created, so ViewContent must run after it. ViewContent first
 * makes galleries report their items' Tag (or Content) as the selected value. It then goes tab by
 * tab, filling galleries through Fill and choosing defaults through Select, which reads the first
 * category that Fill gave the gallery. The file list's three columns get cell templates composed
 * with Bound and Panel, bound to each row's data item and wired to this class's handlers. Last,
 * LayoutRoot's children get one grid row each, with the start hint laid over the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;

namespace JalsaNia
{
    /// <summary>
    /// The texts, gallery values and list cells of the view that InitializeComponent builds.
    /// Galleries select by their items' Tag: the value the encoder gets; Content is shown.
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Adds (Content, Tag) pairs to a gallery category, or to a new category of a gallery.
        /// </summary>
        private static RibbonGalleryCategory Fill(ItemsControl target, params string[] contentAndTag)
        {
            // A category target takes the items itself, so repeated calls append to one category.
            // Any other ItemsControl gets a fresh category on each call, so calling twice on a
            // gallery gives it two categories.
            RibbonGalleryCategory category = target as RibbonGalleryCategory;
            if (category == null)
            {
                category = new RibbonGalleryCategory();
                target.Items.Add(category);
            }
            // Pairs are read two at a time, Content then Tag. An odd count throws
            // IndexOutOfRangeException when the last Content has no Tag, after the earlier items
            // were already added.
            for (int i = 0; i < contentAndTag.Length; i += 2)
            {
                category.Items.Add(new RibbonGalleryItem { Content = contentAndTag[i], Tag = contentAndTag[i + 1] });
            }
            // The category is returned, but every call in ViewContent discards it.
            return category;
        }

        /// <summary>
        /// Picks the entry at index in the gallery's first item, which must be a
        /// RibbonGalleryCategory such as Fill creates. A different first item throws
        /// InvalidCastException, and a too-large index throws ArgumentOutOfRangeException.
        /// </summary>
        private static void Select(RibbonGallery gallery, int index)
        {
            RibbonGalleryItem item = (RibbonGalleryItem)((RibbonGalleryCategory)gallery.Items[0]).Items[index];
            gallery.SelectedItem = item;
            // SelectedValue is set to the item's Tag as well; for example Select(DVDWriteCat, 2)
            // picks "4x" and the value becomes "4".
            gallery.SelectedValue = item.Tag;
        }

        /// <summary>
        /// Makes a template element of the given type with one property bound to path. In a cell
        /// template the binding resolves against the row's data item, the DataContext each
        /// generated row carries.
        /// </summary>
        private static FrameworkElementFactory Bound(Type type, DependencyProperty property, string path)
        {
            FrameworkElementFactory element = new FrameworkElementFactory(type);
            // A Binding built from just a path uses the property's default mode. So IsChecked on
            // the row check box writes back to ListCheck, while the text and image bindings only
            // read.
            element.SetBinding(property, new Binding(path));
            return element;
        }

        /// <summary>
        /// Builds a StackPanel template element with the given orientation; children are appended
        /// in argument order, which is their order on screen.
        /// </summary>
        private static FrameworkElementFactory Panel(Orientation orientation, params FrameworkElementFactory[] children)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, orientation);
            foreach (FrameworkElementFactory child in children)
            {
                panel.AppendChild(child);
            }
            return panel;
        }

        /// <summary>
        /// Every named control used here comes from InitializeComponent, and the casts by position
        /// (Group1.Items[4], ContextMenu.Items[6], ydformatsPanel.Children) assume the layout it
        /// builds.
        /// </summary>
        private void ViewContent()
        {
            // The foreach casts every control in this array to RibbonGallery, so each must be a
            // gallery. Their SelectedValue is then the Tag of the chosen item, e.g. "128k" rather
            // than "128 kbps" for YoutubeAudioBitrate.
            foreach (RibbonGallery gallery in new[] { VcodecSel, ResolutionSel, ContainerSel, VBitrateSel, AcodecSel, ABitrateSel, ASampleSel, AchannelSel,
                YoutubeAudioBitrate, ARecSel, ARecCodecSel, ARecBitrateSel, VRecCodecSel, VRecBitrateSel, VRecInputSel, VRecFpsSel, DVDWriteCat })
            {
                gallery.SelectedValuePath = "Tag";
            }
            // These two show their name as the value; the encoder value goes to the gallery's Tag.
            ColorspaceSet.SelectedValuePath = "Content";
            FPSSet.SelectedValuePath = "Content";

            // Application menu
            QATButton1.Label = "Egyéni beállítás mentése";
            QATButton2.Label = "Fájl hozzáadása";
            HelpButton.Label = "Súgó";
            // This is the only text here read from the language table. It is "Legutóbbi fájlok"
            // unless SetLanguage.ChangeLanguage ran earlier with an English culture, which makes
            // it "Recent files"; all other labels are set in Hungarian whatever the culture.
            RecentFilesLabel.Text = SetLanguage.Strings.RecentFilesText;
            FileAddRibbonMenu.Header = "Fájl hozzáadása";
            CustSaveRibbonMenu.Header = "Egyéni beállítás mentése";
            SetExportRibbonMenu.Header = "Beállítások exportálása";
            SetInportRibbonMenu.Header = "Beállítások importálása";
            SettingsRibbonMenu.Header = "Beállítások";
            LanguageRibbonMenu.Header = "Nyelv";
            // The first item of the language menu is taken by position and cast, so it must be a
            // RibbonApplicationMenuItem. Its Tag gets a culture name of the kind
            // SetLanguage.ChangeLanguage takes.
            RibbonApplicationMenuItem hungarian = (RibbonApplicationMenuItem)LanguageRibbonMenu.Items[0];
            hungarian.Header = "Magyar";
            hungarian.Tag = "hu-HU";
            EventsRibbonMenu.Header = "Befejezés után";
            MenuShutdown.Header = "Leállítás";
            MenuReboot.Header = "Újraindítás";
            MenuLogout.Header = "Zárolás";
            MenuHibernate.Header = "Hibernálás";
            MenuSleep.Header = "Alvó állapot";
            MenuExit.Header = "Kilépés";
            MenuNothing.Header = "Nincs teendő";
            AboutRibbonMenu.Header = "Névjegy";
            ExitRibbonMenu.Header = "Kilépés";

            // Video tab
            VideoTab.Header = "Videó";
            Group1.Header = "Fájlok";
            ((RibbonButton)Group1.Items[0]).Label = "Fájl hozzáadása";
            onlyaudioCb.Label = "Csak hang";
            StopBt.Label = "Stop";
            PauseBt.Label = "Szünet";
            ((RibbonButton)Group1.Items[4]).Label = "Napló";
            Group2.Header = "Kódolás";
            VCCombobox.Label = "Videó kodek";
            ResCombobox.Label = "Felbontás";
            // Each size item gets the same text as Content and Tag, so what is shown equals the
            // selected value, e.g. "1280x720". The chain tests by reference; only screen640x480Bt
            // reaches the final "640x480" branch, and any other item added to this array would get
            // that value too.
            foreach (RibbonGalleryItem size in new[] { screen720x576Bt, screen1280x720Bt, screen320x240Bt, screen426x240Bt, screen1920x1080Bt, screen1440x816Bt, screen640x480Bt })
            {
                // The item names carry the sizes, for example screen1280x720Bt.
                size.Tag = size.Content = (size == screen720x576Bt ? "720x576" : size == screen1280x720Bt ? "1280x720" : size == screen320x240Bt ? "320x240"
                    : size == screen426x240Bt ? "426x240" : size == screen1920x1080Bt ? "1920x1080" : size == screen1440x816Bt ? "1440x816" : "640x480");
            }
            // The named presets below show a label but carry the bare size in Tag, so choosing
            // "DVD (720x480)" gives the value "720x480".
            screencomputerBt.Content = "Számítógép (1024x768)";
            screencomputerBt.Tag = "1024x768";
            screendvdBt.Content = "DVD (720x480)";
            screendvdBt.Tag = "720x480";
            screenuhdBt.Content = "UHD (3840x2160)";
            screenuhdBt.Tag = "3840x2160";
            screenDVDRBt.Content = "DVD-R (704x576)";
            screenDVDRBt.Tag = "704x576";
            screenoriginalBt.Content = "Eredeti";
            screenoriginalBt.Tag = "original";
            screenCustomBt.Content = "Egyéni...";
            screenCustomBt.Tag = "0x0 ";
            ContainerCombobox.Label = "Formátum";
            videoContainerList.Header = "Videó";
            // videoContainerList takes the items itself when it is a category, and its Header is
            // set above. The Tags keep the leading dot, e.g. ".mkv".
            Fill(videoContainerList, "MP4", ".mp4", "MKV", ".mkv", "AVI", ".avi", "MOV", ".mov", "FLV", ".flv", "WEBM", ".webm", "MPG", ".mpg", "WMV", ".wmv", "3GP", ".3gp");
            audioContainerList.Header = "Hang";
            Fill(audioContainerList, "MP3", ".mp3", "M4A", ".m4a", "OGG", ".ogg", "FLAC", ".flac", "WAV", ".wav", "AC3", ".ac3", "WMA", ".wma");
            ribbonVidBitrate.Label = "Videó bitráta";
            Fill(VBitrateList, "500 kbps", "500k", "1000 kbps", "1000k", "1500 kbps", "1500k", "2000 kbps", "2000k", "2500 kbps", "2500k",
                "3000 kbps", "3000k", "4000 kbps", "4000k", "5000 kbps", "5000k", "8000 kbps", "8000k");
            // No Tag until a value is typed, so an empty saved bitrate does not select it.
            CustomVBitrate.Content = "Egyéni...";
            ACCombobox.Label = "Hang kodek";
            ABCombobox.Label = "Hang bitráta";
            ABitrateList.Header = "CBR";
            Fill(ABitrateList, "64 kbps", "64k", "96 kbps", "96k", "128 kbps", "128k", "160 kbps", "160k", "192 kbps", "192k", "256 kbps", "256k", "320 kbps", "320k");
            ABitrateList2.Header = "VBR";
            // Each call adds one pair, so the loop yields "VBR 0" to "VBR 9" with Tags "0" to "9".
            // Since Fill appends to a category target, all ten land in ABitrateList2 if it is one;
            // otherwise each call adds its own one-item category.
            for (int quality = 0; quality <= 9; quality++)
            {
                Fill(ABitrateList2, "VBR " + quality, quality.ToString());
            }
            Group3.Header = "Egyesítés";
            VideoJoinBt.Label = "Egyesítés";
            JoinVideosCb.Label = "Videók egyesítése";
            CompressionTypeCb.Label = "Két menetes kódolás";

            // Audio tab
            AudioTab.Header = "Hang és kép";
            group1.Header = "Képarány";
            asceptwBt.Label = "16:9";
            asceptsBt.Label = "4:3";
            asceptcusBt.Label = "Egyéni";
            Group4.Header = "Beállítások";
            ColorspaceRcb.Label = "Színtér";
            // Each non-empty Tag is a whole -pix_fmt option ending in a space, e.g. "-pix_fmt
            // yuv420p ", and "Eredeti" carries an empty Tag. With the path set to Content above,
            // SelectedValue here is the name, such as "yuv422p".
            Fill(ColorspaceSet, "Eredeti", "", "yuv420p", "-pix_fmt yuv420p ", "yuv422p", "-pix_fmt yuv422p ", "yuv444p", "-pix_fmt yuv444p ");
            FpsRcb.Label = "Képkocka/mp";
            // Apart from "Eredeti", whose Tag is "original", every rate uses the same text for
            // Content and Tag.
            Fill(FPSSet, "Eredeti", "original", "23.976", "23.976", "24", "24", "25", "25", "29.97", "29.97", "30", "30", "50", "50", "60", "60");
            originalcodecsCb.Label = "Videó másolása";
            ASampleCb.Label = "Mintavétel";
            Fill(ASampleList, "22050 Hz", "22050", "32000 Hz", "32000", "44100 Hz", "44100", "48000 Hz", "48000");
            ACcB.Label = "Csatornák";
            // Channel Tags are channel counts, so "5.1" has Tag "6".
            Fill(AchannelList, "Mono", "1", "Sztereó", "2", "5.1", "6");
            ribbonVolumeCB.Label = "Hangerő";
            ribbonASpeed.Label = "Sebesség";
            audiodisabledCb.Label = "Hang nélkül";
            audiocopyCb.Label = "Hang másolása";

            // Download tab
            DownloadTab.Header = "Letöltés";
            YoutubeURLBt.Label = "URL cím beillesztése";
            // The URL button starts disabled; nothing in this method enables it.
            YoutubeURLBt.IsEnabled = false;
            // Flat triples of Name, Tag and Label for the format toggles, in the order of
            // ydformatsPanel's children.
            string[] formats = { "ydMP3", "mp3", "MP3", "ydMP4", "mp4", "MP4", "ydOrig", "", "Eredeti", "ydWEBM", "webm", "WEBM", "ydBest", "best", "Legjobb" };
            for (int i = 0; i < formats.Length; i += 3)
            {
                // i / 3 maps each triple to a child: i = 6 gives child 2, which gets Name "ydOrig"
                // and Label "Eredeti". The panel needs at least five children, each a
                // RibbonToggleButton, or the index or the cast throws.
                RibbonToggleButton format = (RibbonToggleButton)ydformatsPanel.Children[i / 3];
                format.Name = formats[i];
                format.Tag = formats[i + 1];
                format.Label = formats[i + 2];
            }
            // Ribbon_SelectionChanged and ydFormat_Click tell the audio format by this Content.
            ydMP3.Content = "audio";
            // ydOrig starts checked; the other toggles keep whatever state InitializeComponent
            // gave them.
            ydOrig.IsChecked = true;
            ((RibbonComboBox)YoutubeAudioBitrate.Parent).Label = "Hang bitráta";
            Fill(YoutubeAudioBitrate, "128 kbps", "128k", "192 kbps", "192k", "256 kbps", "256k", "320 kbps", "320k");
            // Fill on the gallery itself creates a category, and Select reads the gallery's first
            // item. So this picks "128 kbps" (value "128k") only if the gallery had no item before
            // Fill.
            Select(YoutubeAudioBitrate, 0);
            YTAudioCoverCb.Label = "Borítókép";

            // Capture tab
            CaptureTab.Header = "Felvétel";
            AcapGroup.Header = "Hangfelvétel";
            recSourceCb.Label = "Forrás";
            // The source list gets one entry whose Content and Tag are both "<Nincs Kiválasztva>",
            // so the selected value equals the shown text.
            Fill(ARecList, "<Nincs Kiválasztva>", "<Nincs Kiválasztva>");
            recCodecsCb.Label = "Kodek";
            Fill(ARecCodecList, "MP3", "mp3", "ALAC", "alac", "AC-3", "ac3", "WMA", "wmav2");
            // Index 0 picks "MP3" with value "mp3". This assumes ARecCodecList is ARecCodecSel's
            // first category, because Select reads only Items[0].
            Select(ARecCodecSel, 0);
            recCompressCb.Label = "Bitráta";
            Fill(ARecBitrateList, "64 kbps", "64k", "128 kbps", "128k", "192 kbps", "192k", "320 kbps", "320k");
            // Index 1 picks "128 kbps", value "128k", from the four bitrates.
            Select(ARecBitrateSel, 1);
            recStart.Label = "Felvétel";
            recStop.Label = "Leállítás";
            // The stop buttons for audio and screen recording start disabled, as does DVDWrite;
            // this method never enables them.
            recStop.IsEnabled = false;
            VolumeL.Width = VolumeR.Width = 80;
            VcapGroup.Header = "Képernyőrögzítés";
            VideoPanel.Label = "Kodek";
            // A Tag can hold more than a codec name: DivX carries "mpeg4 -vtag DIVX", an extra
            // option with it, while "H.264" maps to "h264".
            Fill(VRecCodecSel, "H.264", "h264", "H.265", "libx265", "MPEG-4", "mpeg4", "x264", "libx264", "DivX", "mpeg4 -vtag DIVX");
            Select(VRecCodecSel, 0);
            recCapVbitr.Label = "Bitráta";
            Fill(VRecBitrateSel, "1000 kbps", "1000k", "2000 kbps", "2000k", "4000 kbps", "4000k", "8000 kbps", "8000k");
            // Index 1 picks "2000 kbps" ("2000k"). Below, the capture area defaults to "desktop"
            // and the frame rate at index 1 to "25".
            Select(VRecBitrateSel, 1);
            recCapScreen.Label = "Terület";
            Fill(VRecInputSel, "Teljes képernyő", "desktop", "Kijelölés", "selection");
            Select(VRecInputSel, 0);
            recCapFps.Label = "Képkocka/mp";
            Fill(VRecFpsSel, "15", "15", "25", "25", "30", "30", "60", "60");
            Select(VRecFpsSel, 1);
            recCapStart.Label = "Rögzítés";
            recCapStop.Label = "Leállítás";
            recCapStop.IsEnabled = false;
            InfocapGroup.Header = "Állapot";
            RecordingStateText.Text = "Leállítva";

            // DVD tab
            DownloadTab0.Header = "DVD";
            DVDSoureBt.Label = "Cél";
            ISOSelectBt.Header = "ISO fájl...";
            DVDVideoRes.Label = "Szabvány";
            // This gallery is created here, not by InitializeComponent, so it is missing from the
            // loop above and sets its SelectedValuePath itself.
            RibbonGallery standard = new RibbonGallery { SelectedValuePath = "Tag" };
            Fill(standard, "PAL", "pal", "NTSC", "ntsc");
            // It is added to DVDVideoRes after Fill and before Select. Select reads only the
            // gallery's own items, so "PAL" (value "pal") becomes the choice.
            DVDVideoRes.Items.Add(standard);
            Select(standard, 0);
            DVDWrite.Label = "Írási sebesség";
            DVDWrite.IsEnabled = false;
            Fill(DVDWriteCat, "1x", "1", "2x", "2", "4x", "4", "8x", "8", "16x", "16");
            // Index 2 picks "4x", so the value is "4".
            Select(DVDWriteCat, 2);
            DVDPathCaption.Content = "Cél:";
            DVDPath.Content = "";
            StartDVDCreate.Label = "DVD készítése";

            // View tab
            ViewTab.Header = "Nézet";
            viewGroup1.Header = "Rendezés";
            View1.Label = "Irány";
            ShortUp.Header = "Növekvő";
            ShortDown.Header = "Csökkenő";
            View2.Label = "Rendezés";
            ShortName.Header = "Név";
            ShortDate.Header = "Dátum";
            ShortTime.Header = "Hossz";
            ShortSize.Header = "Méret";
            viewGroup2.Header = "Megjelenés";
            View10.Label = "Színek";
            ColorDefault.Header = "Alapértelmezett";
            ColorGray.Header = "Szürke";

            // Output folder, presets, convert button
            ((Button)((Panel)TargetTb.Parent).Children[1]).Content = "Megnyitás";
            TargetBrowseBt.Content = "Tallózás...";
            amdAMF_bt.ToolTip = "AMD AMF";
            presetsButton.Content = "Előbeállítások";
            // No preset chosen yet; closing saves this name.
            presetsText.Content = "";
            ConvertBtText.Text = "Konvertálás";
            WarningMainInfo.Text = "Hibát találtam!";
            startText.Text = "Kattints vagy húzzd ide a videó, zenefájlokat.";
            StatusLabel.Content = "Várakozik...";
            progressBar1.Height = 8;

            // File list
            listView1.AllowDrop = true;
            // Extended mode lets Shift and Ctrl clicks select several rows.
            listView1.SelectionMode = SelectionMode.Extended;
            ((MenuItem)listView1.ContextMenu.Items[0]).Header = "Fájl hozzáadása";
            ((MenuItem)listView1.ContextMenu.Items[1]).Header = "Eltávolítás";
            ((MenuItem)listView1.ContextMenu.Items[2]).Header = "Lista törlése";
            ((MenuItem)listView1.ContextMenu.Items[3]).Header = "Átnevezés";
            ((MenuItem)listView1.ContextMenu.Items[4]).Header = "Forrás mappa megnyitása";
            ((MenuItem)listView1.ContextMenu.Items[5]).Header = "Szerkesztés";
            ((MenuItem)listView1.ContextMenu.Items[6]).Header = "Tulajdonságok";
            ((MenuItem)ListViewBorder.ContextMenu.Items[0]).Header = "Fájl hozzáadása";
            ((MenuItem)ListViewBorder.ContextMenu.Items[1]).Header = "Lista törlése";
            MTargetFolder.Header = "Cél mappa megnyitása";

            // Column 1: check box and thumbnail (click plays the file).
            FrameworkElementFactory check = Bound(typeof(CheckBox), ToggleButton.IsCheckedProperty, "ListCheck");
            // Each row's check box raises these handlers on every change of IsChecked, including
            // changes that come back through the two-way ListCheck binding.
            check.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(ListCheckName_Checked));
            check.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(ListCheckName_Unchecked));
            // Thumbnails are fixed at 80 units wide with a hand cursor. A left click is handled on
            // button release by ListImageThumbnail_MouseLeftButtonUp.
            FrameworkElementFactory thumbnail = Bound(typeof(Image), Image.SourceProperty, "ListImage_Thumbnail");
            thumbnail.SetValue(FrameworkElement.WidthProperty, 80.0);
            thumbnail.SetValue(FrameworkElement.CursorProperty, Cursors.Hand);
            thumbnail.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(ListImageThumbnail_MouseLeftButtonUp));
            GridViewColumnName1.Header = "Fájl";
            // A DataTemplate built from a factory tree makes fresh elements for each row, so
            // handlers and bindings apply per row; the check box comes before the thumbnail.
            GridViewColumnName1.CellTemplate = new DataTemplate { VisualTree = Panel(Orientation.Horizontal, check, thumbnail) };

            // Column 2: name, source details and progress.
            FrameworkElementFactory name = Bound(typeof(TextBlock), TextBlock.TextProperty, "ItemsName");
            name.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            FrameworkElementFactory details = Panel(Orientation.Horizontal,
                Bound(typeof(TextBlock), TextBlock.TextProperty, "ListTimeLbl"), Bound(typeof(TextBlock), TextBlock.TextProperty, "VidCodInfoLbl"),
                Bound(typeof(TextBlock), TextBlock.TextProperty, "VidSizeInfoLbl"), Bound(typeof(TextBlock), TextBlock.TextProperty, "VidBitrInfoLbl"),
                Bound(typeof(TextBlock), TextBlock.TextProperty, "AudCodInfoLbl"), Bound(typeof(TextBlock), TextBlock.TextProperty, "AudBitrInfoLbl"),
                Bound(typeof(TextBlock), TextBlock.TextProperty, "AudChInfoLbl"), Bound(typeof(TextBlock), TextBlock.TextProperty, "ListFileSizeLbl"));
            details.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 2, 0, 2));
            // Value is measured against the bound ProgressbarMaximumValue, with Minimum left at
            // the ProgressBar default of 0. A Value of 50 with a maximum of 200 fills a quarter of
            // the bar, unless ProgressbarIndeterminate is true.
            FrameworkElementFactory progress = Bound(typeof(ProgressBar), RangeBase.ValueProperty, "ProgressbarValue");
            progress.SetBinding(RangeBase.MaximumProperty, new Binding("ProgressbarMaximumValue"));
            progress.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding("ProgressbarIndeterminate"));
            progress.SetValue(FrameworkElement.HeightProperty, 8.0);
            FrameworkElementFactory times = Panel(Orientation.Horizontal, Bound(typeof(TextBlock), TextBlock.TextProperty, "Percent"),
                Bound(typeof(TextBlock), TextBlock.TextProperty, "ElapsedTime"), Bound(typeof(TextBlock), TextBlock.TextProperty, "RemainTime"),
                Bound(typeof(Image), Image.SourceProperty, "loadingCircle"));
            GridViewColumnName2.Header = "Adatok";
            // The second column stacks the name, source details, progress bar and timing line from
            // top to bottom.
            GridViewColumnName2.CellTemplate = new DataTemplate { VisualTree = Panel(Orientation.Vertical, name, details, progress, times) };

            // Column 3: state, output details and the row's buttons.
            FrameworkElementFactory status = Bound(typeof(Image), Image.SourceProperty, "StatusIcon");
            status.SetValue(FrameworkElement.WidthProperty, 16.0);
            FrameworkElementFactory output = Panel(Orientation.Horizontal, status,
                Bound(typeof(TextBlock), TextBlock.TextProperty, "VidOutCodInfoLbl"), Bound(typeof(TextBlock), TextBlock.TextProperty, "ListOutTimeLbl"),
                Bound(typeof(TextBlock), TextBlock.TextProperty, "ListOutFileSizeLbl"));
            FrameworkElementFactory cutIcon = Bound(typeof(Image), Image.SourceProperty, "CutButtonIcon");
            cutIcon.SetValue(FrameworkElement.WidthProperty, 16.0);
            FrameworkElementFactory cut = new FrameworkElementFactory(typeof(Button));
            cut.AppendChild(Panel(Orientation.Horizontal, cutIcon, Bound(typeof(TextBlock), TextBlock.TextProperty, "CutButtonText")));
            // Visibility is bound with no converter, so listCutButtonVis must supply a Visibility
            // value, or one that converts to it, for the cut button to show or hide.
            cut.SetBinding(UIElement.VisibilityProperty, new Binding("listCutButtonVis"));
            cut.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(CutList));
            FrameworkElementFactory meta = new FrameworkElementFactory(typeof(Button));
            meta.SetValue(ContentControl.ContentProperty, "Metaadatok");
            meta.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(metaBt_Click));
            FrameworkElementFactory remove = new FrameworkElementFactory(typeof(Image));
            // This BitmapImage is created once and set on the factory, so every row's remove icon
            // uses the same image object.
            remove.SetValue(Image.SourceProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ViennaResources;Component/Images/remove.png")));
            remove.SetValue(FrameworkElement.WidthProperty, 16.0);
            remove.SetValue(FrameworkElement.ToolTipProperty, "Eltávolítás");
            // The remove icon reacts to the left button's release, not to a Button click, and
            // calls CutList1, while the cut button calls CutList.
            remove.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(CutList1));
            GridViewColumnName3.Header = "Kimenet";
            // The third column puts the output line above a row holding the cut button, the
            // Metaadatok button and the remove icon.
            GridViewColumnName3.CellTemplate = new DataTemplate { VisualTree = Panel(Orientation.Vertical, output, Panel(Orientation.Horizontal, cut, meta, remove)) };

            // The children share LayoutRoot's one cell: rows keep them apart.
            foreach (UIElement child in LayoutRoot.Children)
            {
                // Every child gets its own new row in child order. ListViewBorder's row is
                // star-sized and takes the height left over, while the others size to content;
                // with three children and the border second, the rows are Auto, Star, Auto.
                LayoutRoot.RowDefinitions.Add(new RowDefinition { Height = child == ListViewBorder ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
                // Count - 1 is always the row just added, whatever rows LayoutRoot had before the
                // loop.
                Grid.SetRow(child, LayoutRoot.RowDefinitions.Count - 1);
            }
            // GetStart received its own Auto row in the loop and is now moved onto the list's row,
            // so the hint sits over the list. Its old row holds no element, so it takes no height.
            Grid.SetRow(GetStart, Grid.GetRow(ListViewBorder));
            GetStart.VerticalAlignment = VerticalAlignment.Center;
            GetStart.HorizontalAlignment = HorizontalAlignment.Center;
            // With hit testing off, clicks and drags over the hint pass to the list beneath it,
            // which accepts drops.
            GetStart.IsHitTestVisible = false;
        }
    }
}
