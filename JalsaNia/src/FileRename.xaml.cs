using System.Windows;

namespace JalsaNia
{
    /// <summary>
    /// Asks for a new output name; TextAvailable hands it to the caller when OK is pressed.
    /// </summary>
    public partial class FileRename : Window
    {
        public delegate void TextAvailableEventHandler(string T);

        public event TextAvailableEventHandler TextAvailable;

        public FileRename(string name)
        {
            InitializeComponent();
            NameTextBox.Text = name;
            NameTextBox.SelectAll();
            NameTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (TextAvailable != null)
            {
                TextAvailable(NameTextBox.Text);
            }
            Close();
        }
    }
}
