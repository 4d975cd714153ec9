/*
 * A plain about dialog; its close button's handler just closes the window, and nothing else runs.
 */
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowAbout.xaml 的互動邏輯
    /// </summary>
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
