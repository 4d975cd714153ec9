/*
 * Drives an SSD snapshot feature from a WPF window. It shows the current drive's cached snapshot
 * state, lets the user run backup, recovery and auto-recovery setup, and calls native functions in
 * SSDWidgetFunc.dll to do the work. Button handlers confirm with a dialog where needed, call
 * ProgressTimerStart to lock the main window's navigation and animate a spinner, then run
 * DoCoresnapshot on a thread-pool thread. GetResult turns each native return code into a message
 * and rereads drive status on failure. It restarts or shuts down the machine when the step
 * labelled "Data Backup " or "Data Recovery" succeeds, and marshals ShowResult onto the UI thread
 * to refresh labels and unlock the window. Per-drive state lives in the shared static DriveInfoLog
 * arrays, indexed by DriveInfoLog.CurrDev.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace SSDWidget
{
    /// <summary>
    /// WindowCoreSnapshotLite2.xaml 的互動邏輯
    /// </summary>
    public partial class WindowCoreSnapshotLite2 : Window
    {
        // Get backup time
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetBackupTime", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLGetBackupTime(int phyno, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] data);

        // SetBackupTime (512 buffer)
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "SetBackupTime")]
        public static extern int lpDLLSetBackupTime(int phyno, int mode, IntPtr pArray);

        // Get Coresnapshot status
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoresnapshotGetStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLCoresnapshotGetStatus(int phyno, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] data);

        // Check Coresanpshot is enable
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoresnapshotCheckBackupReady", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLCoresnapshotCheckBackupReady(int phyno);

        // Get Recovery Pending Mode Data Progess
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoresnapshotGetRecoveryProgress", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLCoresnapshotGetRecoveryProgress(int phyno, ref int cur_laa, ref int end_laa);

        // Coresanpshot Get Backup Info
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreSnapShot_GetBackupInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLCoreSnapShot_GetBackupInfo(int phyno, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] data);

        // Coresanpshot Backup
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreSnapShot_Backup")]
        public static extern int lpDLLCoreSnapShot_Backup(int phyno, IntPtr pArray);

        // Coresanpshot Recovery
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreSnapShot_Recovery")]
        public static extern int lpDLLCoreSnapShot_Recovery(int phyno);

        // Coresanpshot Security Erase
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreSnapShot_SecurityErase")]
        public static extern int lpDLLCoreSnapShot_SecurityErase(int phyno);

        // Coresanpshot Set Feature
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreSnapShot_SetFeature")]
        public static extern int lpDLLCoreSnapShot_SetFeature(int phyno, int code, int value);

        // Progress bar parameter
        readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Second timer, ticking every 1000 ms into timer_Tick2, polls the native recovery progress
        /// while the drive is in pending mode (3). The 150 ms dispatcherTimer only animates the
        /// spinner image.
        /// </summary>
        readonly DispatcherTimer dispatcherTimer2 = new DispatcherTimer();
        /// <summary>
        /// Frame number of the spinner image. timer_Tick cycles it from 1 to 6, and ShowResult
        /// resets it to 1 so the next run starts on the first frame.
        /// </summary>
        int count = 1;
        /// <summary>
        /// Current and end values of the pending-mode progress, filled by reference by
        /// CoresnapshotGetRecoveryProgress. Until the first native read overwrites them, cur is 0
        /// and end is 100.
        /// </summary>
        int backup_pending_progress_cur;
        int backup_pending_progress_end = 100;
        /// <summary>
        /// Mode selectors for DoCoresnapshot: 1 backup, 2 recovery, 3 security erase, 4 system
        /// ready, and 5 to 7 the three SetFeature settings. Any other value falls to its progress
        /// branch.
        /// </summary>
        const int DefCoresnapshotBackup = 1;
        const int DefCoresnapshotRecovery = 2;
        const int DefCoresnapshotSecurityErase = 3;
        const int DefCoresnapshotSystemReady = 4;
        const int DefCoresnapshotAutoRecoveryEnable = 5;
        const int DefCoresnapshotBootFailedCounts = 6;
        const int DefCoresnapshotBootFailedTimes = 7;
        /// <summary>
        /// Field-level return code, written by timer_Tick2. The other methods declare their own
        /// local ret, which hides this field.
        /// </summary>
        int ret = 0;
        /// <summary>
        /// Set only by SetInfo's pending branch and read by timer_Tick2.
        /// </summary>
        int backup_pending_phyno;
        int backup_pending_devindex;
        /// <summary>
        /// Test-kind codes. DefTrim and DefSecurityErase are compared in updateControl.
        /// DefSecurityErase has the same value (2) as DefCoresnapshotRecovery, so either name
        /// selects the same branch there and in SetButtonStatus.
        /// </summary>
        int DefExtendTest = 1;
        int DefSecurityErase = 2;
        int DefTrim = 3;
        int DefWriteProtect = 4;
        int DefShortTest = 0;
        /// <summary>
        /// Completion flag for the Progress loop, which keeps stepping while this is false;
        /// ShowResult sets it to true. It starts true, which makes updateControl show 100 and sends
        /// SetButtonStatus to its re-enable branch.
        /// </summary>
        bool isCSFinished = true;
        /// <summary>
        /// -1 marks an empty text box. text_BootFailedCounts and text_BootFailedTimes keep these
        /// values in step with the boxes, and Btn_Setup_Click validates them.
        /// </summary>
        int auto_recovery_count = -1;
        int auto_recovery_time = -1;

        /// <summary>
        /// Wires the 150 ms spinner timer and the 1 s pending poll without starting either. It then
        /// fills the auto-recovery boxes with 3 and 60 and selects the enable radio button.
        /// </summary>
        public WindowCoreSnapshotLite2()
        {
            InitializeComponent();
            dispatcherTimer.Tick += new EventHandler(timer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(150);

            dispatcherTimer2.Tick += new EventHandler(timer_Tick2);
            dispatcherTimer2.Interval = TimeSpan.FromMilliseconds(1000);

            textBox_BootFailedCounts.Text = "3";
            textBox_BootFailedTimes.Text = "60";
            radioButton_EnableAutoRecovery.IsChecked = true;
        }

        /// <summary>
        /// Fills the info labels from the DriveInfoLog arrays for DriveInfoLog.CurrDev and picks
        /// status texts by snapshot mode: 0 normal, 1 backup, 2 recovery, 3 pending, anything else
        /// undefined. It also has side effects: mode 2 with the reboot flag set starts an automatic
        /// backup, and mode 3 starts the pending timers.
        /// </summary>
        public void SetInfo()
        {
            // Joins the localized "Disk" resource, the physical drive number and the model name
            // into one spaced header line.
            string name = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];

            this.label_DiskNumber_ModelName.Content = name;

            int i = DriveInfoLog.CurrDev;

            this.label_ModelName.Content = DriveInfoLog.ModelName[i];

            // Status bytes equal to 1 mean on; any other value, including 0, shows the negative
            // text.
            this.label_SystemReadyStatus.Content = DriveInfoLog.CoresnapshotSystemReadyStatus[i] == 1 ? "Ready" : "Not Ready";

            this.label_AutoRecovery_Enabled.Content = DriveInfoLog.CoresnapshotAutoRecoveryStatus[i] == 1 ? "Enable" : "Disable";

            this.label_AutoRecovery_BootFailedCounts.Content = DriveInfoLog.CoresnapshotBootFailedCounts[i];

            this.label_AutoRecovery_BootFailedTimes.Content = DriveInfoLog.CoresnapshotBootFailedTimes[i];

            if (DriveInfoLog.CoresnapshotMode[i] == 0) // normal
            {
                this.label_Status.Content = this.FindResource("Normal Mode").ToString();
                this.label_Last_Backup_Time.Content = "Never Backup";
            }
            else if (DriveInfoLog.CoresnapshotMode[i] == 1) // backup
            {
                this.label_Status.Content = this.FindResource("Backup Mode").ToString();

                // A reboot flag of 1 means the drive is waiting for the next boot, so that notice
                // replaces the last backup time.
                if (DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[i] == 1)
                {
                    this.label_Last_Backup_Time.Content = "Ready for the next auto backup until the next boot.";
                }
                else
                {
                    this.label_Last_Backup_Time.Content = "Backup " + DriveInfoLog.LastBackupTime[i];
                }
            }
            else if (DriveInfoLog.CoresnapshotMode[i] == 2) // recoery
            {
                // In recovery mode with the reboot flag set, a backup starts right away without a
                // confirmation dialog. When SetInfo runs on the window's own thread,
                // Dispatcher.Invoke runs AutoBackup at once, before the labels below are set.
                if (DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[i] == 1)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(AutoBackup), "");
                }
                this.label_Status.Content = this.FindResource("Recovery Mode").ToString();

                this.label_Last_Backup_Time.Content = "Never Backup";
            }
            else if (DriveInfoLog.CoresnapshotMode[i] == 3)
            {
                // Pending mode captures the drive number and index so the 1-second poll keeps
                // querying and reloading the same drive even if the current selection changes.
                backup_pending_phyno = DriveInfoLog.Phyno[DriveInfoLog.CurrDev];
                backup_pending_devindex = DriveInfoLog.CurrDev;
                // One read of the native progress picks the text. With end 100, a cur of 0 or 100
                // asks for a power cycle, while a cur of 40 shows the wait text.
                lpDLLCoresnapshotGetRecoveryProgress(backup_pending_phyno, ref backup_pending_progress_cur, ref backup_pending_progress_end);

                if (backup_pending_progress_cur == backup_pending_progress_end)
                {
                    this.label_Status.Content = "Pending Mode. \nPlease do a power cycle on the SSD.";
                    this.label_Last_Backup_Time.Content = "Ready for the next auto backup until the next boot.";
                    // All three branches start the pending poll. RecoveryPendingTimerStart shows
                    // the progress visuals only in the in-between case.
                    RecoveryPendingTimerStart();
                }
                else if (backup_pending_progress_cur == 0)
                {
                    this.label_Status.Content = "Pending Mode. \nPlease do a power cycle on the SSD.";
                    this.label_Last_Backup_Time.Content = "Ready for the next auto backup until the next boot.";
                    RecoveryPendingTimerStart();
                }
                else
                {
                    this.label_Status.Content = "Pending Mode. \nPlease wait for a moment.";
                    this.label_Last_Backup_Time.Content = "Preparing for the next auto backup, please wait for a moment.";
                    RecoveryPendingTimerStart();
                }
            }
            else
            {
                // Mode values outside 0 to 3 set only the status label and leave the backup-time
                // label as it was.
                this.label_Status.Content = this.FindResource("Undefined").ToString();
            }
        }

        /// <summary>
        /// Places this window relative to a given top-left point.
        /// </summary>
        public void SetLocate(double top, double left)
        {
            // Both difference terms are zero, so Top becomes top + 190 and Left equals left. With
            // top 100 and left 50, the window lands at 290, 50.
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Sets IsEnabled on the main window's seven navigation buttons to mode, which locks
        /// navigation while a snapshot command runs. It casts Application.Current.MainWindow to
        /// MainWindow, so it expects that window type.
        /// </summary>
        private void EnDisableAllButton(bool mode)
        {
            if (mode)
            {
                ((MainWindow)Application.Current.MainWindow).Btn_Disk_Info.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_SMART.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_Test_Tool.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_Dynamic_Workload.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_Core_Analyzer.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_Remote_Monitor.IsEnabled = true;
                ((MainWindow)Application.Current.MainWindow).Btn_Setting.IsEnabled = true;
            }
            else
            {
                ((MainWindow)Application.Current.MainWindow).Btn_Disk_Info.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_SMART.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_Test_Tool.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_Dynamic_Workload.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_Core_Analyzer.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_Remote_Monitor.IsEnabled = false;
                ((MainWindow)Application.Current.MainWindow).Btn_Setting.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets the visibility, enabled state, default flag and label color of the backup, recovery
        /// and auto-recovery-disable controls from the cached support flag and mode of
        /// DriveInfoLog.CurrDev. Disabled buttons also get IsDefault true and a gray label; enabled
        /// ones get IsDefault false and the highlight color.
        /// </summary>
        public void SetCoresnapshotButtonStatus()
        {
            int devIndex = DriveInfoLog.CurrDev;
            bool isCoresnapshotSupport = DriveInfoLog.isCoresnapshotSupport[devIndex];
            int mode = DriveInfoLog.CoresnapshotMode[devIndex];

            // Without snapshot support, both groups collapse and both action buttons are hidden
            // and disabled. The auto-recovery controls keep their previous state.
            if (isCoresnapshotSupport == false)
            {
                this.Grid_Coresnapshot_DataBackup.Visibility = Visibility.Collapsed;
                this.Grid_Coresnapshot_DataRecovery.Visibility = Visibility.Collapsed;

                this.Btn_Coresnapshot_DataBackup.IsEnabled = false;
                this.Btn_Coresnapshot_DataBackup.IsDefault = true;
                this.Btn_Coresnapshot_DataBackup.Visibility = Visibility.Hidden;
                this.label_Coresnapshot_DataBackup.Visibility = Visibility.Hidden;
                this.label_Coresnapshot_DataBackup.Foreground = Brushes.Gray;

                this.Btn_Coresnapshot_DataRecovery.IsEnabled = false;
                this.Btn_Coresnapshot_DataRecovery.IsDefault = true;
                this.Btn_Coresnapshot_DataRecovery.Visibility = Visibility.Hidden;
                this.label_Coresnapshot_DataRecovery.Visibility = Visibility.Hidden;
                this.label_Coresnapshot_DataRecovery.Foreground = Brushes.Gray;
            }
            else
            {
                // With auto recovery already on, the disable button is offered and the count box
                // is swapped for its read-only label. The mode branches below can still override
                // the disable button.
                if (DriveInfoLog.CoresnapshotAutoRecoveryStatus[devIndex] == 1)
                {
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = true;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = false;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));

                    this.textBox_BootFailedCounts.IsEnabled = false;
                    this.textBox_BootFailedTimes.IsEnabled = false;
                    this.textBox_BootFailedCounts.Visibility = Visibility.Hidden;
                    this.label_AutoRecovery_BootFailedCounts.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = false;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = true;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Foreground = Brushes.Gray;

                    this.textBox_BootFailedCounts.IsEnabled = true;
                    this.textBox_BootFailedTimes.IsEnabled = true;
                    this.textBox_BootFailedCounts.Visibility = Visibility.Visible;
                    this.label_AutoRecovery_BootFailedCounts.Visibility = Visibility.Hidden;
                }

                // In the supported case the backup group is shown and the recovery group is
                // collapsed, whatever the mode.
                this.Grid_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                this.Grid_Coresnapshot_DataRecovery.Visibility = Visibility.Collapsed;

                if ((mode == 0) || (mode== 2))
                {
                    // 0: Normal Mode
                    // 1: Backup Mode
                    // 2: Recovery Mode
                    // 3: Pending State
                    // Can do Backup
                    this.Btn_Coresnapshot_DataBackup.IsEnabled = true;
                    this.Btn_Coresnapshot_DataBackup.IsDefault = false;
                    this.Btn_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));


                    this.Btn_Coresnapshot_DataRecovery.IsEnabled = false;
                    this.Btn_Coresnapshot_DataRecovery.IsDefault = true;
                    this.Btn_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Foreground = Brushes.Gray;

                    // The disable button is turned off here even when auto recovery is on,
                    // overriding the branch above.
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = false;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = true;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Foreground = Brushes.Gray;
                }
                else if (mode == 1)
                {
                    this.Btn_Coresnapshot_DataBackup.IsEnabled = false;
                    this.Btn_Coresnapshot_DataBackup.IsDefault = true;
                    this.Btn_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Foreground = Brushes.Gray;

                    this.Btn_Coresnapshot_DataRecovery.IsEnabled = true;
                    this.Btn_Coresnapshot_DataRecovery.IsDefault = false;
                    this.Btn_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));

                    // In backup mode the disable button depends on the reboot flag. While the
                    // drive waits for the next boot (1) the button is greyed out; otherwise it is
                    // offered.
                    if (DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[devIndex] == 1)
                    {
                        this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = false;
                        this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = true;
                        this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                        this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                        this.label_Coresnapshot_AutoRecoveryDisable.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = true;
                        this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = false;
                        this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                        this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                        this.label_Coresnapshot_AutoRecoveryDisable.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
                    }
                }
                else if (mode == 3)
                {
                    // Pending mode (3) greys out all three buttons. Mode values above 3 keep
                    // whatever the auto-recovery branch above set.
                    this.Btn_Coresnapshot_DataBackup.IsEnabled = false;
                    this.Btn_Coresnapshot_DataBackup.IsDefault = true;
                    this.Btn_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataBackup.Foreground = Brushes.Gray;

                    this.Btn_Coresnapshot_DataRecovery.IsEnabled = false;
                    this.Btn_Coresnapshot_DataRecovery.IsDefault = true;
                    this.Btn_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_DataRecovery.Foreground = Brushes.Gray;

                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsEnabled = false;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.IsDefault = true;
                    this.Btn_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Visibility = Visibility.Visible;
                    this.label_Coresnapshot_AutoRecoveryDisable.Foreground = Brushes.Gray;
                }
            }

            return;
        }

        /// <summary>
        /// Locks the main window's navigation, shows the spinner, starts its animation and marks
        /// DriveInfoLog.isTesting. ShowResult undoes each of these. Returns true in every case.
        /// </summary>
        private bool ProgressTimerStart()
        {
            EnDisableAllButton(false);
            this.image_Test_Progress.Visibility = Visibility.Visible;
            this.label_Test_Progress.Visibility = Visibility.Visible;
            dispatcherTimer.Start();
            DriveInfoLog.isTesting = true;

            return true;
        }

        /// <summary>
        /// Starts the 1 s poll and the spinner animation. The image, text and percent labels appear
        /// only while cur is strictly between 0 and end: 40 of 100 shows them, 0 or 100 does not.
        /// </summary>
        private bool RecoveryPendingTimerStart()
        {
            dispatcherTimer2.Start();
            if ((backup_pending_progress_cur != 0) && (backup_pending_progress_cur != backup_pending_progress_end))
            {
                this.image_Test_Progress.Visibility = Visibility.Visible;
                this.label_Test_Progress.Visibility = Visibility.Visible;
                this.label_Progress_Percent.Visibility = Visibility.Visible;
            }
            dispatcherTimer.Start();
            return true;
        }

        /// <summary>
        /// Stops both timers and hides the three progress visuals. It is public, so it can be
        /// called from outside the window.
        /// </summary>
        public bool RecoveryPendingTimerStop()
        {
            dispatcherTimer.Stop();
            dispatcherTimer2.Stop();
            this.image_Test_Progress.Visibility = Visibility.Hidden;
            this.label_Test_Progress.Visibility = Visibility.Hidden;
            this.label_Progress_Percent.Visibility = Visibility.Hidden;

            return true;
        }

        /// <summary>
        /// Advances the spinner one frame per 150 ms tick by loading progress1.png to progress6.png
        /// from the application's resources. After frame 6 it wraps back to 1.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri("pack://application:,,,/image/TestTool/progress" + count + ".png", UriKind.Absolute);
            image.EndInit();
            image_Test_Progress.Stretch = Stretch.Fill;
            image_Test_Progress.Source = image;

            if (count == 6) count = 1;
            else count++;
        }

        /// <summary>
        /// Runs one pending-mode poll per second for the drive captured by SetInfo. A non-zero
        /// native return stops polling. When cur reaches end and is not 0, it stops the timers,
        /// rereads the drive status into DriveInfoLog, and redraws the labels and buttons;
        /// otherwise it updates the percentage label.
        /// </summary>
        private void timer_Tick2(object sender, EventArgs e)
        {
            int devIndex = backup_pending_devindex;
            int phyno = backup_pending_phyno;

            // Updates the shared progress fields by reference. RecoveryPendingTimerStart and
            // SetInfo also read these fields.
            ret = lpDLLCoresnapshotGetRecoveryProgress(backup_pending_phyno, ref backup_pending_progress_cur, ref backup_pending_progress_end);
            if (ret != 0)
            {
                this.RecoveryPendingTimerStop();
                return;
            }

            // A cur of 0 counts as not started, so polling goes on even if end is also 0. A cur of
            // 100 with end 100, or any cur beyond end, finishes.
            if (((backup_pending_progress_cur != 0) && (backup_pending_progress_cur >= backup_pending_progress_end)))
            {
                // DispatcherTimer ticks on the UI thread, so the one-second pauses before and
                // after the status read run there.
                Thread.Sleep(1000);

                this.RecoveryPendingTimerStop();
                // If the cached mode has already left pending, nothing is reread and the labels
                // are not redrawn.
                if (DriveInfoLog.CoresnapshotMode[devIndex] != 3)
                {
                    this.RecoveryPendingTimerStop();
                    return;
                }

                // Layout of the status bytes read back: byte 0 mode, 1 abort error code, 2 system
                // ready, 3 auto recovery, 4 boot failed counts, 15 boot failed times, 16 reboot
                // flag.
                byte[] buf = new byte[20];
                this.GetCoresnapshotStatus(phyno, ref buf);
                DriveInfoLog.CoresnapshotMode[devIndex] = buf[0];
                DriveInfoLog.CoresnapshotAbortErrorCode[devIndex] = buf[1];

                DriveInfoLog.CoresnapshotSystemReadyStatus[devIndex] = buf[2];
                DriveInfoLog.CoresnapshotAutoRecoveryStatus[devIndex] = buf[3];
                DriveInfoLog.CoresnapshotBootFailedCounts[devIndex] = buf[4];
                // 5,6,7,8,9,10,11,12,13,14 Reserved
                DriveInfoLog.CoresnapshotBootFailedTimes[devIndex] = buf[15];
                DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[devIndex] = buf[16];

                Thread.Sleep(1000);

                // SetInfo runs before SetCoresnapshotButtonStatus. If the new mode is 3 again,
                // SetInfo restarts the pending timers.
                this.SetInfo();
                this.SetCoresnapshotButtonStatus();
            }
            else
            {
                ShowProgressPercent(this.backup_pending_progress_end, this.backup_pending_progress_cur);
            }
        }

        /// <summary>
        /// Toggles the backup and recovery buttons around a running command. While isCSFinished is
        /// false, it acts only when progress is 0, the first call: it disables both buttons and
        /// greys one label by mode. Once finished, it re-enables both buttons for a supported
        /// drive.
        /// </summary>
        private void SetButtonStatus(int progress, int mode)
        {
            if (isCSFinished == false)
            {
                if (progress != 0)
                {
                    return;
                }

                // Mode 1 greys the recovery label and mode 2 greys the backup label; the other
                // label keeps its color.
                if (mode == 1) //SSDBackup Recovery
                {
                    this.Btn_Coresnapshot_DataBackup.IsEnabled = false;
                    this.Btn_Coresnapshot_DataBackup.IsDefault = true;

                    this.Btn_Coresnapshot_DataRecovery.IsEnabled = false;
                    this.Btn_Coresnapshot_DataRecovery.IsDefault = true;

                    this.label_Coresnapshot_DataRecovery.Foreground = Brushes.Gray;
                }
                else if (mode == 2) //Coresnapshot Recovery
                {
                    this.Btn_Coresnapshot_DataBackup.IsEnabled = false;
                    this.Btn_Coresnapshot_DataBackup.IsDefault = true;

                    this.Btn_Coresnapshot_DataRecovery.IsEnabled = false;
                    this.Btn_Coresnapshot_DataRecovery.IsDefault = true;

                    this.label_Coresnapshot_DataBackup.Foreground = Brushes.Gray;
                }
            }
            else
            {
                // After completion, modes other than 1 and 2 leave the buttons unchanged.
                int devIndex = DriveInfoLog.CurrDev;
                bool isCoresnapshotSupport = DriveInfoLog.isCoresnapshotSupport[devIndex];

                if (mode == 1) //SSDBackup Recovery
                {
                    if (isCoresnapshotSupport)
                    {
                        this.Btn_Coresnapshot_DataBackup.IsEnabled = true;
                        this.Btn_Coresnapshot_DataBackup.IsDefault = false;

                        this.Btn_Coresnapshot_DataRecovery.IsEnabled = true;
                        this.Btn_Coresnapshot_DataRecovery.IsDefault = false;

                        this.label_Coresnapshot_DataBackup.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
                        this.label_Coresnapshot_DataRecovery.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
                    }
                }
                else if (mode == 2) //Coresnapshot Recovery
                {
                    if (isCoresnapshotSupport)
                    {
                        this.Btn_Coresnapshot_DataBackup.IsEnabled = true;
                        this.Btn_Coresnapshot_DataBackup.IsDefault = false;

                        this.Btn_Coresnapshot_DataRecovery.IsEnabled = true;
                        this.Btn_Coresnapshot_DataRecovery.IsDefault = false;

                        this.label_Coresnapshot_DataBackup.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
                        this.label_Coresnapshot_DataRecovery.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the progress bar, then the buttons. For trim, security erase, backup or recovery
        /// kinds, the bar shows progress while running and 100 once finished. For other kinds it
        /// maps selfstatus to (10 - selfstatus) * 10, so a status of 3 gives 70.
        /// </summary>
        private void updateControl(ProgressBar prgbar, int mode, int progress, int selfstatus, int selftestmode)
        {
            if ((selftestmode == DefTrim) || (selftestmode == DefSecurityErase) || (selftestmode == DefCoresnapshotBackup) || (selftestmode == DefCoresnapshotRecovery))
            {
                if (isCSFinished == false)
                {
                    prgbar.Value = progress;
                }
                else
                {
                    prgbar.Value = 100;
                }
            }
            else
            {
                prgbar.Value = (10 - selfstatus) * 10;
            }

            // selfstatus is passed as SetButtonStatus's progress argument, so the first call, with
            // status 0, disables the buttons.
            SetButtonStatus(selfstatus, selftestmode);
        }

        /// <summary>
        /// Drives PrgBar_SEU. With mode 0 it runs a background loop until isCSFinished turns true;
        /// any other mode makes one update. Each update goes through Dispatcher.Invoke because the
        /// bar belongs to the UI thread.
        /// </summary>
        private void Progress(int mode, int speed, int selfstatus, int selftestmode)
        {
            int progress = 0;

            if (mode == 0)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // The first update, with status 0, triggers SetButtonStatus's disabling step;
                    // later updates use status 1.
                    selfstatus = 0;
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ProgressBar, int, int, int, int>(updateControl), PrgBar_SEU, mode, progress, selfstatus, selftestmode);

                    selfstatus = 1;
                    int i = 0;

                    while (isCSFinished == false)
                    {
                        // Progress climbs by 1 per pass and stops at 90, leaving the final step to
                        // completion. After 95 passes it still reads 90.
                        progress++;
                        if (progress >= 90)
                        {
                            progress = 90;
                        }

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ProgressBar, int, int, int, int>(updateControl), PrgBar_SEU, mode, progress, selfstatus, selftestmode);
                        // Waits speed / 1000 whole seconds between steps and checks the flag each
                        // second. A speed of 5000 waits up to 5 s, while a speed under 1000 gives
                        // no wait.
                        for (i = 0; i < (speed / 1000); ++i)
                        {
                            Thread.Sleep(1000);
                            if (isCSFinished == true)
                            {
                                break;
                            }
                        }
                    }

                    // Final update with 100, sent once the loop sees the flag.
                    progress = 100;
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ProgressBar, int, int, int, int>(updateControl), PrgBar_SEU, mode, progress, selfstatus, selftestmode);
                });
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ProgressBar, int, int, int, int>(updateControl), PrgBar_SEU, mode, progress, selfstatus, selftestmode);
            }
        }

        /// <summary>
        /// Builds a 512-byte time buffer and hands it to the native SetBackupTime with the given
        /// mode. Returns 0 on native success and 1 for any other native code.
        /// </summary>
        public int SSDBackup(int phyno, int mode)
        {
            int ret = 0;
            //Buffer data format is defined by each customer
            byte[] data = new byte[512];
            // Bytes 0 to 5 hold second, minute, hour, day, month and year minus 2000, one byte
            // each; byte 510 is set to 196.
            data[5] = (byte)(DateTime.Now.Year - 2000);
            data[4] = (byte)(DateTime.Now.Month);
            data[3] = (byte)(DateTime.Now.Day);
            data[2] = (byte)(DateTime.Now.Hour);
            data[1] = (byte)(DateTime.Now.Minute);
            data[0] = (byte)(DateTime.Now.Second);
            data[510] = 196;

            // Checksum byte. The loop adds every byte while byte 511 is still 0, then stores the
            // two's complement of the sum, so all 512 bytes add to 0 modulo 256. If the sum is
            // 286, (byte)(~286 + 1) is 226, and 286 + 226 = 512.
            for (int i = 0; i < 512; ++i)
            {
                ret += data[i];
                if (i == 511)
                {
                    data[511] = (byte)(~ret + 1);
                }
            }

            // The buffer is copied to unmanaged memory for the native call and freed as soon as
            // the call returns, so the pointer is valid only during that call.
            IntPtr pArray = Marshal.AllocHGlobal(Marshal.SizeOf(data[0]) * (data.Length));
            Marshal.Copy(data, 0, pArray, data.Length);
            ret = lpDLLSetBackupTime(phyno, mode, pArray);
            Marshal.FreeHGlobal(pArray);
            if (ret == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Reads the drive status into buf through the native call and returns the native code
        /// unchanged. The callers shown pass a 20-byte buffer.
        /// </summary>
        public int GetCoresnapshotStatus(int phyno, ref byte[] buf)
        {
            return lpDLLCoresnapshotGetStatus(phyno, buf);
        }

        /// <summary>
        /// Runs one snapshot operation on the drive selected at call time and normalizes the native
        /// result to 0 for success or 1 for failure. Callers run it on thread-pool threads, where
        /// it reads DriveInfoLog.CurrDev directly.
        /// </summary>
        public int DoCoresnapshot(int mode, int value)
        {
            int ret = 0;
            int phyno = DriveInfoLog.Phyno[DriveInfoLog.CurrDev];

            // Backup sends the same time-stamped, checksummed 512-byte buffer as SSDBackup, but to
            // CoreSnapShot_Backup.
            if (mode == DefCoresnapshotBackup)
            {
                int i = 0;
                //Buffer data format is defined by each customer
                byte[] data = new byte[512];
                data[5] = (byte)(DateTime.Now.Year - 2000);
                data[4] = (byte)(DateTime.Now.Month);
                data[3] = (byte)(DateTime.Now.Day);
                data[2] = (byte)(DateTime.Now.Hour);
                data[1] = (byte)(DateTime.Now.Minute);
                data[0] = (byte)(DateTime.Now.Second);
                data[510] = 196;

                for (i = 0; i < 512; ++i)
                {
                    ret += data[i];
                    if (i == 511)
                    {
                        data[511] = (byte)(~ret + 1);
                    }
                }

                IntPtr pArray = Marshal.AllocHGlobal(Marshal.SizeOf(data[0]) * (data.Length));
                Marshal.Copy(data, 0, pArray, data.Length);
                ret = lpDLLCoreSnapShot_Backup(phyno, pArray);
                Marshal.FreeHGlobal(pArray);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotRecovery)
            {
                ret = lpDLLCoreSnapShot_Recovery(phyno);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotSecurityErase)
            {
                ret = lpDLLCoreSnapShot_SecurityErase(phyno);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotSystemReady)
            {
                // SetFeature codes used here: 1 system ready, with the value fixed to 1; 2 auto
                // recovery enable; 3 boot failed counts; 4 boot failed times. The last three take
                // value.
                ret = lpDLLCoreSnapShot_SetFeature(phyno, 1, 1);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotAutoRecoveryEnable)
            {
                ret = lpDLLCoreSnapShot_SetFeature(phyno, 2, value);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotBootFailedCounts)
            {
                ret = lpDLLCoreSnapShot_SetFeature(phyno, 3, value);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (mode == DefCoresnapshotBootFailedTimes)
            {
                ret = lpDLLCoreSnapShot_SetFeature(phyno, 4, value);
                if (ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // An unknown mode starts the progress loop with mode 0 and speed 100, then waits
                // half a second. ret is still 0, so the method reports success.
                Progress(0, 100, 0, DefSecurityErase);
                Thread.Sleep(500);
            }

            return ret;
        }

        /// <summary>
        /// Shows the percentage in steps of 10 while cur is strictly between 0 and max. The long
        /// cast keeps cur * 100 from overflowing int. For cur 37 of 100: 3700 / 100 = 37, then 37 /
        /// 10 * 10 = 30, shown as "30%".
        /// </summary>
        private void ShowProgressPercent(int max, int cur)
        {
            if ((cur != 0) && (cur != max))
            {
                this.image_Test_Progress.Visibility = Visibility.Visible;
                this.label_Test_Progress.Visibility = Visibility.Visible;
                this.label_Progress_Percent.Visibility = Visibility.Visible;

                this.label_Status.Content = "Pending Mode. \nPlease wait for a moment.";
                int progress_value = (int)((long)cur * 100 / max) / 10 * 10;
                this.label_Progress_Percent.Content = progress_value + "%";
            }
        }

        /// <summary>
        /// Matches the Action&lt;string&gt; used by SetInfo's Dispatcher.Invoke; the string is
        /// ignored.
        /// </summary>
        private void AutoBackup(String str)
        {
            Coresnapshot_DataBackup();
        }

        /// <summary>
        /// Asks for confirmation and restarts at once if the dialog returns true.
        /// </summary>
        private void ShowRebootMessageDialog(String str)
        {
            WindowMessageDialog messageDialog = new WindowMessageDialog("To complete the backup process, the system will restart automatically. Are you sure you want to run Data Backup?", true);
            if (messageDialog.ShowDialog().Value == true)
            {
                RestartSystem();
            }
        }

        /// <summary>
        /// Runs on the UI thread after a command. It ends the Progress loop, stops the spinner, and
        /// refreshes the cached mode, backup time and labels. It shows str in a dialog unless str
        /// holds the localized backup-complete text, then restores the buttons and clears
        /// isTesting.
        /// </summary>
        private void ShowResult(String str)
        {
            GC.Collect();
            isCSFinished = true;
            dispatcherTimer.Stop();
            count = 1;
            this.image_Test_Progress.Visibility = Visibility.Hidden;
            this.label_Test_Progress.Visibility = Visibility.Hidden;
            this.label_Progress_Percent.Visibility = Visibility.Hidden;


            // Status is reread for the drive selected now, which is the drive the command used
            // unless the selection changed in the meantime.
            int devIndex = DriveInfoLog.CurrDev;
            int phyno = DriveInfoLog.Phyno[devIndex];

            if (DriveInfoLog.isCoresnapshotSupport[devIndex])
            {
                byte[] buf = new byte[20];
                GetCoresnapshotStatus(phyno, ref buf);
                DriveInfoLog.CoresnapshotMode[devIndex] = buf[0];
                ((MainWindow)Application.Current.MainWindow).GetSSDBackupTime(devIndex);
                SetInfo();
            }

            if (str.IndexOf(this.FindResource("Data Backup completed").ToString()) == -1) // 如果不是 Data Backup 則顯示 dialog
            {
                WindowMessageDialog messageDialog = new WindowMessageDialog(str, false);
                messageDialog.ShowDialog();
            }

            SetCoresnapshotButtonStatus();
            EnDisableAllButton(true);
            DriveInfoLog.isTesting = false;

            // A refresh requested during the command is carried out now by going back to the disk
            // info page.
            if (DriveInfoLog.isRefreshInTesting)
            {
                DriveInfoLog.isRefreshInTesting = false;
                ((MainWindow)Application.Current.MainWindow).Back_to_Disk_Info();
            }
        }

        private void RestartSystem()
        {
            // Restarts at once through the shutdown tool, with no console window.
            Process.Start(new ProcessStartInfo("shutdown", "/r /t 0")
            { CreateNoWindow = true, UseShellExecute = false });
        }

        private void ShutdownSystem()
        {
            Process.Start(new ProcessStartInfo("shutdown", "/s /t 0")
            { CreateNoWindow = true, UseShellExecute = false });
        }

        /// <summary>
        /// Turns a command's 0 or 1 result into a message. On failure it rereads and caches the
        /// drive status and builds "&lt;func&gt; failed. &lt;mode&gt;&lt;code&gt;"; with
        /// nopopresult set, it stops after caching. On success, an exact "Data Backup " label
        /// restarts the system and "Data Recovery" shuts it down, before the message is posted.
        /// </summary>
        private void GetResult(string func, int ret, bool isnoerrorcontinue, bool nopopresult)
        {
            string s_ret = "";
            string mode = "";
            string code = "";
            byte[] buf = new byte[20];

            int devIndex = DriveInfoLog.CurrDev;
            int phyno = DriveInfoLog.Phyno[devIndex];

            if (ret != 0)
            {
                this.GetCoresnapshotStatus(phyno, ref buf);
                DriveInfoLog.CoresnapshotMode[devIndex] = buf[0];
                DriveInfoLog.CoresnapshotAbortErrorCode[devIndex] = buf[1];
                DriveInfoLog.CoresnapshotSystemReadyStatus[devIndex] = buf[2];
                DriveInfoLog.CoresnapshotAutoRecoveryStatus[devIndex] = buf[3];
                DriveInfoLog.CoresnapshotBootFailedCounts[devIndex] = buf[4];
                // 5,6,7,8,9,10,11,12,13,14 is Reserved
                DriveInfoLog.CoresnapshotBootFailedTimes[devIndex] = buf[15];

                if (nopopresult == true)
                {
                    return;
                }

                // Mode texts cover 0 to 2; pending (3) or unknown values leave mode empty.
                if (buf[0] == 0)
                {
                    mode = "Normal Mode, ";
                }
                else if (buf[0] == 1)
                {
                    mode = "Backup Mode, ";
                }
                else if (buf[0] == 2)
                {
                    mode = "Recovery Mode, ";
                }

                // Abort codes 0 to 7 have texts; other values leave code empty. For "Data
                // Recovery" with mode 1 and code 3, the message is "Data Recovery failed. Backup
                // Mode, No Backup for Recovery".
                if (buf[1] == 0)
                {
                    code = "Command execute successfully without error";
                }
                else if (buf[1] == 1)
                {
                    code = "Already Backup";
                }
                else if (buf[1] == 2)
                {
                    code = "Cannot Backup in Recovery";
                }
                else if (buf[1] == 3)
                {
                    code = "No Backup for Recovery";
                }
                else if (buf[1] == 4)
                {
                    code = "Already Recovery";
                }
                else if (buf[1] == 5)
                {
                    code = "Cannot Security Erase in Backup";
                }
                else if (buf[1] == 6)
                {
                    code = "No Backup information";
                }
                else if (buf[1] == 7)
                {
                    code = "Undefined error";
                }
                s_ret = func + " failed. " + mode + code;
            }
            else
            {
                // The match is exact and includes the trailing space, so the "Auto Data Backup "
                // label does not restart the system.
                if (func.CompareTo("Data Backup ") == 0)
                {
                    RestartSystem();
                }

                if (func.CompareTo("Data Recovery") == 0)
                {
                    ShutdownSystem();
                }

                // Only the label "Coresnapshot Security" gets the power-cycle notice. Other labels
                // get "<func> completed.", for example "Data Backup  completed." with two spaces.
                if (func.CompareTo("Coresnapshot Security") == 0)
                {
                    s_ret = "Coresnapshot Security Erase is completed. In order to take new effect, please do a power cycle on the SSD.";
                }
                else
                {
                    s_ret = func + " completed.";
                }
            }

            // With isnoerrorcontinue set, successful steps show nothing. Only a failed step reaches
            // ShowResult, whatever abort code its status reports.
            if (isnoerrorcontinue == true) // 如果是 true 則只在失敗時顯示結果
            {
                if (ret != 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(ShowResult), s_ret);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(ShowResult), s_ret);
            }
        }

        /// <summary>
        /// The order matters. The three feature settings go first and the backup goes last, because
        /// a successful "Data Backup " restarts the system right away. Intermediate steps pass
        /// isnoerrorcontinue, so only their failures surface, and a failure ends the sequence.
        /// </summary>
        public void Do_AutoEnable_FailedCounts_FailedTimes_Backup(int bootfailedcounts, int bootfailedtimes)
        {
            // Cancelling the confirmation returns before anything is locked or sent to the drive.
            WindowMessageDialog messageDialog = new WindowMessageDialog("To complete the backup process, the system will restart automatically. Are you sure you want to run Data Backup?", true);
            if (messageDialog.ShowDialog().Value == false)
            {
                return;
            }

            // Locks the UI before the work item runs. Either the final GetResult or the first
            // failure posts ShowResult to unlock it.
            ProgressTimerStart();

            ThreadPool.QueueUserWorkItem(o =>
            {
                int ret = 0;

                // Each step reads phyno from DriveInfoLog.CurrDev again inside DoCoresnapshot.
                ret = DoCoresnapshot(DefCoresnapshotAutoRecoveryEnable, 1);
                GetResult("Auto Recovery Enable", ret, true, false);
                if (ret != 0)
                {
                    return;
                }

                ret = DoCoresnapshot(DefCoresnapshotBootFailedCounts, bootfailedcounts);
                GetResult("Boot Failed Counts", ret, true, false);
                if (ret != 0)
                {
                    return;
                }

                ret = DoCoresnapshot(DefCoresnapshotBootFailedTimes, bootfailedtimes);
                GetResult("Boot Failed Time", ret, true, false);
                if (ret != 0)
                {
                    return;
                }

                // The backup passes isnoerrorcontinue as false, so its result is posted whether it
                // succeeds or fails. On success, GetResult issues the restart first.
                ret = DoCoresnapshot(DefCoresnapshotBackup, 0);
                GetResult("Data Backup ", ret, false, false);

                return;
            });
        }

        /// <summary>
        /// Auto recovery is switched off first, then recovery runs unless that failed. A successful
        /// "Data Recovery" shuts the machine down, so it must be the final step.
        /// </summary>
        public void Do_AutoDisable()
        {
            // Cancelling leaves the drive and the UI untouched.
            WindowMessageDialog messageDialog = new WindowMessageDialog("To complete the restore process, the system will shutdown automatically. Are you sure you want to run Restore?", true);
            if (messageDialog.ShowDialog().Value == false)
            {
                return;
            }

            ProgressTimerStart();

            ThreadPool.QueueUserWorkItem(o =>
            {
                int ret = 0;

                // disable 後必須 restore
                ret = DoCoresnapshot(DefCoresnapshotAutoRecoveryEnable, 0);
                // The disable step is reported under the label "Restore", so a failure reads
                // "Restore failed. ..." and ends the sequence there.
                GetResult("Restore", ret, true, false);
                if (ret != 0)
                {
                    return;
                }

                ret = DoCoresnapshot(DefCoresnapshotRecovery, 0);
                GetResult("Data Recovery", ret, false, false);

                return;
            });
        }

        /// <summary>
        /// Validates the cached box values before the setup sequence. Empty checks come first, then
        /// counts must be 2 to 5 and time 1 to 255. Unparsable text arrives as 0 and fails the
        /// range check; for counts, "7" or "0" shows the 2-5 message.
        /// </summary>
        private void Btn_Setup_Click(object sender, RoutedEventArgs e)
        {
            if (auto_recovery_count == -1)
            {
                WindowMessageDialog messageDialog = new WindowMessageDialog("Auto Recovery boot fail counts can not be empty.", false);
                messageDialog.ShowDialog();

                return;
            }

            if (auto_recovery_time == -1)
            {
                WindowMessageDialog messageDialog = new WindowMessageDialog("Auto Recovery boot fail time can not be empty.", false);
                messageDialog.ShowDialog();

                return;
            }

            if ((auto_recovery_count < 2) || (auto_recovery_count > 5))
            {
                WindowMessageDialog messageDialog = new WindowMessageDialog("Auto Recovery boot fail counts range is between 2-5.", false);
                messageDialog.ShowDialog();

                return;
            }

            if ((auto_recovery_time < 1) || (auto_recovery_time > 255))
            {
                WindowMessageDialog messageDialog = new WindowMessageDialog("Auto Recovery boot fail times range is between 1-255.", false);
                messageDialog.ShowDialog();

                return;
            }

            // Values that pass are handed to the confirmed enable, counts, time, backup sequence.
            Do_AutoEnable_FailedCounts_FailedTimes_Backup(auto_recovery_count, auto_recovery_time);
        }

        /// <summary>
        /// Backup with no confirmation dialog. The "Auto Data Backup " label does not match the
        /// restart check in GetResult, so success does not restart the system. A failure clears
        /// the cached reboot flag, so SetInfo does not start it again until the next scan.
        /// </summary>
        private void Coresnapshot_DataBackup()
        {
            ProgressTimerStart();

            ThreadPool.QueueUserWorkItem(o =>
            {
                int ret = 0;
                // devIndex is read on the worker thread when the item starts, so the flag reset
                // applies to whichever drive is selected then.
                int devIndex = DriveInfoLog.CurrDev;

                ret = DoCoresnapshot(DefCoresnapshotBackup, 0);
                if (ret != 0)
                {
                    DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[devIndex] = 0;
                }
                GetResult("Auto Data Backup ", ret, false, false);

                return;
            });
        }

        /// <summary>
        /// Manual backup: confirm, lock the UI, then run the backup under the "Data Backup " label,
        /// so success restarts the system.
        /// </summary>
        private void Btn_Coresnapshot_DataBackup_Click(object sender, RoutedEventArgs e)
        {
            WindowMessageDialog messageDialog = new WindowMessageDialog("To complete the backup process, the system will restart automatically. Are you sure you want to run Data Backup?", true);
            if (messageDialog.ShowDialog().Value == false)
            {
                return;
            }
            else
            {
                ProgressTimerStart();
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                int ret = 0;

                ret = DoCoresnapshot(DefCoresnapshotBackup, 0);
                GetResult("Data Backup ", ret, false, false);

                return;
            });
        }

        /// <summary>
        /// Recovery starts with no confirmation dialog; on success, GetResult shuts the system
        /// down.
        /// </summary>
        private void Btn_Coresnapshot_DataRecovery_Click(object sender, RoutedEventArgs e)
        {
            ProgressTimerStart();

            ThreadPool.QueueUserWorkItem(o =>
            {
                int ret = 0;

                ret = DoCoresnapshot(DefCoresnapshotRecovery, 0);
                GetResult("Data Recovery", ret, false, false);

                return;
            });
        }

        /// <summary>
        /// Same call as DoCoresnapshot's system-ready mode, but for an explicit drive number;
        /// returns 0 or 1.
        /// </summary>
        public int DoCoresnapshotSystemReady(int phyno)
        {
            if (lpDLLCoreSnapShot_SetFeature(phyno, 1, 1) == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Keeps auto_recovery_count in step with the box. Empty text becomes -1, digits parse, and
        /// anything unparsable, such as a number too large for int, becomes 0.
        /// </summary>
        private void text_BootFailedCounts(object sender, TextChangedEventArgs e)
        {
            string count_str = textBox_BootFailedCounts.Text;

            if ((count_str == "") || (count_str == null))
            {
                auto_recovery_count = -1;
                return;
            }

            int count;
            if (!Int32.TryParse(textBox_BootFailedCounts.Text, out count))
            {
                count = 0;
            }
            auto_recovery_count = count;
        }

        /// <summary>
        /// Same rules as text_BootFailedCounts, applied to auto_recovery_time.
        /// </summary>
        private void text_BootFailedTimes(object sender, TextChangedEventArgs e)
        {
            string count_str = textBox_BootFailedTimes.Text;

            if ((count_str == "") || (count_str == null))
            {
                auto_recovery_time = -1;
                return;
            }

            int count;
            if (!Int32.TryParse(textBox_BootFailedTimes.Text, out count))
            {
                count = 0;
            }
            auto_recovery_time = count;
        }

        /// <summary>
        /// Marks typed text containing a non-digit as handled, so WPF does not insert it. Typing
        /// "5" passes; "a" or "-" is dropped.
        /// </summary>
        private void textBox_BootFailedCounts_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void textBox_BootFailedTimes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// The radio buttons enable and disable the boxes; SetCoresnapshotButtonStatus can change
        /// IsEnabled again later.
        /// </summary>
        private void radioButton_EnableAutoRecovery_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox_BootFailedCounts.IsEnabled = true;
            this.textBox_BootFailedTimes.IsEnabled = true;
        }

        private void radioButton_DisableAutoRecovery_Checked(object sender, RoutedEventArgs e)
        {
            this.textBox_BootFailedCounts.IsEnabled = false;
            this.textBox_BootFailedTimes.IsEnabled = false;
        }

        /// <summary>
        /// Both disable buttons run the same confirmed disable-then-recover sequence in
        /// Do_AutoDisable.
        /// </summary>
        private void Btn_DisableAutoRecovery_Click(object sender, RoutedEventArgs e)
        {
            Do_AutoDisable();
        }

        private void Btn_Coresnapshot_AutoRecoveryDisable_Click(object sender, RoutedEventArgs e)
        {
            Do_AutoDisable();
        }
    } // end public partial class WindowCoreSnapshotLite2 : Window

} // end SSDWidget
