/*
 * Pop-up window around a slider that pushes each slider change to ValueAvailable subscribers,
 * resets to zero on double-click and closes itself once focus moves elsewhere.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalsaNia.Forms
{
    /// <summary>
    /// Interaction logic for BrightnessWindow.xaml
    /// </summary>
    public partial class BrightnessWindow : Window
    {
        public delegate void IntAvailableEventHandler(double V);

        public event IntAvailableEventHandler ValueAvailable;

        public BrightnessWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Close();
        }

        private void brightnessVal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Copying the event to a local keeps it from becoming null between the check and the
            // call; the field check covers events raised before the slider is wired.
            IntAvailableEventHandler handler = ValueAvailable;
            if (brightnessVal != null && handler != null)
            {
                handler(brightnessVal.Value);
            }
        }

        private void brightnessVal_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The reset raises ValueChanged, so subscribers also receive zero.
            brightnessVal.Value = 0d;
        }
    }
}
