using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowMessageDialog.xaml 的互動邏輯
    /// </summary>
    public partial class WindowMessageDialog : Window
    {
        /// <summary>
        /// A question offers Yes (DialogResult true) and No (false); any other message offers OK.
        /// </summary>
        public WindowMessageDialog(string message, bool isQuestion)
        {
            InitializeComponent();

            this.textBlock_Message.Text = message;

            if (isQuestion)
            {
                this.Btn_OK.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Btn_Yes.Visibility = Visibility.Collapsed;
                this.Btn_No.Visibility = Visibility.Collapsed;
            }
        }

        private void Btn_Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Btn_No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
