/*
 * Shows the Core Snapshot status of the drive at DriveInfoLog.CurrDev and decides which of its
 * backup and recovery controls are offered. SetInfo fills the header, model, mode and last backup
 * time from the shared tables. SetCoresnapshotButtonStatus turns the mode into the state of the
 * two buttons, so both methods need the tables refreshed first.
 */
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowCoreSnapshot.xaml 的互動邏輯
    /// </summary>
    public partial class WindowCoreSnapshot : Window
    {
        public WindowCoreSnapshot()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            // Places the window 190 units below the given top, at the given left.
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Fills the labels from the cached DriveInfoLog entry of the current drive. Mode codes: 0
        /// normal, 1 backup, 2 recovery. Any other code shows "Undefined".
        /// </summary>
        public void SetInfo()
        {
            int i = DriveInfoLog.CurrDev;

            // The header uses the same "Disk" resource and five-space layout as the workload
            // window, so both headers read alike.
            this.label_DiskNumber_ModelName.Content = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[i] + "     " + DriveInfoLog.ModelName[i];
            this.label_ModelName.Content = DriveInfoLog.ModelName[i];

            if (DriveInfoLog.CoresnapshotMode[i] == 0)
            {
                this.label_Status.Content = this.FindResource("Normal Mode").ToString();
            }
            else if (DriveInfoLog.CoresnapshotMode[i] == 1)
            {
                this.label_Status.Content = this.FindResource("Backup Mode").ToString();
            }
            else if (DriveInfoLog.CoresnapshotMode[i] == 2)
            {
                this.label_Status.Content = this.FindResource("Recovery Mode").ToString();
            }
            else
            {
                this.label_Status.Content = this.FindResource("Undefined").ToString();
            }

            this.label_Last_Backup_Time.Content = DriveInfoLog.LastBackupTime[i];
        }

        /// <summary>
        /// Backup is allowed in modes 0 and 2 and recovery only in mode 1. A drive without
        /// snapshot support shows neither button.
        /// </summary>
        public void SetCoresnapshotButtonStatus()
        {
            int devIndex = DriveInfoLog.CurrDev;
            int mode = DriveInfoLog.CoresnapshotMode[devIndex];

            if (DriveInfoLog.isCoresnapshotSupport[devIndex] == false)
            {
                this.Grid_Coresnapshot_DataBackup.Visibility = Visibility.Collapsed;
                this.Grid_Coresnapshot_DataRecovery.Visibility = Visibility.Collapsed;
                return;
            }

            this.Grid_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
            this.Grid_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;

            // For mode 2 the backup pair gets true and the recovery pair false, and mode 1 gives
            // the reverse. An undefined code such as 3 gives false to both while the panels stay
            // visible.
            WindowDiskUtil.SetButtonStatus(this.Btn_Coresnapshot_DataBackup, this.label_Coresnapshot_DataBackup, (mode == 0) || (mode == 2));
            WindowDiskUtil.SetButtonStatus(this.Btn_Coresnapshot_DataRecovery, this.label_Coresnapshot_DataRecovery, mode == 1);
        }
    }
}
