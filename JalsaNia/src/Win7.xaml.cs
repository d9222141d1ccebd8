/*
 * Hosts MainControl inside a ribbon window and adds tray behaviour. When the Settings.ini value
 * SMTaskbar is "true", minimizing hides the window and shows a tray icon, and double-clicking that
 * icon brings the window back. The constructor loads the icon from a resource and sets the title.
 * AddControl places the control and hands it the taskbar progress item, and closing the window
 * forwards to MainControl.ClosingWindow.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Ribbon;
using Ini;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JalsaNia.Forms;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for Win7.xaml
    /// </summary>
    public partial class Win7 : RibbonWindow
    {
        private static String RootPath = System.IO.Path.GetDirectoryName(
        System.Reflection.Assembly.GetExecutingAssembly().Location);

        Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");
        /// <summary>
        /// Static, so one tray icon is shared by all Win7 windows; it stays hidden until a minimize
        /// hides the window.
        /// </summary>
        public static NotifyIcon ni = new NotifyIcon();
        MainControl userctrl = new MainControl();

        public Win7()
        {
            InitializeComponent();

            Stream resStream = System.Windows.Application.GetResourceStream(
           new Uri("pack://application:,,,/JalsaNia;component/ViennaIcon.ico")).Stream;

           ni.Icon = new Icon(resStream);
           ni.Visible = false;
           // Undoes what OnStateChanged did on minimize: it shows and restores the window and
           // hides the tray icon.
           ni.DoubleClick += delegate(object sender, EventArgs args)
           {
               this.Show();
               this.WindowState = System.Windows.WindowState.Normal;
               ni.Visible = false;
               if (System.Windows.Application.Current.Properties["Arguments"] == "/StartMinimized")
               {
                   WindowState = System.Windows.WindowState.Minimized;
               }
           };
           
           //context menu
           System.Windows.Controls.ContextMenu ctm = new System.Windows.Controls.ContextMenu();
           System.Windows.Controls.MenuItem OnExit = new System.Windows.Controls.MenuItem();
           OnExit.Header = "Kilépés";
           ctm.Items.Add(OnExit);

           //címsor feltöltése
           Assembly assembly = Assembly.GetExecutingAssembly();
           // Indexing with [0] requires the assembly to carry an AssemblyTitleAttribute; without
           // one the constructor throws.
           AssemblyTitleAttribute titleattribute =
               assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0] as
               AssemblyTitleAttribute;
           this.Title = titleattribute.Title; 

        }

        private void OnExit_Click(System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Hiding to the tray happens only when the SMTaskbar setting is "true"; StateChanged
        /// listeners get the event either way.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (ini.IniReadValue("Settings", "SMTaskbar") == "true")
            {
                if (WindowState == System.Windows.WindowState.Minimized)
                {
                    ni.Visible = true;
                    this.Hide();
                }
            }
            base.OnStateChanged(e);
        }

        public void AddControl()
        {
            MainGridWin7.Children.Add(userctrl);
            // Adds the same MainControl instance on every call, so it is meant to run once; a
            // second call would try to give a parent to an element that already has one.
            userctrl.TaskBarItems = TaskbarProgressBar;
        }

        #region Closeing event
        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The CancelEventArgs is not passed on, so MainControl's shutdown work runs but cannot
            // cancel the close.
            userctrl.ClosingWindow();
        }
        #endregion
    }
}
