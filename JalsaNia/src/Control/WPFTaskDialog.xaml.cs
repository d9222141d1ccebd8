/*
 * Builds a WPF dialog in task-dialog style, showing a title, a main instruction, content text, an
 * optional header icon with a themed background, and a details area that a toggle button opens and
 * closes. Every constructor calls Init first, which wires the button handlers and collapses the
 * details text, progress bar and percent label, and then fills in the texts and icon.
 * ExpandHeight, saved in Init, is the state that the details toggle later uses to restore the
 * details text and grow the window. When the details button loads, it sets its label and, if
 * AutoShowDetails is set, opens the details at once. The custom and cancel buttons close the
 * window according to AutoClose and CancelBt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace JalsaNia.Control
{
    /// <summary>
    /// Interaction logic for WPFTaskDialog.xaml
    /// </summary>
    public partial class WPFTaskDialog : Window
    {
        /// <summary>
        /// Height of the details text as laid out in XAML. Init captures it before zeroing that
        /// height, and the toggle uses it to reopen the text and add to the window height.
        /// </summary>
        double ExpandHeight;
        /// <summary>
        /// Read only in ShowDetailsButton_Loaded, so it must be set before the dialog is shown to
        /// have any effect.
        /// </summary>
        public bool AutoShowDetails;
        /// <summary>
        /// Must run before any named control is touched, because InitializeComponent creates them,
        /// which is why each constructor calls it first. On return the progress bar, both custom
        /// buttons, percent label and details text are hidden with zero height, and the cancel
        /// button is visible.
        /// </summary>
        public void Init()
        {
            InitializeComponent();
            ProgressBar.Visibility = System.Windows.Visibility.Hidden;
            cancelButton.Visibility = System.Windows.Visibility.Visible;
            // Both custom buttons share one handler, so they behave alike and close the window
            // only when AutoClose is true.
            cancelButton.Click += new RoutedEventHandler(close_Click);
            CustomButton1.Click += new RoutedEventHandler(button3_Click);
            CustomButton2.Click += new RoutedEventHandler(button3_Click);
            ContentExpandedInfo.Visibility = Visibility.Hidden;
            this.Height = this.ActualHeight - ContentExpandedInfo.Height;
            // Init runs before any constructor sets the details text, so this tests the text from
            // XAML. When it is empty the details button is hidden, and only the five-argument
            // constructor with non-empty expandedInfo shows it again.
            if (ContentExpandedInfo.Text == "")
            {
                //输出详细Button调为隐藏
                 ShowDetailsButton.Visibility = Visibility.Hidden;
            }
            // The progress bar was hidden a few lines above, so this branch always runs here.
            if (ProgressBar.Visibility == System.Windows.Visibility.Hidden)
            {
                this.Height = this.ActualHeight - ProgressBar.ActualHeight;
            }
            // Has to be read before the next lines zero the height, otherwise expanding would
            // restore a height of 0.
            ExpandHeight = ContentExpandedInfo.Height;
            ProgressBar.Height = 0;
            ContentExpandedInfo.Height = 0;//折叠输出详细text
            ContentExpandedInfo.Visibility = Visibility.Hidden;
            this.Height = this.ActualHeight - ContentExpandedInfo.ActualHeight;

            CustomButton1.Visibility = Visibility.Hidden;
            CustomButton2.Visibility = Visibility.Hidden;
            percentLabel.Visibility = Visibility.Hidden;
            percentLabel.Height = 0;
            // Before the first layout ActualHeight is 0, so the heights set above are no size at
            // all: the window sizes itself to what stays shown.
            SizeToContent = SizeToContent.Height;
       }

        /// <summary>
        /// Checked by button3_Click when either custom button is clicked; false keeps the window
        /// open.
        /// </summary>
        public bool AutoClose = true;//自动动关闭

        /// <summary>
        /// 是否有取消按键
        /// <remarks>canceBt为true时有取消键,为false时无取消键</remarks>
        /// </summary>
        public bool CancelBt=true;

        /// <summary>
        /// Labels written into the TextBlock inside the details toggle button. ShowDetails is read
        /// when the button loads and on each collapse, HideDetails on each expand, so changes made
        /// before showing apply from the start.
        /// </summary>
        public string ShowDetails = "Show Details";
        public string HideDetails = "Hide Details";


        /// <summary>
        /// 带有两个参数的构造函数
        /// </summary>
        /// <param name="title">MessageBox的标题</param>
        /// <param name="instruction">要提示显示的内容(指令,显示在textbox中)</param>
        public WPFTaskDialog(string title, string instruction)
        {
            Init();
            this.Title = title;
            MainInstruction.Text = instruction;
        }
        
        /// <summary>
        /// 带有三个参数的构造函数
        /// </summary>
        /// <param name="title">MessageBox的标题</param>
        /// <param name="instruction">要提示显示的内容(指令,显示在textbox中)</param>
        /// <param name="content">要显示的内容</param>
        public WPFTaskDialog(string title, string instruction, string content)
        {
            Init();
            this.Title = title;
            MainInstruction.Text = instruction;
            ContentText.Text = content;
        }

        /// <summary>
        /// 带有四个参数的构造函数
        /// </summary>
        /// <param name="title">MessageBox的标题</param>
        /// <param name="instruction">要提示显示的内容(指令,显示在textbox中)</param>
        /// <param name="content">要显示的内容</param>
        /// <param name="headicon">要显示在MessageBox中的图标</param>
        public WPFTaskDialog(string title, string instruction, string content, Icons headicon)
        {
            Init();
            this.Title = title;
            MainInstruction.Text = instruction;
            ContentText.Text = content;
            // Besides the image, MainImage may also change the header panel background and the
            // instruction colour.
            MainImage(headicon);
        }
        /// <summary>
        /// 带有五个参数的构造函数
        /// </summary>
        /// <param name="title">MessageBox的标题</param>
        /// <param name="instruction">要提示显示的内容(指令,显示在textbox中)</param>
        /// <param name="content">要显示的内容</param>
        /// <param name="expandedInfo">详细错误信息</param>
        /// <param name="headicon">要显示在MessageBox中的图标</param>
        public WPFTaskDialog(string title, string instruction, string content,string expandedInfo,Icons headicon)
        {
            Init();
            this.Title = title;
            MainInstruction.Text = instruction;
            ContentText.Text = content;
            MainImage(headicon);

            // Null or empty expandedInfo leaves the details button as Init left it: hidden unless
            // the XAML text was non-empty.
            if (expandedInfo != null && expandedInfo != "")
            {
                ContentExpandedInfo.Text = expandedInfo;//"详细错误"窗口当中的内容
                ShowDetailsButton.Visibility = Visibility.Visible;//"详细错误"按钮可视化
            }
        }
        /// <summary>
        /// Selects the header image and background brush in MainImage; None sets no image and only
        /// colours the instruction text.
        /// </summary>
        public enum Icons
        {
            None,
            SecuritySuccess,
            SecurityWarning,
            SecurityError,
            SecurityShield,
            SecurityShieldBlue,
            SecurityShieldGray,
        }

        /// <summary>
        /// Selects the window icon in TitleImage; None matches no case and leaves the current icon.
        /// </summary>
        public enum TitleIcons
        {
            None,
            Warning,
            Info,
            Question,
        }

       

        //窗体图标设置
        public void TitleImage(TitleIcons image)
        {

            // Icons load as pack URIs from application resources under Control/TaskDialogImages.
            switch (image)
            {
                case TitleIcons.Warning :
                    Uri warn = new Uri("pack://application:,,,/Control/TaskDialogImages/warnMIcon.png");
                    this.Icon = BitmapFrame.Create(warn);
                    break;

                case TitleIcons.Info:
                    Uri info = new Uri("pack://application:,,,/Control/TaskDialogImages/infoMIcon.png");
                    this.Icon = BitmapFrame.Create(info);
                    break;

                case TitleIcons.Question:
                    Uri question = new Uri("pack://application:,,,/Control/TaskDialogImages/questionMIcon.png");
                    this.Icon = BitmapFrame.Create(question);
                    break;

            }
        }

        //MessageBox部分的图标设置
        #region
        public void MainImage(Icons image)
        {

            // Each case except None loads an image and takes the header background from a named
            // resource through FindResource, which throws if the key is not found. The three
            // shield cases share one image and differ only in background. Cases that set no
            // foreground keep the instruction's current colour.
            switch (image)
            {
                 case Icons.None:
                    MainInstruction.Foreground = Brushes.MediumBlue;
                    break;

                case Icons.SecuritySuccess:
                    BitmapImage bitmapOK = new BitmapImage();
                    bitmapOK.BeginInit();
                    // UriSource must be set between BeginInit and EndInit; the image is created at
                    // EndInit.
                    bitmapOK.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/okIcon.png");
                    bitmapOK.EndInit();
                    this.MainIcon.Source = bitmapOK;
                    this.stackPanel1.Background = (LinearGradientBrush)this.FindResource("OKBg");
                    break;

                case Icons.SecurityWarning :
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/warningIcon.png");
                    bitmap.EndInit();
                    this.MainIcon.Source = bitmap;
                    this.stackPanel1.Background = (LinearGradientBrush)this.FindResource("WarningBg");
                    this.MainInstruction.Foreground = Brushes.Black;
                    break;

                case Icons.SecurityError :
                    BitmapImage bitmapError = new BitmapImage();
                    bitmapError.BeginInit();
                    bitmapError.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/errorIcon.png");
                    bitmapError.EndInit();
                    this.MainIcon.Source = bitmapError;
                    this.stackPanel1.Background = (LinearGradientBrush)this.FindResource("ErrorBg");
                    break;

                case Icons.SecurityShield :
                    BitmapImage bitmapShield = new BitmapImage();
                    bitmapShield.BeginInit();
                    bitmapShield.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/shield-32.png");
                    bitmapShield.EndInit();
                    this.MainIcon.Source = bitmapShield;
                    this.stackPanel1.Background = Brushes.White;
                    this.MainInstruction.Foreground = Brushes.MediumBlue;
                    break;

                case Icons.SecurityShieldBlue :
                    BitmapImage bitmapShieldBlue = new BitmapImage();
                    bitmapShieldBlue.BeginInit();
                    bitmapShieldBlue.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/shield-32.png");
                    bitmapShieldBlue.EndInit();
                    this.MainIcon.Source = bitmapShieldBlue;
                    this.stackPanel1.Background = (LinearGradientBrush)this.FindResource("BlueBg");
                    break;
                
                case Icons.SecurityShieldGray :
                    BitmapImage bitmapShieldGray = new BitmapImage();
                    bitmapShieldGray.BeginInit();
                    bitmapShieldGray.UriSource = new Uri("pack://application:,,,/Control/TaskDialogImages/shield-32.png");
                    bitmapShieldGray.EndInit();
                    this.MainIcon.Source = bitmapShieldGray;
                    this.stackPanel1.Background = (LinearGradientBrush)this.FindResource("GrayBg");
                    break;
            }
        }

        #endregion

        //自定义button单击事件,关闭窗口
        public void button3_Click(object sender, RoutedEventArgs e)
        {
            if (AutoClose)
            {
                this.Close();
            }
        }
        //取消键
        public void close_Click(object sender, RoutedEventArgs e)
        {
            // With CancelBt false the cancel button stays visible but its click does nothing.
            if (CancelBt)
            {
                this.Close();
            }
        }


        private void ShowDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            // The label is a TextBlock inside the toggle button's template, found by a depth-first
            // search of the visual tree. It exists only once the template is applied, which is why
            // the Loaded handler also goes through this search.
            ToggleButton myButton = sender as ToggleButton;
            TextBlock myTextBlock = FindVisualChild<TextBlock>(myButton);

            // IsChecked is a nullable bool, so comparing with true treats the indeterminate null
            // state as collapsed.
            if (ShowDetailsButton.IsChecked == true)
            {//输出详细
                ContentExpandedInfo.Height = ExpandHeight;
                ContentExpandedInfo.Visibility = Visibility.Visible;
                // The window grows by the saved details height. For example, ActualHeight 200 with
                // ExpandHeight 120 sets Height to 320.
                this.Height = this.ActualHeight + ExpandHeight ;
                // Counts only when other code has made the progress bar visible, since Init hides
                // it. The bar and percent label then get 15 each, and Height is recomputed from
                // ActualHeight, replacing the value just set: 200 + 120 + 15 = 335.
                if (ProgressBar.Visibility == Visibility.Visible)
                {
                    ProgressBar.Height = 15;
                    percentLabel.Visibility = Visibility.Visible;
                    percentLabel.Height = 15;
                    this.Height = this.ActualHeight + ExpandHeight + ProgressBar.Height;
                }
                myTextBlock.Text = HideDetails;
                    
                
            }
            else
            {//折叠详细
                // Zeroing Height does not change ActualHeight until the next layout pass, so the
                // subtractions below still use the expanded size of the details text.
                ContentExpandedInfo.Height = 0;
                ContentExpandedInfo.Visibility = Visibility.Hidden;

                if (ProgressBar.Visibility == Visibility.Visible)
                {
                    // The progress bar height is read here before the next lines zero it. For
                    // example, a window of 335 with details 120 and bar 15 goes back to 200.
                    this.Height = this.ActualHeight - ContentExpandedInfo.ActualHeight-ProgressBar.Height;
                    percentLabel.Visibility = Visibility.Hidden;
                    ProgressBar.Height = 0;
                    percentLabel.Height = 0;
                }
                else
                {
                    this.Height = this.ActualHeight - ContentExpandedInfo.ActualHeight;
                }
                myTextBlock.Text = ShowDetails;
                
            }
        }


        //查找元素方法（父对象）
        private static childItem FindVisualChild<childItem>(DependencyObject obj)
        where childItem : DependencyObject
        {
            // Depth-first, pre-order search: each child is tested before its descendants, and the
            // first match in child order is returned. When nothing matches, the search returns
            // null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the initial label. For AutoShowDetails it checks the button and calls the click
        /// handler directly, because setting IsChecked in code does not raise Click.
        /// </summary>
        private void ShowDetailsButton_Loaded(object sender, RoutedEventArgs e)
        {
            ToggleButton myButton = sender as ToggleButton;
            TextBlock myTextBlock = FindVisualChild<TextBlock>(myButton);
            myTextBlock.Text = ShowDetails;
            if (AutoShowDetails)
            {
                ShowDetailsButton.IsChecked = true;  
                ShowDetailsButton_Click(sender,e);
            }
        }

        private void MoreLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)

        {
            // Passes the hyperlink's target URI as a string to Process.Start, the same as
            // ContentLink_RequestNavigate.
            Process.Start(e.Uri.ToString());
        }

        private void ContentLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The int cast truncates, so a value of 42.9 shows as "42%".
            percentLabel.Content = (int)ProgressBar.Value+"%";
        }


    }
}
