using System.Windows;
using System.Windows.Controls;

namespace JalsaNia.Forms
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : System.Windows.Window
    {
        /// <summary>
        /// The constructor only loads the XAML layout and sets no other state.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
