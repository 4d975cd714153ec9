/*
 * Shows a details window for the SSD at index DriveInfoLog.CurrDev by turning values already held
 * in static logs (DriveInfoLog, NVME_SMART_LOG, HeathStatusLog, LifetimeStatusLog,
 * WorkloadStatusLog) into labels, status images and a ChartDirector pie chart. It also declares
 * native entry points in SSDWidgetFunc.dll and has private helpers that call them and copy the
 * returned structs into those same logs, one slot per device index. The constructor and a drive
 * change in the combo box both run OnWindowDriveInfo, which calls the Show methods in a fixed
 * order; the pie chart is written to a PNG file before it is loaded back. Button handlers move the
 * partition index CurrPart, pass refresh and save to MainWindow, and read the drive voltage,
 * clearing it again five seconds later from a thread-pool item.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ChartDirector;
using CoreRescue.Model;
using System.Threading;
using System.Windows.Threading;
using HelperLib;

namespace SSDWidget
{
    /// <summary>
    /// WindowDriveInfo.xaml 的互動邏輯
    /// </summary>
    public partial class WindowDriveInfo : Window
    {
        /// <summary>
        /// Flipped between TOTAL_LIFETIME and RATED_LIFETIME by the lifetime-mode button; it starts
        /// at 0.
        /// </summary>
        private int lifetimeMode;
        /// <summary>
        /// Holds the count that GetDriveList got from the native list calls, and is also its return
        /// value.
        /// </summary>
        private int devCnt;
        /// <summary>
        /// Each of these arrays holds a single element and serves as a scratch slot: a helper
        /// copies a native struct into element 0 and then moves its fields into the static logs for
        /// one device.
        /// </summary>
        private DRIVE_INFO[] driveInfo;
        private HEALTH_STATUS[] healthStatus;
        private LIFETIME_STATUS[] lifetimeStatus;
        private WORKLOAD_STATUS[] workloadStatus;
        private TRIM_PARAM[] trimPara;
        private CORE_ANALYZER_INFO[] coreanalyzerInfo;
        private CORE_ANALYZER_WORKLOAD[] coreanalyzerWorkload;

        /// <summary>
        /// These are the native entry points. Calls that take a ref IntPtr get back a pointer to a
        /// struct, which the caller reads with Marshal.PtrToStructure. With no CharSet given,
        /// string and char arguments marshal as ANSI.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveList")]
        public static extern int lpDLLGetDriveList(int phyno, int index);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetNVMeDriveList")]
        public static extern int lpDLLGetNVMeDriveList(int phyno, int index);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveInfo")]
        public static extern int lpDLLGetDriveInfo(ref IntPtr ptr);

        /// <summary>
        /// SATA form: it takes the raw SMART-derived counters and thresholds for device index,
        /// while the PCIe form below takes NVMe spare values instead.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetHealthStatus")]
        public static extern int lpDLLGetHealthStatus(ref IntPtr ptr, int index, string smartVer, int Sol, ulong currfree, ulong freethreshold, ulong laterbad, ulong badthreshold, ulong avgers, ulong protecmode, int pecycle);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetHealthStatus")]
        public static extern void lpDLLPCIeGetHealthStatus(ref IntPtr ptr, int index, int AvailSpare, int AvailSpareThreshold, ulong protecmode, ulong avgers, int pecycle);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetLifetimeStatus")]
        public static extern int lpDLLGetLifetimeStatus(ref IntPtr ptr, int sol, string sn, int index, ulong avgers, int pecycle, ulong pwrhrs);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetLifetimeStatus")]
        public static extern void lpDLLPCIeGetLifetimeStatus(ref IntPtr ptr, int index, int percentused);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetWorkloadStatus")]
        public static extern int lpDLLGetWorkloadStatus(ref IntPtr ptr, string sn, int index, ulong totsec);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "SMARTSelfTest")]
        public static extern int lpDLLSMARTSelfTest(int mode, int phyno);

        /// <summary>
        /// Called once per drive-letter slot by GetTRIMPara, with letteridx being the slot index
        /// and letter the drive letter in that slot.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetTRIMInfo")]
        public static extern int lpDLLGetTRIMInfo(ref IntPtr ptr, int phyno, int letteridx, char letter);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "TransferFileToServer")]
        public static extern int lpDLLTransferFileToServer(int m_devcnt, string ip, string username, string password, string platform, string group, int port, int mode);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerReadLog")]
        public static extern int lpDLLCoreAnalyzerReadLog(int phyno, int logaddr, ref IntPtr ptr);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload(int phyno, ref IntPtr ptr);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetVoltageValue")]
        public static extern ulong lpDLLGetVoltageValue(int phyno, int busType, int scsiCmdSupportType);

        /// <summary>
        /// Allocates the one-element scratch arrays, then draws the window for the current device
        /// right away.
        /// </summary>
        public WindowDriveInfo()
        {
            InitializeComponent();

            this.driveInfo = new DRIVE_INFO[1];
            this.healthStatus = new HEALTH_STATUS[1];
            this.lifetimeStatus = new LIFETIME_STATUS[1];
            this.workloadStatus = new WORKLOAD_STATUS[1];
            this.trimPara = new TRIM_PARAM[1];
            this.coreanalyzerInfo = new CORE_ANALYZER_INFO[1];
            this.coreanalyzerWorkload = new CORE_ANALYZER_WORKLOAD[1];

            OnWindowDriveInfo();
            // CurrPart is reset only after the first draw, so that draw's partition label uses
            // whatever CurrPart held before this window was built.
            DriveInfoLog.CurrPart = 0;
        }

        public void SetLocate(double top, double left)
        {
            // The difference terms subtract a value from itself and are always zero. So for top
            // 100 and left 50, Top becomes 290 and Left becomes 50: the window sits 190 pixels
            // below the given top.
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2+190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Redraws every panel from the logs for DriveInfoLog.CurrDev and does not call the native
        /// library. GenCapacityUsageChart has to run before ShowCapacityUsageChart, because the
        /// second method opens the PNG that the first one writes.
        /// </summary>
        public void OnWindowDriveInfo()
        {
            ShowDriveInfo();

            ShowHealthStatus();

            ShowLifetimeStatus();

            ShowWorkloadStatus();

            Show4KAlignmentStatus();

            GenCapacityUsageChart();

            ShowCapacityUsageChart();

            // The cast throws InvalidCastException if the application's main window is not a
            // MainWindow.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
        
            mainWindow.SetMainButtonStatus();
        }

        public void ShowDriveInfo()
        {
            // Every lookup below indexes the per-device log arrays with this value, so it has to
            // lie inside their bounds.
            int idx = DriveInfoLog.CurrDev;

            label_ModelName.Content = DriveInfoLog.ModelName[idx];
            label_FirmwareVersion.Content = DriveInfoLog.FirmwareVersion[idx];
            label_SerialNumber.Content = DriveInfoLog.SerialNumber[idx];
            label_Feature.Content = DriveInfoLog.SupportFeature[idx];

            int Flash = 2;

            // NVMe drives take flash type, erase count, P/E cycle and protect mode from
            // NVME_SMART_LOG; all other bus types take them from DriveInfoLog.
            if (DriveInfoLog.busType[idx] == (int)BusType.BusTypeNvme)
            {
                Flash = NVME_SMART_LOG.FlashType[idx];
            }
            else
            {
                Flash = DriveInfoLog.FlashType[idx];
            }

            if (Flash == (int)FlashModeList.SLC)
            {
                label_FlashType.Content = "SLC";
            }
            else if (Flash == (int)FlashModeList.MLC)
            {
                label_FlashType.Content = "MLC";
            }
            else if (Flash == (int)FlashModeList.SLCLite)
            {
                label_FlashType.Content = "SLC-Lite";
            }
            else if (Flash == (int)FlashModeList._3DMLC)
            {
                label_FlashType.Content = "3D MLC";
            }
            else if (Flash == (int)FlashModeList._3DTLC)
            {
                label_FlashType.Content = "3D TLC";
            }
            else if (Flash == (int)FlashModeList.SLCLiteX)
            {
                label_FlashType.Content = "SLC-LiteX";
            }
            else if (Flash == (int)FlashModeList.MLCLiteX)
            {
                label_FlashType.Content = "MLC-LiteX";
            }
            else          
            {
                // A flash-type value that matches none of the listed modes is shown as MLC.
                label_FlashType.Content = "MLC";
            }

            label_DriveSpeed.Content = DriveInfoLog.DriveSpeed[idx];

            int temp_F, temp_C;

            if (DriveInfoLog.busType[idx] == (int)BusType.BusTypeNvme)
            {
                // The NVMe SMART log gives temperature in kelvin, so 273 is subtracted. A reading
                // of 313 gives 40°C, and 40 × 1.8 + 32 gives 104°F.
                temp_C = DriveInfoLog.Temperature[idx]-273;
                // The cast truncates before 32 is added. For 37°C, 66.6 becomes 66, so the label
                // shows 98°F.
                temp_F = (int)(temp_C * 1.8) + 32;

                label_Temperature.Content = temp_C.ToString() + "°C / " + temp_F.ToString() + "°F";
            }
            else
            {
                // Other bus types already report Celsius and are used unchanged.
                temp_C = DriveInfoLog.Temperature[idx];
                temp_F= (int)(temp_C * 1.8) + 32;

                label_Temperature.Content = temp_C.ToString() + "°C / " + temp_F.ToString() + "°F"; 
            }

            ulong erase = 0;
            // Both branches below overwrite these starting values.
            ulong pecycle = 3000;

            if (DriveInfoLog.busType[idx] == (int)BusType.BusTypeNvme)
            {
                erase = NVME_SMART_LOG.AvgEraseCnt[idx];
                pecycle = NVME_SMART_LOG.PECycle[idx];
            }
            else
            {
                erase = DriveInfoLog.AverageEraseCount[idx];
                pecycle = (ulong)DriveInfoLog.PECycle[idx];
            }

            label_AverageEraseCount.Content = erase;
            label_PECycle.Content = pecycle;

            ulong mode=0;

            if (DriveInfoLog.busType[idx] == (int)BusType.BusTypeNvme)
            {
                mode = NVME_SMART_LOG.SSDProtectMode[idx];
            }
            else
            {
                mode = DriveInfoLog.SSDProtectMode[idx];
            }

            // The label text comes from window resources by key; FindResource throws if a key is
            // missing. A protect-mode value that is not listed shows the Normal Mode text.
            if (mode == (ulong)ProtectMode.SSDModeNormal)
            {
                label_DriveStatus.Content = this.FindResource("Normal Mode").ToString();
            }
            else if (mode == (ulong)ProtectMode.SSDModeWriteProtect)
            {
                label_DriveStatus.Content = this.FindResource("Write Protect Mode").ToString();
            }
            else if (mode == (ulong)ProtectMode.SSDModeReadOnly)
            {
                label_DriveStatus.Content = this.FindResource("Read Only Mode").ToString();
            }
            else
            {
                label_DriveStatus.Content = this.FindResource("Normal Mode").ToString();
            }

            // The backup-time row, its title and its frame rectangle are shown or hidden together.
            if (DriveInfoLog.isCoresnapshotSupport[idx] == true)
            {
                label_Last_Backup_Time_Title.Visibility = Visibility.Visible;
                label_Last_Backup_Time.Visibility = Visibility.Visible;
                Rectangle_Last_Backup_Time_Title.Visibility = Visibility.Visible;

                // In full CoreSnapshot mode the label shows a fixed text in place of the logged
                // time.
                if (DriveInfoLog.CoresnapshotMode[idx] == (int)CORESNAPSHOT_MODE.coresnapshotmode_full)
                {
                    label_Last_Backup_Time.Content = "Never backup"; 
                } 
                else
                {
                    label_Last_Backup_Time.Content = DriveInfoLog.LastBackupTime[idx]; 
                }
            }
            else
            {
                label_Last_Backup_Time_Title.Visibility = Visibility.Hidden;
                label_Last_Backup_Time.Visibility = Visibility.Hidden;
                Rectangle_Last_Backup_Time_Title.Visibility = Visibility.Hidden;
            }

            // All seven feature labels are cleared first, so a drive with fewer features does not
            // keep text left from the drive shown before.
            label_Feature1.Content = "";
            label_Feature2.Content = "";
            label_Feature3.Content = "";

            label_Feature4.Content = "";
            label_Feature5.Content = "";

            label_Feature6.Content = "";
            label_Feature7.Content = "";

            // At most seven entries can be filled (six substring checks plus 4K Alignment), so ten
            // slots is enough and the loop below uses labels 1 to 7.
            string[] FeatureStr = new string[10];

            int cnt = 0;

            // Each feature is found by substring search in the SupportFeature text, and the order
            // of the checks sets the order of the labels.
            if (DriveInfoLog.SupportFeature[idx] != null)
            {
                if (DriveInfoLog.SupportFeature[idx].IndexOf("S.M.A.R.T.") >= 0)
                {
                    FeatureStr[cnt] = "S.M.A.R.T.";
                    cnt++;
                }

                if (DriveInfoLog.SupportFeature[idx].IndexOf("TRIM") >= 0)
                {
                    DriveInfoLog.isTRIMSupport[idx] = true;
                    FeatureStr[cnt] = "TRIM";
                    cnt++;
                }

                // This stores the search result in both cases, so a drive whose text lacks TRIM
                // gets isTRIMSupport set to false, not left as it was.
                DriveInfoLog.isTRIMSupport[idx] = DriveInfoLog.SupportFeature[idx].IndexOf("TRIM") >= 0;

                if (DriveInfoLog.SupportFeature[idx].IndexOf("Security") >= 0)
                {
                    FeatureStr[cnt] = "Security";
                    cnt++;
                }

                if (DriveInfoLog.SupportFeature[idx].IndexOf("LBA48") >= 0)
                {
                    FeatureStr[cnt] = "LBA48";
                    cnt++;
                }

                if (DriveInfoLog.SupportFeature[idx].IndexOf("NCQ") >= 0)
                {
                    FeatureStr[cnt] = "NCQ";
                    cnt++;
                }

                if (DriveInfoLog.SupportFeature[idx].IndexOf("Coresnapshot") >= 0)
                {
                    FeatureStr[cnt] = "CoreSnapshot";
                    cnt++;
                }

                // 4K Alignment is listed as a feature only on drives with voltage detection.
                // Show4KAlignmentStatus hides the alignment panel on those drives and shows the
                // voltage panel instead.
                if ((DriveInfoLog.isVoltageDetectionSupport[idx] == true) && (DriveInfoLog.isPartStartOffset4KAlignment[idx] == true))
                {
                    FeatureStr[cnt] = "4K Alignment";
                    cnt++;
                }

                // Entry i goes to label i + 1; any label past cnt keeps the empty text set above.
                for (int i = 0; i < cnt; i++)
                {
                    if (i == 0)
                        label_Feature1.Content = FeatureStr[i];
                    else if (i == 1)
                        label_Feature2.Content = FeatureStr[i];
                    else if (i == 2)
                        label_Feature3.Content = FeatureStr[i];
                    else if (i == 3)
                        label_Feature4.Content = FeatureStr[i];
                    else if (i == 4)
                        label_Feature5.Content = FeatureStr[i];
                    else if (i == 5)
                        label_Feature6.Content = FeatureStr[i];
                    else if (i == 6)
                        label_Feature7.Content = FeatureStr[i];
                }
            }         
        }

        /// <summary>
        /// Picks the health image from the log status code: 1 is ok, 2 is warning, 3 is alert. The
        /// image is stretched to fill the control.
        /// </summary>
        public void ShowHealthStatus()
        {
            int idx = DriveInfoLog.CurrDev;
            int ok = 1, warning = 2, alert = 3;
            BitmapImage bi = new BitmapImage();

            if (HeathStatusLog.status[idx] == ok)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_ok.png");
                bi.EndInit();
            }
            else if (HeathStatusLog.status[idx] == warning)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_warning.png");
                bi.EndInit();
            }
            else if (HeathStatusLog.status[idx] == alert)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_alert.png");
                bi.EndInit();
            }

            imgHealthStatus.Stretch = Stretch.Fill;
            imgHealthStatus.Source = bi;
        }

        /// <summary>
        /// Chooses one of eleven lifetime images by the logged percentage, in steps of ten, and
        /// writes the raw percentage to the label.
        /// </summary>
        public void ShowLifetimeStatus()
        {
            int idx = DriveInfoLog.CurrDev;
            int percent = LifetimeStatusLog.percentage[idx];
            BitmapImage bi = new BitmapImage();

            // This test stands apart from the chain below. A value of 100 or more matches only
            // this test, because every branch in the chain needs the value to be under 100.
            if (percent >= 100)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_10.png");
                bi.EndInit();
            }

            // In 0–99 the image number is the tens digit: 57 selects lifetime_5 and 9 selects
            // lifetime_0.
            if (percent < 100 && percent >= 90)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_9.png");
                bi.EndInit();
            }
            else if (percent < 90 && percent >= 80)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_8.png");
                bi.EndInit();
            }
            else if (percent < 80 && percent >= 70)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_7.png");
                bi.EndInit();
            }
            else if (percent < 70 && percent >= 60)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_6.png");
                bi.EndInit();
            }
            else if (percent < 60 && percent >= 50)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_5.png");
                bi.EndInit();
            }
            else if (percent < 50 && percent >= 40)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_4.png");
                bi.EndInit();
            }
            else if (percent < 40 && percent >= 30)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_3.png");
                bi.EndInit();
            }
            else if (percent < 30 && percent >= 20)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_2.png");
                bi.EndInit();
            }
            else if (percent < 20 && percent >= 10)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_1.png");
                bi.EndInit();
            }
            else if (percent < 10 && percent >= 0)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_0.png");
                bi.EndInit();
            }

            imgLifetimeStatus.Stretch = Stretch.Fill;
            imgLifetimeStatus.Source = bi;
            // The label shows the logged number unchanged, so 120 shows as 120% even though the
            // image stops at lifetime_10.
            labelLifetime.Content = percent + "%";
        }

        /// <summary>
        /// Turns four logged sector counts into readable sizes. Each sector is counted as 512
        /// bytes, and the unit steps up only when the value is strictly over 1024.
        /// </summary>
        public void ShowWorkloadStatus()
        {
            int idx = DriveInfoLog.CurrDev;
            double size=0;

            // Multiplying by 512 and dividing by 1024 twice gives MB (sectors / 2048). 4,194,304
            // sectors is 2048 MB, which is over 1024, so it shows as 2 GB. Exactly 1024 MB stays
            // as "1024MB".
            size = (double)WorkloadStatusLog.Today[idx] * 512 / 1024 / 1024;

            if (size > 1024)
            {
                size = size / 1024;
                // After the MB-to-GB step, a second test moves to TB. 3,221,225,472 sectors is
                // 1,572,864 MB, then 1536 GB, then 1.5TB.
                label_WorkloadToday.Content = (size > 1024) ? Math.Round(size / 1024, 2) + "TB" : Math.Round(size, 2) + "GB";
            }
            else
            {
                label_WorkloadToday.Content = Math.Round(size, 2) + "MB";
            }

            // Daily, Week and Total use the same conversion and the same two-step unit choice as
            // Today.
            size = (double)WorkloadStatusLog.Daily[idx] * 512 / 1024 / 1024;

            if (size > 1024)
            {
                size = size / 1024;
                label_WorkloadDaily.Content = (size > 1024) ? Math.Round(size / 1024, 2) + "TB" : Math.Round(size, 2) + "GB";
            }
            else
            {
                label_WorkloadDaily.Content = Math.Round(size, 2) + "MB";
            }

            size = (double)WorkloadStatusLog.Week[idx] * 512 / 1024 / 1024;

            if (size > 1024)
            {
                size = size / 1024;
                label_WorkloadWeek.Content = (size > 1024) ? Math.Round(size / 1024, 2) + "TB" : Math.Round(size, 2) + "GB";
            }
            else
            {
                label_WorkloadWeek.Content = Math.Round(size, 2) + "MB";
            }

            size = (double)WorkloadStatusLog.Total[idx] * 512 / 1024 / 1024;

            if (size > 1024)
            {
                size = size / 1024;
                label_WorkloadTotal.Content = (size > 1024) ? Math.Round(size / 1024, 2) + "TB" : Math.Round(size, 2) + "GB";
            }
            else
            {
                label_WorkloadTotal.Content = Math.Round(size, 2) + "MB";
            }
        }

        /// <summary>
        /// Switches between the voltage panel and the 4K alignment panel, then sets the alignment
        /// image from the logged alignment flag.
        /// </summary>
        public void Show4KAlignmentStatus()
        {
            int idx = DriveInfoLog.CurrDev;
            bool alig4kok = DriveInfoLog.isPartStartOffset4KAlignment[idx];
            BitmapImage bi = new BitmapImage();

            // The two grids are never visible together. Drives with voltage detection get the
            // voltage panel, and their alignment is shown as a feature label instead.
            if (DriveInfoLog.isVoltageDetectionSupport[idx] == true)
            {
                Grid_VoltageStatus.Visibility = Visibility.Visible;
                Grid_4KAlignment.Visibility = Visibility.Collapsed;
            }
            else
            {
                Grid_VoltageStatus.Visibility = Visibility.Collapsed;
                Grid_4KAlignment.Visibility = Visibility.Visible;
            }

            // The image is set even when its grid is collapsed, so it is up to date if the same
            // window later shows a drive without voltage detection.
            if (alig4kok == true)
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/alignment_o.png");
                bi.EndInit();
            }
            else
            {
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/image/DriveInfo/alignment.png");
                bi.EndInit();
            }

            img4KAlignmentStatus.Stretch = Stretch.Fill;
            img4KAlignmentStatus.Source = bi;
        }

        /// <summary>
        /// Adds up size and free space over all of the current drive's partitions in GiB and writes
        /// a used/free pie chart to a PNG named after the device index.
        /// </summary>
        public void GenCapacityUsageChart()
        {
            int idx = DriveInfoLog.CurrDev;
            double totalfree = 0.0, used = 0.0, totalsize = 0.0;
            string FileName;

            // Values are in bytes, divided by 1024 three times. Partitions of 400 GiB and 100 GiB
            // with 150 GiB and 50 GiB free give a total of 500 and free of 200. With no
            // partitions, both stay 0.
            for (int i = 0; i < DriveInfoLog.DriveLetterCnt[idx]; i++)
            {
                totalsize += (double)DriveInfoLog.PartiTot[idx, i] / 1024 / 1024 / 1024;
                totalfree += (double)DriveInfoLog.PartiFree[idx, i] / 1024 / 1024 / 1024;
            }

            // Used space is taken before rounding, so the two shown values are each rounded once
            // from the exact sums; 500 − 200 gives 300.
            used = totalsize - totalfree;

            totalfree = Math.Round(totalfree, 2);
            used = Math.Round(used, 2);

            // The relative path puts the file in the process's current directory.
            // ShowCapacityUsageChart opens the same name, so the two must agree.
            FileName="Drive"+idx+".png";

            GenPieChart(FileName, used, totalfree);
        }

        /// <summary>
        /// Shows the drive's chart image, or a no-partition marker when the drive has no drive
        /// letters. The chart covers the whole drive, and only the letter label depends on
        /// CurrPart.
        /// </summary>
        public void ShowCapacityUsageChart()
        {
            int idx = DriveInfoLog.CurrDev;
            int part = DriveInfoLog.CurrPart;

            label_Partition.Content = "";

            // Everything is hidden first, and then only the controls for the case that applies are
            // shown.
            imgPieChart.Visibility = Visibility.Hidden;
            Btn_Part_Sel_Right_Control.Visibility = Visibility.Hidden;
            Btn_Part_Sel_Left_Control.Visibility = Visibility.Hidden;
            ellipse_NoPartition.Visibility = Visibility.Hidden;

            // With zero partitions no file is opened, so a drive without a chart file does not
            // fail here.
            if (DriveInfoLog.DriveLetterCnt[idx] == 0)
            {
                ellipse_NoPartition.Visibility = Visibility.Visible;
            }
            else
            {
                imgPieChart.Visibility = Visibility.Visible;

                // FileMode.Open throws if GenCapacityUsageChart has not written this device's file
                // yet.
                FileStream fs = new FileStream("Drive" + idx + ".png", FileMode.Open);
                // The drive letter in slot CurrPart gets a colon, so 'D' shows as "D:". CurrPart
                // must be below the drive's letter count.
                label_Partition.Content = DriveInfoLog.DriveLetter[idx, part].ToString()+":";

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = fs;
                // OnLoad decodes the whole image during EndInit, so the stream can be closed on
                // the next line and the file can be overwritten later without being locked.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                fs.Close();

                imgPieChart.BeginInit();
                imgPieChart.Source = bi;
                imgPieChart.EndInit();
            }
        }

        /// <summary>
        /// Builds a 200×200 ChartDirector pie with two sectors, used then free, and a legend that
        /// shows each value with a GB suffix, then saves it to FileName in the format that the file
        /// extension gives.
        /// </summary>
        protected void GenPieChart(string FileName, double used, double free)
        {
            // The starting values are overwritten at once by the two arguments.
            double[] data1 = { 75, 25 };
            string[] labels;

            data1[0] = used;
            data1[1] = free;

            // The label order must match data1: the first label goes with used and the second with
            // free. FindResource throws if a key is missing.
            labels = new[] { FindResource("Used").ToString(), FindResource("Free").ToString() };

            // Create a PieChart object  
            PieChart c = new PieChart(200, 200);

            // Set the center of the pie at (95, 120) and the radius to 53 pixels  
            c.setPieSize(95, 120, 53);

            // Set the pie data and the pie labels  
            c.setData(data1, labels);

            // Set the label font and color  
            c.setLabelStyle("", 8, Chart.Transparent);

            // Set the pie chart background and border color  
            c.setBackground(0x50505a, 0x50505a);

            // Set the sector colors  
            int[] colors = { 0x00f0b4, 0xcdf54b };
            // Colors are 0xRRGGBB and go to the sectors in data order: the first to used and the
            // second to free.
            c.setColors(Chart.DataColor, colors);

            // Add a legend box at (95, 5) using 11 pts Microsoft JhengHei Bold  
            LegendBox b = c.addLegend(95, 5, true, "Microsoft JhengHei Bold", 11);

            // Set the box to align top center  
            b.setAlignment(Chart.TopCenter);
            // White legend text on the dark 0x50505a background set above.
            b.setFontColor(0xffffff);

            // Set the box background and border to transparent  
            b.setBackground(Chart.Transparent, Chart.Transparent);

            // 50 pixels for the label, 100 pixels on the right for the value  
            b.setText("<*block,width=50*>{label}<*/*><*block,width=100,halign=right*>{value}GB<*/*>");

            // Save the chart as a PNG image  
            c.makeChart(FileName);
        }

        /// <summary>
        /// Asks the native library for the SATA-style drive list first and uses the NVMe list only
        /// when the first call reports zero devices. The count is kept in devCnt and also returned.
        /// </summary>
        public int GetDriveList(int phyno, int index)
        {
            devCnt = lpDLLGetDriveList(phyno, index);

            System.GC.Collect();

            if (devCnt == 0)
            {
                // The same phyno and index go to the NVMe query. If both calls return 0, the
                // result is 0.
                devCnt = lpDLLGetNVMeDriveList(phyno, index);
            }

            System.GC.Collect();

            return devCnt;          
        }

        #region
        /// <summary>
        /// Gets the health result for device i from the native library, using the NVMe or SATA form
        /// by bus type, and copies percentage, status and warning type into HeathStatusLog at index
        /// i.
        /// </summary>
        private void GetHealthStatus(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            if (DriveInfoLog.busType[i] == (int)BusType.BusTypeNvme)
            {
                // The NVMe form gets spare values cast down to int, plus protect mode, average
                // erase count and P/E cycle from DriveInfoLog.
                lpDLLPCIeGetHealthStatus(ref ptr, i, (int)NVME_SMART_LOG.AvailableSpare[i], (int)NVME_SMART_LOG.AvailableSpareThreshold[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i]);
            }
            else
            {
                lpDLLGetHealthStatus(ref ptr, i, DriveInfoLog.SMARTVer[i], DriveInfoLog.Solution[i], DriveInfoLog.CurrentFreeBlock[i], DriveInfoLog.FreeBlockThreshold[i], DriveInfoLog.TotalLaterBadCount[i], DriveInfoLog.BadBlockThreshold[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.PECycle[i]);
            }

            // PtrToStructure copies the native struct into managed memory. Element 0 is
            // overwritten on every call, so only the log arrays keep results per device.
            healthStatus[0] = (HEALTH_STATUS)Marshal.PtrToStructure(ptr, typeof(HEALTH_STATUS));

            HeathStatusLog.percentage[i] = healthStatus[0].percentage;
            HeathStatusLog.status[i] = healthStatus[0].status;
            HeathStatusLog.WarningType[i] = healthStatus[0].WarningType;
        }

        /// <summary>
        /// Same pattern as GetHealthStatus. NVMe passes only the percentage used, while SATA passes
        /// serial number, erase count, P/E cycle and power-on hours, and the result fills
        /// LifetimeStatusLog[i].
        /// </summary>
        private void GetLifetimeStatus(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            if (DriveInfoLog.busType[i] == (int)BusType.BusTypeNvme)
            {
                lpDLLPCIeGetLifetimeStatus(ref ptr, i, (int)NVME_SMART_LOG.PercentageUsed[i]);
            }
            else
            {
                lpDLLGetLifetimeStatus(ref ptr, DriveInfoLog.Solution[i], DriveInfoLog.SerialNumber[i], i, DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i], DriveInfoLog.PowerOnHours[i]);
            }

            lifetimeStatus[0] = (LIFETIME_STATUS)Marshal.PtrToStructure(ptr, typeof(LIFETIME_STATUS));

            LifetimeStatusLog.lifetime[i] = lifetimeStatus[0].lifetime;
            LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
            LifetimeStatusLog.overlifetime[i] = lifetimeStatus[0].overlifetime;
        }

        /// <summary>
        /// Asks for workload figures from the serial number and total sectors written, with no
        /// bus-type split. The four sector counts land in WorkloadStatusLog, where
        /// ShowWorkloadStatus later turns them into sizes.
        /// </summary>
        private void GetWorkLoadStatus(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            lpDLLGetWorkloadStatus(ref ptr, DriveInfoLog.SerialNumber[i], i, DriveInfoLog.TotalSectorWrite[i]);

            workloadStatus[0] = (WORKLOAD_STATUS)Marshal.PtrToStructure(ptr, typeof(WORKLOAD_STATUS));

            WorkloadStatusLog.Today[i] = workloadStatus[0].Today;
            WorkloadStatusLog.Daily[i] = workloadStatus[0].Daily;
            WorkloadStatusLog.Week[i] = workloadStatus[0].Week;
            WorkloadStatusLog.Total[i] = workloadStatus[0].Total;
        }

        /// <summary>
        /// Calls GetTRIMInfo once per drive-letter slot plus one more call, records each
        /// partition's number, and then stores each returned offset in PartitionOffsetAddr under
        /// that partition number. The loop count comes from driveInfo[0], so that struct must
        /// already describe drive i.
        /// </summary>
        private void GetTRIMPara(int i)
        {
            IntPtr ptr = IntPtr.Zero;
            // poa is filled from slot 1 up, so the offset from call j is kept at poa[j + 1] and
            // poa[0] is never written.
            int idx = 1;
            int[] poa=new int[10];

            // The bound is inclusive, so with a letter count of 2, calls run for j = 0, 1 and 2
            // and fill poa[1] to poa[3]. The count must stay at 8 or less to fit the ten-slot poa.
            for (int j = 0; j <= driveInfo[0].DriveLetterCnt; j++)
            {
                lpDLLGetTRIMInfo(ref ptr, DriveInfoLog.Phyno[i], j, DriveInfoLog.DriveLetter[i, j]);
                trimPara[0] = (TRIM_PARAM)Marshal.PtrToStructure(ptr, typeof(TRIM_PARAM));

                // The extra last call has no letter slot of its own, so only its offset is kept,
                // not a partition number.
                if (j < driveInfo[0].DriveLetterCnt)
                {
                    DriveInfoLog.PartitionNumber[i,j] = trimPara[0].PartitionNumber;
                }

                poa[idx] = trimPara[0].PartitionOffsetAddr;

                idx++;
            }

            for (int j = 0; j < driveInfo[0].DriveLetterCnt; j++)
            {
                // The partition number picks the poa entry. With PartitionNumber[i,0] = 2,
                // PartitionOffsetAddr[i,2] gets poa[2], which is the offset from call j = 1.
                // Partition numbers must stay below 10.
                idx = DriveInfoLog.PartitionNumber[i, j];
                DriveInfoLog.PartitionOffsetAddr[i,idx] = poa[idx];
            }
        }

        /// <summary>
        /// Has the native library compute CoreAnalyzer workload sums for drive i's physical number,
        /// then copies each fixed-size array into row i of the CoreAnalyzerWorkload tables.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog(int i)
        {
            IntPtr ptr=IntPtr.Zero;

            lpDLLCoreAnalyzerCalculateWorkload(DriveInfoLog.Phyno[i], ref ptr);
            
            coreanalyzerWorkload[0] = (CORE_ANALYZER_WORKLOAD)Marshal.PtrToStructure(ptr, typeof(CORE_ANALYZER_WORKLOAD));

            // Element counts per table: command and sector sums have 2 each, sequential/random
            // sums 4, read and write length sums 8 each, and 4K alignment sums 4. The struct
            // arrays must be at least that long.
            CoreAnalyzerWorkload.gTotalCmdSumSum[i,0] = coreanalyzerWorkload[0].gTotalCmdSumSum[0];
            CoreAnalyzerWorkload.gTotalCmdSumSum[i,1] = coreanalyzerWorkload[0].gTotalCmdSumSum[1];
            CoreAnalyzerWorkload.gTotalSectorSum[i,0] = coreanalyzerWorkload[0].gTotalSectorSum[0];
            CoreAnalyzerWorkload.gTotalSectorSum[i,1] = coreanalyzerWorkload[0].gTotalSectorSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i,0] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[0];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i,1] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i,2] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[2];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i,3] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i,0] = coreanalyzerWorkload[0].gReadLensSum[0];
            CoreAnalyzerWorkload.gReadLensSum[i,1] = coreanalyzerWorkload[0].gReadLensSum[1];
            CoreAnalyzerWorkload.gReadLensSum[i,2] = coreanalyzerWorkload[0].gReadLensSum[2];
            CoreAnalyzerWorkload.gReadLensSum[i,3] = coreanalyzerWorkload[0].gReadLensSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i,4] = coreanalyzerWorkload[0].gReadLensSum[4];
            CoreAnalyzerWorkload.gReadLensSum[i,5] = coreanalyzerWorkload[0].gReadLensSum[5];
            CoreAnalyzerWorkload.gReadLensSum[i,6] = coreanalyzerWorkload[0].gReadLensSum[6];
            CoreAnalyzerWorkload.gReadLensSum[i,7] = coreanalyzerWorkload[0].gReadLensSum[7];
            CoreAnalyzerWorkload.gWriteLensSum[i,0] = coreanalyzerWorkload[0].gWriteLensSum[0];
            CoreAnalyzerWorkload.gWriteLensSum[i,1] = coreanalyzerWorkload[0].gWriteLensSum[1];
            CoreAnalyzerWorkload.gWriteLensSum[i,2] = coreanalyzerWorkload[0].gWriteLensSum[2];
            CoreAnalyzerWorkload.gWriteLensSum[i,3] = coreanalyzerWorkload[0].gWriteLensSum[3];
            CoreAnalyzerWorkload.gWriteLensSum[i,4] = coreanalyzerWorkload[0].gWriteLensSum[4];
            CoreAnalyzerWorkload.gWriteLensSum[i,5] = coreanalyzerWorkload[0].gWriteLensSum[5];
            CoreAnalyzerWorkload.gWriteLensSum[i,6] = coreanalyzerWorkload[0].gWriteLensSum[6];
            CoreAnalyzerWorkload.gWriteLensSum[i,7] = coreanalyzerWorkload[0].gWriteLensSum[7];
            CoreAnalyzerWorkload.gAligment4kSum[i,0] = coreanalyzerWorkload[0].gAligment4kSum[0];
            CoreAnalyzerWorkload.gAligment4kSum[i,1] = coreanalyzerWorkload[0].gAligment4kSum[1];
            CoreAnalyzerWorkload.gAligment4kSum[i,2] = coreanalyzerWorkload[0].gAligment4kSum[2];
            CoreAnalyzerWorkload.gAligment4kSum[i,3] = coreanalyzerWorkload[0].gAligment4kSum[3];
        }

        private void CloseProcess()
        {
            Close();
            // Environment.Exit ends the whole process with the current exit code, including any
            // other open windows, not only this one.
            System.Environment.Exit(System.Environment.ExitCode);
        }

        #endregion

        /// <summary>
        /// Sends the total device count and the connection fields from SettingLog to the native
        /// upload routine with a fixed mode argument of 1. The int result is not kept.
        /// </summary>
        public void TransferFileToServer()
        {
            lpDLLTransferFileToServer(DriveInfoLog.TotDevCnt,SettingLog.IP,SettingLog.UserName,SettingLog.Password,SettingLog.Platform,SettingLog.Group, SettingLog.Port, 1);
        }

        /// <summary>
        /// Moves to the previous partition. With no partitions, or when already at 0, it does
        /// nothing, so CurrPart never goes below 0.
        /// </summary>
        private void Btn_Part_Sel_Left_Control_Click(object sender, RoutedEventArgs e)
        {
            int idx = DriveInfoLog.CurrDev;

            if (DriveInfoLog.DriveLetterCnt[idx] == 0)
            {
                return;
            }

            if (DriveInfoLog.CurrPart == 0)
            {
                return;
            }

            DriveInfoLog.CurrPart--;
            ShowCapacityUsageChart();
        }

        /// <summary>
        /// Moves to the next partition. It stops at DriveLetterCnt − 1, so with 3 letters CurrPart
        /// can reach 2 and no higher.
        /// </summary>
        private void Btn_Part_Sel_Right_Control_Click(object sender, RoutedEventArgs e)
        {
            int idx = DriveInfoLog.CurrDev;

            if (DriveInfoLog.DriveLetterCnt[idx]==0)
            {
                return;
            }

            if (DriveInfoLog.CurrPart >= DriveInfoLog.DriveLetterCnt[idx] - 1)
            {
                return;
            }

            DriveInfoLog.CurrPart++;
            ShowCapacityUsageChart();
        }

        private void button_Change_Lifetime_Mode_Click(object sender, RoutedEventArgs e)
        {
            // Any value other than TOTAL_LIFETIME, including the starting 0 if it differs from
            // TOTAL_LIFETIME, becomes TOTAL_LIFETIME; TOTAL_LIFETIME becomes RATED_LIFETIME.
            if (lifetimeMode != (int)LIFETIME_REFER.TOTAL_LIFETIME)
            {
                lifetimeMode = (int)LIFETIME_REFER.TOTAL_LIFETIME;
            }
            else
            {
                lifetimeMode = (int)LIFETIME_REFER.RATED_LIFETIME;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh and save are passed to the main window; the cast throws if the main window
            // is another type.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            mainWindow.Refresh();
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            mainWindow.SaveLog();
        }


        /// <summary>
        /// Switches the window to the device chosen in the combo box and redraws it. An empty item
        /// value is ignored.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var Value = ComboUtil.GetItem(sender as ComboBox).Value;

            if (Value == "")
                return;

            // int.Parse throws FormatException on text that is not a number. CurrPart is reset
            // before the negative check, so it is reset even when no redraw follows.
            DriveInfoLog.CurrDev = int.Parse(Value);
            DriveInfoLog.CurrPart = 0;

            // A negative index is stored but not drawn, because every Show method would index the
            // logs with it.
            if (DriveInfoLog.CurrDev < 0)
                return;

            OnWindowDriveInfo();
        }

        private void SetDriveModelDisplay(WindowSMART window_smart)
        {
            // Builds text such as "Disk 1     ModelName", with five spaces between the physical
            // number and the model.
            string str = "Disk "+DriveInfoLog.Phyno[DriveInfoLog.CurrDev] +"     "+DriveInfoLog.ModelName[DriveInfoLog.CurrDev];

            window_smart.label_ModelName.Content = str;
        }

        /// <summary>
        /// Disables the button and reads the voltage at once. A thread-pool item then waits five
        /// seconds and clears the value again, so the reading is shown only briefly.
        /// </summary>
        private void btn_voltage_refresh_Click(object sender, RoutedEventArgs e)
        {
            this.btn_voltage_refresh.IsDefault = true;
            this.btn_voltage_refresh.IsEnabled = false;
            ShowVoltageStatus();

            ThreadPool.QueueUserWorkItem((o) =>
            {
                Thread.Sleep(5000);
                // UI controls can only be changed on the dispatcher thread, so the clear runs
                // through Dispatcher.Invoke. The pool thread waits until ClearVoltageValue has
                // finished.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(ClearVoltageValue), "");
            });
        }

        /// <summary>
        /// Reads the voltage for the current drive and marks it high, low or OK against a base
        /// voltage and tolerance that depend on form factor.
        /// </summary>
        private void ShowVoltageStatus()
        {
            int idx = DriveInfoLog.CurrDev;
            int phyno = DriveInfoLog.Phyno[idx];
            int busType = DriveInfoLog.busType[idx];
            int scsiCmdSupportType = DriveInfoLog.scsiCmdSupportType[idx];
            int formFactor = DriveInfoLog.FormFactor[idx];
            // The native result is divided by 1000 so it can be compared with the base values 5
            // and 3.3 below. The label shows this scaled value.
            double voltage = (double)lpDLLGetVoltageValue(phyno, busType, scsiCmdSupportType) / 1000;
            // These defaults, 3.3 with a tolerance of 0.165 (5 %), apply to any form factor not
            // listed in the switch.
            double base_value = 3.3, thres = 0.165;
            label_voltage_value.Content = voltage;

            switch (formFactor)
            {
                // 2.5-inch drives use 5 ± 0.5, so OK runs from 4.5 to 5.5. mSATA and M.2 2230 use
                // 3.3 ± 0.165, so OK runs from 3.135 to 3.465.
                case (int)FormFactorType.standard_2_5inch:
                    base_value = 5;
                    thres = base_value * 0.1;
                    break;
                case (int)FormFactorType.mSATA:
                    base_value = 3.3;
                    thres = base_value * 0.05;
                    break;
                case (int)FormFactorType.M_dot_2_2230:
                    base_value = 3.3;
                    thres = base_value * 0.05;
                    break;
                default:
                    break;
            }

            // The comparisons are strict, so a value exactly on a bound, such as 5.5 for a
            // 2.5-inch drive, counts as OK. Exactly one of the three images is visible afterward.
            if (voltage > base_value + thres)
            {
                imgVoltageStatusOK.Visibility = Visibility.Hidden;
                imgVoltageStatusHigh.Visibility = Visibility.Visible;
                imgVoltageStatusLow.Visibility = Visibility.Hidden;
            }
            else if (voltage < base_value - thres)
            {
                imgVoltageStatusOK.Visibility = Visibility.Hidden;
                imgVoltageStatusHigh.Visibility = Visibility.Hidden;
                imgVoltageStatusLow.Visibility = Visibility.Visible;
            }
            else
            {
                imgVoltageStatusOK.Visibility = Visibility.Visible;
                imgVoltageStatusHigh.Visibility = Visibility.Hidden;
                imgVoltageStatusLow.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Undoes the button changes made by btn_voltage_refresh_Click and clears the shown value.
        /// The string argument is not used.
        /// </summary>
        private void ClearVoltageValue(string str)
        {
            btn_voltage_refresh.IsDefault = false;
            btn_voltage_refresh.IsEnabled = true;
            label_voltage_value.Content = "";
        }

    }
}
