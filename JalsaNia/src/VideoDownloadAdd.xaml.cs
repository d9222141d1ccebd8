/*
 * Code-behind in which checking the predefined-option checkbox disables the listdown element and
 * unchecking it enables it again; the radio-item click handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace JalsaNia
{
    /// <summary>
    /// Логика взаимодействия для VideoDownloadAdd.xaml
    /// </summary>
    public partial class VideoDownloadAdd
    {
        public VideoDownloadAdd()
        {
            InitializeComponent();
        }

        private void PredefCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // The null check skips the change while listdown is still unassigned, such as for an
            // event raised during InitializeComponent.
            if (listdown != null) listdown.IsEnabled = true;
        }

        private void PredefCb_Checked(object sender, RoutedEventArgs e)
        {
            if (listdown != null) listdown.IsEnabled = false;
        }

        private void ItemRadioClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
