/*
 * A settings window for updates: it loads version details from an RTF file into a rich text box,
 * shows the progress bar value as a percentage label, and keeps an auto-update checkbox in step
 * with the UpdateInterval value in the Updates section of Settings.ini, found in the folder of the
 * executing assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Windows.Documents;

namespace JalsaNia.Forms
{
    public partial class Updater : Window
    {
        string temp = Path.GetTempPath();

        /// <summary>
        /// Static so that the ini field below can use it in its initializer, which runs before the
        /// constructor.
        /// </summary>
        private static string RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");

        public Updater()
        {
            InitializeComponent();
            // Any stored value other than "0" counts as enabled, so a missing or custom interval
            // also checks the box.
            if (ini.IniReadValue("Updates", "UpdateInterval")=="0")
            {
              autoUpdChk.IsChecked = false;
            }
            else
            {
              autoUpdChk.IsChecked = true;
            }
        }

        private void cancelbt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// FileInfo.Length throws if the file does not exist, so the path must point to an existing
        /// file; an empty file leaves the current document unchanged.
        /// </summary>
        public void VersionsRTFText(string text)
        {
            FileInfo fi = new FileInfo(text);

            if (fi.Length > 0)
            {
                // The range spans the whole document, so Load replaces any earlier content instead
                // of appending.
                TextRange tr1 = new TextRange(VersionDetails.Document.ContentStart, VersionDetails.Document.ContentEnd);
                // The file is closed even when it is no valid RTF.
                using (FileStream fs = new FileStream(text, FileMode.OpenOrCreate))
                {
                    tr1.Load(fs, DataFormats.Rtf);
                }
            }
        }

        private void UpdateProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The raw double is printed unrounded, so a value of 42.5 shows as "42.5%".
            this.label1.Content = this.UpdateProgressBar.Value.ToString() + "%";
        }

        private void autoUpdChk_Checked(object sender, RoutedEventArgs e)
        {
            // Checking stores an interval of "3", and unchecking stores "0"; the constructor reads
            // "0" back as disabled.
            ini.IniWriteValue("Updates", "UpdateInterval", "3");
        }

        private void autoUpdChk_Unchecked(object sender, RoutedEventArgs e)
        {
            ini.IniWriteValue("Updates", "UpdateInterval", "0");
        }
    }
}
