/*
 * Hosts a MainControl in a window that can hide to the system tray. A static tray icon is set up
 * in the constructor; minimizing hides the window and shows the icon when Settings.ini has
 * SMTaskbar set to "true", and double-clicking the icon restores the window. AddControl must be
 * called to place the control in the grid and pass it the taskbar progress bar.
 */
using System;
using System.Windows;
using System.Security;
using System.Reflection;
using System.Windows.Shell;

namespace JalsaNia
{
    public partial class NormalWindow : Window
    {
        /// <summary>
        /// The folder of the executing assembly, so Settings.ini is found next to the program
        /// whatever the working directory is.
        /// </summary>
        private static string RootPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");
        /// <summary>
        /// Static, so every NormalWindow shares one tray icon.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon ni = new System.Windows.Forms.NotifyIcon();
        MainControl userctrl = new MainControl();

        public NormalWindow()
        {
            InitializeComponent();

            var iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/JalsaNia;component/ViennaIcon.ico")).Stream;
            ni.Icon = new System.Drawing.Icon(iconStream);
            ni.Visible = false;

            ni.DoubleClick += (sender, args) => {
                Show();
                WindowState = System.Windows.WindowState.Normal;
                ni.Visible = false;
                if (Application.Current.Properties["Arguments"] == "/StartMinimized")
                {
                    WindowState = System.Windows.WindowState.Minimized;
                }
            };

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Indexing with [0] throws if the assembly has no AssemblyTitleAttribute.
            var titleAtt = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0] as AssemblyTitleAttribute;
            this.Title = titleAtt.Title;
        }

        protected override void OnStateChanged(System.EventArgs e)
        {
            // With the setting "true" a minimized window goes to the tray. StateChanged listeners
            // get the event either way.
            if (ini.IniReadValue("Settings", "SMTaskbar") == "true")
            {
                if (WindowState == WindowState.Minimized)
                {
                    ni.Visible = true;
                    Hide();
                }
            }
            base.OnStateChanged(e);

        }

        private void NormalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Lets the hosted control run its own closing logic before the window closes.
            userctrl.ClosingWindow();

        }

        public void AddControl()
        {
            // The negative top margin shifts the control up by 22 units.
            userctrl.Margin = new Thickness(0, -22, 0, 0);
            this.MainGridNormal.Children.Add(userctrl);
            userctrl.TaskBarItems = TaskbarProgressBar;
        }
    }
}
