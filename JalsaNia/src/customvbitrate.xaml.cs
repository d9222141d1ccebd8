/*
 * A WPF window that loads its XAML-defined controls when constructed and closes when button1 is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalsaNia
{
  public partial class CustomVbitrate : Window
  {
    public CustomVbitrate()
    {
      this.InitializeComponent();
    }

    private void button1_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
