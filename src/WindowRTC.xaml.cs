/*
 * Shows the RTC page for drive DriveInfoLog.CurrDev, with its disk number, model and the PC's
 * present time. The set-time button has MainWindow write the present time to that drive, then
 * refreshes the labels.
 */
using System;
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowRTC.xaml 的互動邏輯
    /// </summary>
    public partial class WindowRTC : Window
    {
        public WindowRTC()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        public void SetInfo()
        {
            this.label_DiskNumber_ModelName.Content = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
            // Shows the PC's clock at the moment of the call. The label does not tick; it changes
            // only when SetInfo runs again.
            this.label_PresentTime.Content = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// Sets the current drive's clock to the PC's present time.
        /// </summary>
        private void Btn_SetPresentTime_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).RTCSetPresentTime(DriveInfoLog.CurrDev);
            SetInfo();
        }
    }
}
