using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowRemoteMonitor.xaml 的互動邏輯
    /// </summary>
    public partial class WindowRemoteMonitor : Window
    {
        // Set by a change the user makes on the page, so that Apply writes back nothing else.
        private bool isChanged = false;

        public WindowRemoteMonitor()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        public void SetControlItem()
        {
            this.textBox_IP.Text = SettingLog.IP;
            this.textBox_Port.Text = SettingLog.Port.ToString();
            this.textBox_UserName.Text = SettingLog.UserName;
            this.passwordBox_Password.Password = SettingLog.Password;
            this.textBox_Platform.Text = SettingLog.Platform;
            this.textBox_Group.Text = SettingLog.Group;
            this.checkBox_Connect.IsChecked = SettingLog.isConnect;

            isChanged = false;
        }

        /// <summary>
        /// Writes the page back to SettingLog when it was changed since SetControlItem. A port that
        /// is not a number keeps the old one.
        /// </summary>
        public void Apply()
        {
            if (isChanged == false)
            {
                return;
            }

            SettingLog.IP = this.textBox_IP.Text;
            SettingLog.UserName = this.textBox_UserName.Text;
            SettingLog.Password = this.passwordBox_Password.Password;
            SettingLog.Platform = this.textBox_Platform.Text;
            SettingLog.Group = this.textBox_Group.Text;
            SettingLog.isConnect = this.checkBox_Connect.IsChecked == true;

            int port;
            if (int.TryParse(this.textBox_Port.Text, out port))
            {
                SettingLog.Port = port;
            }

            isChanged = false;
        }

        private void Item_Changed(object sender, RoutedEventArgs e)
        {
            // Only a change made while the page is shown counts; filling the controls does not.
            if (this.IsVisible)
            {
                isChanged = true;
            }
        }
    }
}
