/*
 * Shows the presets listed in Configs\presets.xml, beside the executing assembly, in audio, video
 * and favourites lists, and lets the user star or unstar a preset. presetsLoading builds the three
 * list sources once, from the constructor. Picking an item in any list raises TextAvailable with
 * its title and records it in selectedText. The star handler reloads the XML and writes the
 * Favourite flag of the preset named by selectedText. The window closes itself when it loses
 * focus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace JalsaNia.Forms
{
    /// <summary>
    /// PresetsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PresetsWindow : Window
    {

        /// <summary>
        /// Handlers receive the Title of the item picked in any of the three lists.
        /// </summary>
        public delegate void TextAvailableEventHandler(string NAME);
        public event TextAvailableEventHandler TextAvailable;
        string FavActiveIcon = @"pack://application:,,,/ViennaResources;Component/Images/favActive.png";
        /// <summary>
        /// Folder of the running assembly; presetsLoading joins it to the config path and to each
        /// icon path.
        /// </summary>
        string rootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Row model bound by the list templates. Inside this window the name refers to this class,
        /// not the WPF control of the same name, which is why list_SelectionChanged can cast
        /// SelectedItem to it.
        /// </summary>
        public class ListBoxItem { //Presets listBox
            public string Title { get; set; }
            public string ListImage_Thumbnail { get; set; }

            /// <summary>
            /// Every item starts with the inactive star and "false", the value the star's click
            /// compares against; object initializers that set FavIcon and EnabledFav run after
            /// this constructor and override them.
            /// </summary>
            public ListBoxItem()
            {
                FavIcon = @"pack://application:,,,/ViennaResources;Component/Images/favInactive.png";
                EnabledFav = "false";
            }

            public string FavIcon { get; set; }
            public string EnabledFav { get; set; }
        }

        string[] arr;
        private static string RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        XDocument xdoc = new XDocument();
        /// <summary>
        /// Title of the last picked item. The star handler uses it to find which preset to update,
        /// so it stays empty until some list selection happens.
        /// </summary>
        string selectedText = "";
        /// <summary>
        /// Set once closing starts, so a Deactivated event raised during the close does not call
        /// Close a second time.
        /// </summary>
        bool IsClose;
        public PresetsWindow()
        {
            InitializeComponent();
            presetsLoading();
        }
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (!IsClose)
            {
                // Makes the window act like a popup: switching focus elsewhere dismisses it.
                this.Close();
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClose = true;
        }
        private void presetsLoading()
        {
            //Presets loading
            string path = rootPath + @"\Configs\presets.xml";
            xdoc = XDocument.Load(path);
            // The four lists are lined up by position: index i of each is assumed to come from the
            // same PresetList. A preset missing one of these child elements shifts every later
            // index in that list.
            var names = xdoc.Root.Descendants("PresetList").Elements("PresetName").Select(x => x.Value).ToList();
            var icons = xdoc.Root.Descendants("PresetList").Elements("PresetIcon").Select(x => x.Value).ToList();
            var OnlyAudio = xdoc.Root.Descendants("PresetList").Elements("OnlyAudio").Select(x => x.Value).ToList();
            var Favourite = xdoc.Root.Descendants("PresetList").Elements("Favourite").Select(x => x.Value).ToList();

            int arrayLen = names.Count;
            arr = new string[arrayLen];

            string title;
            string thumnail;

            var VideoPresets = new System.Collections.Generic.List<ListBoxItem>();
            var AudioPresets = new System.Collections.Generic.List<ListBoxItem>();
            var FavPresets = new System.Collections.Generic.List<ListBoxItem>();

            // Each preset goes to exactly one of the audio or video lists, and favourites are also
            // copied to favList, so a starred preset shows up twice.
            for (int i = 0; i < arrayLen; i++)
            {
                title = names[i].ToString();
                // Plain concatenation, so the icon value must start with a separator: rootPath
                // "C:\App" plus "\Images\a.png" gives "C:\App\Images\a.png".
                thumnail = rootPath + icons[i].ToString();

                // Only the exact text "true" counts; "True" or "1" puts the preset in the video
                // list.
                if (OnlyAudio[i] == "true")
                {
                    if (Favourite[i] == "true")
                    {
                        AudioPresets.Add(
                        new ListBoxItem()
                        {
                            Title = title,
                            ListImage_Thumbnail = thumnail,
                            FavIcon = FavActiveIcon,
                            EnabledFav = "true"
                        });
                    }
                    else
                    {
                        AudioPresets.Add(
                        new ListBoxItem()
                        {
                            Title = title,
                            ListImage_Thumbnail = thumnail
                        });
                    }
                }
                else
                {
                    if (Favourite[i] == "true")
                    {
                        VideoPresets.Add(
                        new ListBoxItem()
                        {
                            Title = title,
                            ListImage_Thumbnail = thumnail,
                            FavIcon = FavActiveIcon,
                            EnabledFav = "true"
                        });
                    }
                    else
                    {
                        VideoPresets.Add(
                        new ListBoxItem()
                        {
                            Title = title,
                            ListImage_Thumbnail = thumnail
                        });
                    }
                }

                if (Favourite[i] != null && Favourite[i] == "true")
                {
                    FavPresets.Add(
                    new ListBoxItem()
                    {
                        Title = title,
                        ListImage_Thumbnail = thumnail,
                        FavIcon = FavActiveIcon,
                        EnabledFav = "true"
                    });
                }
            }
            // Sources are set once here. Later star clicks change only the file and the clicked
            // image, so favList is not rebuilt while the window is open.
            audioList.ItemsSource = AudioPresets;
            videoList.ItemsSource = VideoPresets;
            favList.ItemsSource = FavPresets;
        }

        private void Favbt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Favorite Button Event

            XDocument xdoc = new XDocument();
            string xmlFilePath = (RootPath + "\\Configs\\presets.xml");
            xdoc = (XDocument.Load(xmlFilePath));

            // Deferred query over the freshly loaded file, matching by PresetName against
            // selectedText rather than anything carried by the clicked image.
            IEnumerable<XElement> enQueueNodes = from xNode in xdoc.Root.Descendants("PresetList")
                                                 where xNode.Element("PresetName").Value == selectedText
                                                 select xNode;

            // The image Tag holds the current state as "true" or "false", like EnabledFav on the
            // bound item; the branch flips it.
            if ((sender as System.Windows.Controls.Image).Tag == (object)"false")//꺼짐 상태
            {
                //변경 디자인
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.UriSource = new Uri(@"pack://application:,,,/ViennaResources;Component/Images/favActive.png");
                img.EndInit();
                (sender as System.Windows.Controls.Image).Source = img;

                //변경 정보
                (sender as System.Windows.Controls.Image).Tag = "true";
                // Sets Favourite on each matching preset that has that element and saves the whole
                // file after each one. A preset without a Favourite element is left unchanged.
                foreach (XElement cde in enQueueNodes)
                {
                    if (cde.Element("Favourite") != null)
                    {
                        cde.Element("Favourite").Value = "true";
                        xdoc.Save(RootPath + "\\Configs\\presets.xml");
                    }
                }
            }
            else
            {
                //변경 디자인
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.UriSource = new Uri(@"pack://application:,,,/ViennaResources;Component/Images/favInactive.png");
                img.EndInit();
                (sender as System.Windows.Controls.Image).Source = img;

                //변경 정보
                (sender as System.Windows.Controls.Image).Tag = "false";
                foreach (XElement cde in enQueueNodes)
                {
                    if (cde.Element("Favourite") != null)
                    {
                        cde.Element("Favourite").Value = "false";
                        xdoc.Save(RootPath + "\\Configs\\presets.xml");
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the audio, video and favourites lists.
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            string selVal = (lb.SelectedItem as ListBoxItem).Title;
            // The event is raised before selectedText is updated, so handlers still see the
            // earlier value in that field.
            TextAvailable(selVal);
            selectedText = selVal;
        }
    }
}
