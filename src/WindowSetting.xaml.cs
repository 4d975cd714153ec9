using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowSetting.xaml 的互動邏輯
    /// </summary>
    public partial class WindowSetting : Window
    {
        public WindowSetting()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Fills the controls from SettingLog. Nothing is pending afterwards.
        /// </summary>
        public void SetControlItem()
        {
            this.comboBox_Selec_Lang.SelectedIndex = SettingLog.Language == "ja-JP" ? 1 : 0;
            this.checkBox_CheckStatus.IsChecked = SettingLog.isCheckStatus;
            this.textBox_CheckStatusTime.Text = SettingLog.CheckStatusTime.ToString();
            this.checkBox_AutoSave.IsChecked = SettingLog.isAutoSave;
            this.textBox_LogPath.Text = SettingLog.LogPath;

            this.btn_Apply.IsEnabled = false;
        }

        /// <summary>
        /// With nothing pending every value is accepted. Otherwise the hours must be a whole number
        /// of 1 or more and the log path must not be empty; the user is told which is wrong.
        /// </summary>
        public bool CheckItem()
        {
            if (this.btn_Apply.IsEnabled == false)
            {
                return true;
            }

            int hours;
            if (int.TryParse(this.textBox_CheckStatusTime.Text, out hours) == false || hours < 1)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The check status time must be a whole number of 1 or more.").ToString(), false);
                WMD.ShowDialog();
                return false;
            }

            if (this.textBox_LogPath.Text == "")
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The log path can not be empty.").ToString(), false);
                WMD.ShowDialog();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the pending changes to SettingLog, applies the language and restarts the
        /// check-status timer. Without pending changes it does nothing, so the saved settings are
        /// not overwritten by controls the user never touched. Values CheckItem would refuse keep
        /// the old ones.
        /// </summary>
        public void Apply()
        {
            if (this.btn_Apply.IsEnabled == false)
            {
                return;
            }

            SettingLog.isCheckStatus = this.checkBox_CheckStatus.IsChecked == true;
            SettingLog.isAutoSave = this.checkBox_AutoSave.IsChecked == true;

            int hours;
            if (int.TryParse(this.textBox_CheckStatusTime.Text, out hours) && hours >= 1)
            {
                SettingLog.CheckStatusTime = hours;
            }

            if (this.textBox_LogPath.Text != "")
            {
                SettingLog.LogPath = this.textBox_LogPath.Text;
            }

            // Combo index 0 is English and 1 is Japanese.
            SettingLog.Language = this.comboBox_Selec_Lang.SelectedIndex == 1 ? "ja-JP" : "en-US";
            Properties.Settings.Default.DefaultCulture = new CultureInfo(SettingLog.Language);
            CulturesHelper ch = new CulturesHelper();

            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.StopCheckStatusTimer();
            if (SettingLog.isCheckStatus)
            {
                mainWindow.StartCheckStatusTimer();
            }

            this.btn_Apply.IsEnabled = false;
        }

        /// <summary>
        /// Appends a dated plain-text report of every drive found by the last scan to the file at
        /// path.
        /// </summary>
        public void SaveLog(string path)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "]");

            for (int i = 0; i < DriveInfoLog.TotDevCnt; i++)
            {
                int temperature = DriveInfoLog.Temperature[i];
                ulong erase = DriveInfoLog.AverageEraseCount[i];
                ulong pecycle = (ulong)DriveInfoLog.PECycle[i];

                // NVMe drives report Kelvin and keep their erase counts in the NVMe SMART log, as
                // the drive information page shows them.
                if (DriveInfoLog.busType[i] == (int)EUtility.BusType.BusTypeNVME)
                {
                    temperature = temperature - 273;
                    erase = NVME_SMART_LOG.AvgEraseCnt[i];
                    pecycle = NVME_SMART_LOG.PECycle[i];
                }

                sb.AppendLine("Disk " + DriveInfoLog.Phyno[i] + ": " + DriveInfoLog.ModelName[i]);
                sb.AppendLine("    Serial Number: " + DriveInfoLog.SerialNumber[i]);
                sb.AppendLine("    Firmware Version: " + DriveInfoLog.FirmwareVersion[i]);
                sb.AppendLine("    Capacity: " + Math.Round((double)DriveInfoLog.TotalCapacity[i] / 1024 / 1024 / 1024, 2) + "GB");
                sb.AppendLine("    Temperature: " + temperature + "°C");
                sb.AppendLine("    Power On Hours: " + DriveInfoLog.PowerOnHours[i]);
                sb.AppendLine("    Average Erase Count / PE Cycle: " + erase + " / " + pecycle);
                sb.AppendLine("    Health Status: " + HealthStatusText(HeathStatusLog.status[i]) + " (" + HeathStatusLog.percentage[i] + "%)");
                sb.AppendLine("    Lifetime: " + LifetimeStatusLog.percentage[i] + "%");
                sb.AppendLine("    Workload Today / Daily / Week / Total: " + SectorText(WorkloadStatusLog.Today[i]) + " / " + SectorText(WorkloadStatusLog.Daily[i]) + " / " + SectorText(WorkloadStatusLog.Week[i]) + " / " + SectorText(WorkloadStatusLog.Total[i]));
            }

            File.AppendAllText(path, sb.ToString());
        }

        // Health status codes of the drive library: 1 OK, 2 warning, 3 alert.
        private string HealthStatusText(int status)
        {
            if (status == 1)
            {
                return "Good";
            }
            else if (status == 2)
            {
                return "Warning";
            }
            else if (status == 3)
            {
                return "Alert";
            }
            return "Unknown";
        }

        // Sector counts of 512 bytes, in MB.
        private string SectorText(ulong sectors)
        {
            return Math.Round((double)sectors * 512 / 1024 / 1024, 2) + "MB";
        }

        private void Item_Changed(object sender, RoutedEventArgs e)
        {
            // Only a change made while the page is shown is pending; filling the controls is not.
            if (this.IsVisible)
            {
                this.btn_Apply.IsEnabled = true;
            }
        }

        private void btn_Apply_Click(object sender, RoutedEventArgs e)
        {
            if (CheckItem())
            {
                Apply();
            }
        }
    }
}
