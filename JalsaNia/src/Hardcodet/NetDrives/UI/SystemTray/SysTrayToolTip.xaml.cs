using System.Windows.Controls;

namespace Hardcodet.NetDrives.UI.SystemTray
{
    /// <summary>
    /// Interaction logic for SysTrayToolTip.xaml
    /// </summary>
    public partial class SysTrayToolTip : UserControl
    {
        /// <summary>
        /// Tooltip shown for the tray icon; its content is defined in the XAML.
        /// </summary>
        public SysTrayToolTip()
        {
            InitializeComponent();
        }
    }
}
