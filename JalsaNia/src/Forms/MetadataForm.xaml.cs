/*
 * Collects title, artist, composer, comment and date for one item and hands them back to the
 * window's opener as one option string, together with a cover image path. The opener sets
 * FileNameText, IDv3, CoverPath and ID before showing the form. The Loaded handler uses them to
 * fill the name box, lock the text fields when IDv3 is true, and show the current cover. The cover
 * buttons replace or clear CoverPath. button1's handler quotes and escapes each non-empty field,
 * raises MetaDataAvailable and then closes the form; the other two buttons close it without
 * raising anything.
 */
namespace JalsaNia.Forms
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.IO;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using Microsoft.Win32;
    /// <summary>
    /// Interaction logic for MetadataForm.xaml
    /// </summary>
    public partial class MetadataForm : Window
    {
        public bool IDv3;
        public String FileNameText = "";
        /// <summary>
        /// Works as both input and output: Loaded shows the image at this path, the cover buttons
        /// replace or clear it, a failed load clears it, and its final value goes out with
        /// MetaDataAvailable.
        /// </summary>
        public String CoverPath = "";
        /// <summary>
        /// The form never reads it; it is passed back unchanged in MetaDataAvailable so the
        /// receiver can match the result to its item.
        /// </summary>
        public int ID;
        /// <summary>
        /// Holds one double-quote character, which wraps each escaped field value.
        /// </summary>
        private string macska = "\"";
        public event TextAvailableEventHandler MetaDataAvailable;
        public delegate void TextAvailableEventHandler(string MetaData, string CoverPath, int ID);

        public MetadataForm()
        {
            InitializeComponent();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            metafrm.Close();
        }

        private void metafrm_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the base name is shown, so a path ending in \clips\a.mp4 appears as a.
            filenameTB.Text = Path.GetFileNameWithoutExtension(FileNameText);
            idv3Cb.IsChecked = IDv3;
            if (IDv3 == true)
            {
                ControlsEnabler(false);
            }

            //COVER
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, so a bad path or unreadable file
                // throws inside this try and not later, and the file is not kept open afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(CoverPath, UriKind.RelativeOrAbsolute);
                image.EndInit();
                coverImage.Source = image;
                coverImage.Stretch = Stretch.Uniform;
                DropShadowEffect myDropShadowEffect = new DropShadowEffect();
                Color myShadowColor;
                myShadowColor = new Color();
                myShadowColor.R = 128;
                myShadowColor.G = 128;
                myShadowColor.B = 128;
                myDropShadowEffect.Color = myShadowColor;
                myDropShadowEffect.Direction = 310;
                myDropShadowEffect.ShadowDepth = 2;
                myDropShadowEffect.BlurRadius = 3;
                coverImage.Effect = myDropShadowEffect;
            }
            catch (Exception)
            {
                // Any failure, including a malformed URI, clears the path so the caller receives
                // no cover rather than a broken one.
                CoverPath = "";
            }
            
        }

        private void ControlsEnabler(bool IsEnable)
        {
            yearTB.IsEnabled = IsEnable;
            titleTB.IsEnabled = IsEnable;
            actorsTB.IsEnabled = IsEnable;
            composerTB.IsEnabled = IsEnable;
            commentsTB.IsEnabled = IsEnable;
        }

        private void idv3Cb_Checked(object sender, RoutedEventArgs e)
        {
            ControlsEnabler(false);
        }

        private void idv3Cb_Unchecked(object sender, RoutedEventArgs e)
        {
            ControlsEnabler(true);
        }

        private void CoverBt_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Kép Fájlok|*.jpg;*.png;*.bmp|Minden fájl (*.*)|*.*";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.Multiselect = false;

            Nullable<bool> result = openFileDialog1.ShowDialog();

            if (result == true)
            {
                CoverPath = openFileDialog1.FileName;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(openFileDialog1.FileName);
                image.EndInit();
                coverImage.Source = image;
            }
        }

        private void CoverRestoreBt_Click(object sender, RoutedEventArgs e)
        {
            CoverPath = "";

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/pictureNo.png");
            image.EndInit();
            
            coverImage.Source = image;
        }

        private static string EscapeArgument(string value)
        {
            // Each run of backslashes before a quote is doubled, and the quote gets its own
            // backslash, so a\"b becomes a\\\"b and say "hi" becomes say \"hi\".
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they cannot escape the closing quote added
            // around the value: C:\dir\ becomes C:\dir\\. Together the two passes follow the usual
            // Windows command-line rules for a quoted argument.
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Grows in the fixed order title, artist, composer, comment, date, and empty boxes add
            // nothing: with title Alpha and year 2001 the result is -metadata title="Alpha"
            // -metadata date="2001" with a trailing space.
            string MetaData = "";

            if (titleTB.Text != "")
            {
                MetaData = MetaData+ "-metadata title=" + macska + EscapeArgument(titleTB.Text) + macska+" ";
            }

            if (actorsTB.Text != "")
            {
                MetaData = MetaData + "-metadata artist=" + macska + EscapeArgument(actorsTB.Text) + macska + " ";
            } 

            if (composerTB.Text != "")
            {
                MetaData = MetaData + "-metadata composer=" + macska + EscapeArgument(composerTB.Text) + macska + " ";
            }

            if (commentsTB.Text != "")
            {
                MetaData = MetaData + "-metadata comment=" + macska + EscapeArgument(commentsTB.Text) + macska + " ";
            }

            if (yearTB.Text != "")
            {
                MetaData = MetaData + "-metadata date=" + macska + EscapeArgument(yearTB.Text) + macska + " ";
            }

            // Raised even when every box is empty, and then it passes an empty string; the form
            // closes only after the handler returns.
            MetaDataAvailable(MetaData, CoverPath,ID);
            metafrm.Close();
        }

        /// <summary>
        /// Closes without raising MetaDataAvailable, so the caller gets no result, the same as
        /// button2_Click.
        /// </summary>
        private void button2_Click_1(object sender, RoutedEventArgs e)
        {
            metafrm.Close();
        }
    }
}
