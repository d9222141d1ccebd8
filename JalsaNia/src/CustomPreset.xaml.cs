/*
 * A dialog window whose two buttons both simply close it, with no result passed back.
 */
using System.Windows;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for CustomPreset.xaml
    /// </summary>
    public partial class CustomPreset : System.Windows.Window
    {
        static string RootPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);   
        /// <summary>
        /// Settings.ini is looked up in the folder holding the running assembly, not in the working
        /// directory.
        /// </summary>
        Ini.IniFile ini1 = new Ini.IniFile(RootPath + "\\Settings.ini");
        public CustomPreset()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
