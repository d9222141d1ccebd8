using System.Windows;
using System.Diagnostics;
using System.Windows.Navigation;

namespace JalsaNia.Control
{
    /// <summary>
    /// Interaction logic for Update.xaml
    /// </summary>
    public partial class Update : Window
    {
        public Update()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Process.Start hands the link to the shell, which opens it with the default handler for
        /// its scheme.
        /// </summary>
        private void MoreLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts the web browser to the location found in 
            // the NavigateUri property of the Hyperlink class.
            Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Same as MoreLink; without this handler a Hyperlink inside a Window does not navigate
        /// anywhere.
        /// </summary>
        private void ContentLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts the web browser to the location found in 
            // the NavigateUri property of the Hyperlink class.
            Process.Start(e.Uri.ToString());
        }



    }

}
