/*
 * Scans the machine's drives through native calls into SSDWidgetFunc.dll, copies each drive's
 * identity, SMART, health, lifetime, workload and analyzer data into shared static logs indexed by
 * device number, and switches between page windows that display those logs. A scan (RefreshUpdate)
 * first probes RAID ports through CSMI when the DLL reports that mode, then probes six physical
 * drive positions. For each drive found it calls GetDriveInfo first and then the health, lifetime,
 * workload and analyzer readers, which depend on the fields GetDriveInfo stored. Most native
 * readers hand back an unmanaged pointer that is marshalled into a one-element scratch array and
 * copied into the logs at once, so the logs, not the arrays, carry state between pages.
 * DriveInfoLog.CurrDev selects the drive every page shows; the combo boxes, the four drive tabs
 * with their shift offset and the page buttons update it and redraw, while a timer, the
 * power-resume event and the refresh button re-run the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Windows.Interop;
using System.IO;
using Microsoft.Win32;

using ChartDirector;
using System.Threading;
using System.Windows.Threading;
using System.Security.Principal;
using HelperLib;

namespace SSDWidget
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Native entry points of SSDWidgetFunc.dll. The drive-reading calls return their result
        /// through the ref IntPtr argument, which the callers below turn into managed structures
        /// with Marshal.PtrToStructure; the code here only reads through that pointer and does not
        /// free it.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "TestDLL")]
        public static extern void lpDLLTestDLL(char[,] str);

        /// <summary>
        /// Returns nonzero when a drive is found at physical position phyno; a zero result makes
        /// GetDriveList try the NVMe variant next.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveList")]
        public static extern int lpDLLGetDriveList(int phyno, int index);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetNVMeDriveList")]
        public static extern int lpDLLGetNVMeDriveList(int phyno, int index);

        /// <summary>
        /// Takes no device argument. Every caller here invokes it directly after a list call for
        /// the position being read, and the result is read as a DRIVE_INFO.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveInfo")]
        public static extern int lpDLLGetDriveInfo(ref IntPtr ptr);

        /// <summary>
        /// Health input for non-NVMe drives: block counts, thresholds, erase average, protect mode
        /// and PE cycle limit, all taken from DriveInfoLog by GetHealthStatus. The result is read
        /// as a HEALTH_STATUS.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetHealthStatus")]
        public static extern int lpDLLGetHealthStatus(ref IntPtr ptr, int index, string smartVer, int Sol, ulong currfree, ulong freethreshold, ulong laterbad, ulong badthreshold, ulong avgers, ulong protecmode, int pecycle);

        /// <summary>
        /// NVMe counterpart of the health call, in which spare percentages take the place of the
        /// block counts.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetHealthStatus")]
        public static extern void lpDLLPCIeGetHealthStatus(ref IntPtr ptr, int index, int AvailSpare, int AvailSpareThreshold, ulong protecmode, ulong avgers, int pecycle);

        /// <summary>
        /// Lifetime input for non-NVMe drives, including serial number and power-on hours; the
        /// result is read as a LIFETIME_STATUS.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetLifetimeStatus")]
        public static extern int lpDLLGetLifetimeStatus(ref IntPtr ptr, int sol, string sn, int index, ulong avgers, int pecycle, ulong pwrhrs);

        /// <summary>
        /// The NVMe lifetime call needs only the drive's percentage-used value.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetLifetimeStatus")]
        public static extern void lpDLLPCIeGetLifetimeStatus(ref IntPtr ptr, int index, int percentused);


        /// <summary>
        /// Workload figures are derived from the serial number and the total sectors written; the
        /// result is read as a WORKLOAD_STATUS.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetWorkloadStatus")]
        public static extern int lpDLLGetWorkloadStatus(ref IntPtr ptr, string sn, int index, ulong totsec);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "SMARTSelfTest")]
        public static extern int lpDLLSMARTSelfTest(int mode, int phyno);

        /// <summary>
        /// Used by GetTRIMPara once per drive-letter slot, with letteridx as the slot and letter as
        /// its stored drive letter.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetTRIMInfo")]
        public static extern int lpDLLGetTRIMInfo(ref IntPtr ptr, int phyno, int letteridx, char letter);

        /// <summary>
        /// Sends data for m_devcnt drives to the configured server using the stored connection
        /// settings; TransferFileToServer calls it with mode 1.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "TransferFileToServer")]
        public static extern int lpDLLTransferFileToServer(int m_devcnt, string ip, string username, string password, string platform, string group, int port, int mode);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerReadLog")]
        public static extern int lpDLLCoreAnalyzerReadLog(int phyno, int logaddr, ref IntPtr ptr);

        /// <summary>
        /// First-format analyzer summary, addressed by physical number rather than device index;
        /// the result is read as CORE_ANALYZER_WORKLOAD.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload(int phyno, ref IntPtr ptr);

        /// <summary>
        /// Second-format analyzer data for non-NVMe drives, read as CORE_ANALYZER_WORKLOAD2 when
        /// the first read reports LogVersion 2.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload2")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload2(int phyno, ref IntPtr ptr);

        /// <summary>
        /// NVMe variant of the second-format analyzer read.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "NVMeCoreAnalyzerCalculateWorkload2")]
        public static extern bool lpDLLNVMeCoreAnalyzerCalculateWorkload2(int phyno, ref IntPtr ptr);

        /// <summary>
        /// Fills the six caller-supplied bytes in place, which is why the array is marshalled
        /// In/Out with a fixed size of 6. GetSSDBackupTime treats a return of 0 as success.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetBackupTime", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLGetBackupTime(int phyno, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] data);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "NVMeCryptoErase")]
        public static extern int lpDLLNVMeCryptoErase(int phyno);

        /// <summary>
        /// Probes one phy behind one SCSI port; a nonzero result means a device answers there, and
        /// RefreshUpdateCSMI then reads it with lpDLLGetDriveInfo.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDeviceListCsmi")]
        public static extern int lpDLLGetDeviceListCsmi(int scsiPort, int phyno);

        /// <summary>
        /// Decides whether RefreshUpdate runs the CSMI port scan before the standard scan.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "isIntelAMDRAID")]
        public static extern bool lpDLLisIntelAMDRAID();

        /// <summary>
        /// Receives the clock fields prepared by RTCSetPresentTime, with the weekday as a single
        /// bit and the year as an offset from 2000.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "RTC_SetTime")]
        public static extern int lpDLLRTC_SetTime(int phyno, int busType, int present_second, int present_min, int present_hour, int present_week, int present_day, int present_month, int present_year);

        /// <summary>
        /// SetSetting calls either this or lpDLLUnregisterStartup at every load, chosen by the
        /// auto_startup key in Setting.ini.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "RegisterStartup")]
        public static extern bool lpDLLRegisterStartup();

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "UnregisterStartup")]
        public static extern bool lpDLLUnregisterStartup();

        /// <summary>
        /// Win32 INI reader that returns def when the file, section or key is missing.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern uint GetPrivateProfileInt(string section, string key, uint def, string filePath);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        /// <summary>
        /// Tray icon built in SetNotifyIcon. It is the way back to the window after OnStateChanged
        /// hides it, and it is hidden and disposed on close and in Btn_Close.
        /// </summary>
        System.Windows.Forms.NotifyIcon notifyIcon1;

        /// <summary>
        /// Like the other page windows, it is created once in the constructor and afterwards only
        /// shown, hidden and refreshed.
        /// </summary>
        public WindowDriveInfo window_drive_info;

        private WindowSMART window_smart;
        /// <summary>
        /// window_tool and window_disk_util are two separate WindowDiskUtil instances. window_tool
        /// backs Btn_Tool_Click and also supplies the snapshot status bytes during a scan, while
        /// window_disk_util backs Btn_Test_Tool_Click.
        /// </summary>
        private WindowDiskUtil window_tool;
        private WindowDiskUtil window_disk_util;
        private WindowDynamicMonitor window_dynamic_monitor;
        private WindowCoreAnalyzerWorkload window_core_analyzer_workload;
        private WindowCoreSnapshot window_coresnapshot;
        private WindowCoreSnapshotLite2 window_coresnapshotlite2;
        private WindowRTC window_rtc;
        private WindowRemoteMonitor window_remote_monitor;
        private WindowSetting window_setting;
        /// <summary>
        /// Recreated each time the About button is pressed.
        /// </summary>
        private WindowAbout window_about;

        /// <summary>
        /// Drive count shared with the tab controls. GetDriveList overwrites it with each list
        /// call's return during a scan, and the scan methods set it to the number of drives found
        /// once they finish with at least one; Btn_Tab_Right_Control_Click uses it as the upper
        /// bound for shifting.
        /// </summary>
        int devCnt = 0;
        /// <summary>
        /// Device index shown on the first tab. Tab k (1 to 4) shows device k - 1 + tabShift, so
        /// with tabShift 2 the tabs show devices 2 to 5, labelled Drive3 to Drive6.
        /// </summary>
        int tabShift = 0;

        private Image image = new Image();
        /// <summary>
        /// Each button image comes as a plain and an _o variant; in this window only the tab pair
        /// is swapped at run time, by switchTab, to mark the selected tab.
        /// </summary>
        private BitmapImage bitmap_btn_disk_info = new BitmapImage();
        private BitmapImage bitmap_btn_disk_info_o = new BitmapImage();
        private BitmapImage bitmap_btn_smart = new BitmapImage();
        private BitmapImage bitmap_btn_smart_o = new BitmapImage();
        private BitmapImage bitmap_btn_tool = new BitmapImage();
        private BitmapImage bitmap_btn_tool_o = new BitmapImage();
        private BitmapImage bitmap_btn_monitor = new BitmapImage();
        private BitmapImage bitmap_btn_monitor_o = new BitmapImage();
        private BitmapImage bitmap_btn_setting = new BitmapImage();
        private BitmapImage bitmap_btn_setting_o = new BitmapImage();
        private BitmapImage bitmap_btn_tab = new BitmapImage();
        private BitmapImage bitmap_btn_tab_o = new BitmapImage();

        private ImageBrush brush_btn_disk_info = new ImageBrush();
        private ImageBrush brush_btn_disk_info_o = new ImageBrush();
        private ImageBrush brush_btn_smart = new ImageBrush();
        private ImageBrush brush_btn_smart_o = new ImageBrush();
        private ImageBrush brush_btn_tool = new ImageBrush();
        private ImageBrush brush_btn_tool_o = new ImageBrush();
        private ImageBrush brush_btn_monitor = new ImageBrush();
        private ImageBrush brush_btn_monitor_o = new ImageBrush();
        private ImageBrush brush_btn_setting = new ImageBrush();
        private ImageBrush brush_btn_setting_o = new ImageBrush();
        private ImageBrush brush_btn_tab = new ImageBrush();
        private ImageBrush brush_btn_tab_o = new ImageBrush();

        /// <summary>
        /// One-element scratch arrays that receive each marshalled native structure. Every read
        /// overwrites element 0 and copies the fields into the static logs straight away, so the
        /// arrays hold only the last drive read.
        /// </summary>
        private DRIVE_INFO[] driveInfo;
        private HEALTH_STATUS[] healthStatus;
        private LIFETIME_STATUS[] lifetimeStatus;
        private WORKLOAD_STATUS[] workloadStatus;
        private TRIM_PARAM[] trimPara;
        private CORE_ANALYZER_INFO[] coreanalyzerInfo;
        private CORE_ANALYZER_WORKLOAD[] coreanalyzerWorkload;
        private CORE_ANALYZER_WORKLOAD2[] coreanalyzerWorkload2;

        private AppDomain appDomain;

        /// <summary>
        /// Created by StartCheckStatusTimer; StopCheckStatusTimer stops whichever instance this
        /// field holds.
        /// </summary>
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// Field initializers run before the constructor body, so the chart library's license is
        /// registered before any page window that draws charts is created.
        /// </summary>
        private string s = ChartDirector.Chart.setLicenseCode("CHARTDIRECTOR-LICENSE-CODE");

        /// <summary>
        /// Set to true when ThreadRefresh starts and back to false at the end of a scan that finds
        /// drives.
        /// </summary>
        bool flag_refresh = false;

        /// <summary>
        /// Non-null only while a threaded refresh shows its progress dialog. ThreadRefresh uses it
        /// to refuse a second refresh, and RefreshUpdate closes it and clears it when done.
        /// </summary>
        private WindowProgressDialog window_progress_dialog;

        /// <summary>
        /// Wires system and window events, builds the tray icon and brushes, allocates the scratch
        /// arrays and creates every page window once. Drive scanning does not start here but in
        /// SSDWidget_Loaded.
        /// </summary>
        public MainWindow()
        {
            // Must run before anything touches named XAML controls such as Label_Tab1 or
            // Btn_CoreSnapshotLite2 further down.
            InitializeComponent();

            /* System - Power change */
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerChange);

            // The portable provider must be applied before any Settings.Default value is read.
            // SetLanguageItem and SetSetting both depend on the settings file being the one named
            // here.
            Bluegrams.Application.PortableSettingsProvider.SettingsFileName = "setting.config";
            Bluegrams.Application.PortableSettingsProvider.ApplyProvider(SSDWidget.Properties.Settings.Default);

            CulturesHelper ch = new CulturesHelper();
            // A second launch of the same executable kills the older process, matched by full
            // module path, so the newest instance is the one that keeps running.
            Process instance = GetRunningInstance();
            if (instance != null)
            {                
                instance.Kill();
            }

            // The size and location handlers keep the owned page windows aligned with this window;
            // the state handler only logs.
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(Window_SizeChanged);
            this.StateChanged += new System.EventHandler(Window_StateChanged);
            this.LocationChanged += new System.EventHandler(Window_LocationChanged);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // OnStateChanged hides the window when it is minimized, and the tray icon is then the
            // way back to it.
            SetNotifyIcon();
            SetButtonBrush();

            // Allocated before any scan, since GetDriveInfo and the other readers index element 0
            // of these arrays.
            driveInfo = new DRIVE_INFO[1];
            healthStatus = new HEALTH_STATUS[1];
            lifetimeStatus = new LIFETIME_STATUS[1];
            workloadStatus = new WORKLOAD_STATUS[1];
            trimPara = new TRIM_PARAM[1];
            coreanalyzerInfo = new CORE_ANALYZER_INFO[1];
            coreanalyzerWorkload = new CORE_ANALYZER_WORKLOAD[1];
            coreanalyzerWorkload2 = new CORE_ANALYZER_WORKLOAD2[1];

            // Every page window is created here once and reused; the page buttons only show, hide
            // and refresh them.
            window_drive_info = new WindowDriveInfo();

            window_smart = new WindowSMART();

            window_tool = new WindowDiskUtil();

            window_disk_util = new WindowDiskUtil();

            window_dynamic_monitor = new WindowDynamicMonitor();
            window_core_analyzer_workload = new WindowCoreAnalyzerWorkload();
            window_coresnapshot = new WindowCoreSnapshot();
            window_coresnapshotlite2 = new WindowCoreSnapshotLite2();
            window_rtc = new WindowRTC();
            window_remote_monitor = new WindowRemoteMonitor();
            window_setting = new WindowSetting();

            // Tab 1 starts as the selected tab, matching the highlighted Btn_Tab1 brush set by
            // SetButtonBrush.
            Label_Tab1.IsManipulationEnabled = true;


            // The Lite2 snapshot button starts as the default, matching the page that is shown
            // after loading.
            Btn_CoreSnapshotLite2.IsDefault = true;

            // Called last because it writes window_setting.comboBox_Selec_Lang, which exists only
            // after window_setting is created above.
            SetLanguageItem();
        }
        /// <summary>
        /// On resume from sleep the drives are rescanned with the progress dialog; every other
        /// power mode is ignored.
        /// </summary>
        private void OnPowerChange(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    ThreadRefresh();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses the UI language once and remembers it. On first run the current culture is
        /// stored and InitialLanguage is set; on later runs the stored culture is used. Only ja-JP
        /// selects Japanese (combo index 1), and every other culture, such as de-DE, falls back to
        /// en-US (index 0).
        /// </summary>
        private void SetLanguageItem()
        {
            CultureInfo ci = SSDWidget.Properties.Settings.Default.DefaultCulture;

            if (false == SSDWidget.Properties.Settings.Default.InitialLanguage)
            {
                ci = CultureInfo.CurrentCulture;

                SSDWidget.Properties.Settings.Default.DefaultCulture = ci;
                SSDWidget.Properties.Settings.Default.InitialLanguage = true;

                // Saved immediately, so the first-run choice persists even if the program ends
                // without reaching SaveSetting.
                SSDWidget.Properties.Settings.Default.Save();

            }
            else
            {
                ci = SSDWidget.Properties.Settings.Default.DefaultCulture;
            }

            if (ci.ToString() == "ja-JP")
            {
                SettingLog.Language = "ja-JP";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 1;
            }
            else if (ci.ToString() == "en-US")
            {
                SettingLog.Language = "en-US";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 0;
            }
            else
            {
                SettingLog.Language = "en-US";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 0;
            }
        }
     
        /// <summary>
        /// Finds another process with the same process name and the same executable path, skipping
        /// this one, and returns the first match or null. Comparing the path keeps same-named
        /// programs from other folders out of the match.
        /// </summary>
        public static Process GetRunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            String currentFileName = currentProcess.MainModule.FileName;
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (process.MainModule.FileName == currentFileName)
                    if (process.Id != currentProcess.Id)
                        return process;
            }
            return null;
        }

        /// <summary>
        /// Shows the Lite2 page one second after the call. A pool thread does the sleeping and then
        /// marshals InitialDialog onto the UI thread with Dispatcher.Invoke, so the UI stays
        /// responsive during the wait.
        /// </summary>
        private void ThreadInitialDialog()
        {
            int mode = 0;

            System.Windows.Controls.ProgressBar prgbar = null;

            // The worker only delays; all UI work happens inside the invoked InitialDialog.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(1000);
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action<System.Windows.Controls.ProgressBar, int>(InitialDialog),
                    prgbar, mode
                );
            });
        }

        /// <summary>
        /// Same body as the parameterless overload; this signature lets ThreadInitialDialog invoke
        /// it through an Action&lt;ProgressBar, int&gt;.
        /// </summary>
        private void InitialDialog(System.Windows.Controls.ProgressBar prgbar, int mode)
        {
            window_coresnapshotlite2.SetLocate(this.Top, this.Left);
            window_coresnapshotlite2.Show();
        }
           
        /// <summary>
        /// Places the Lite2 snapshot page at this window's position and shows it; SSDWidget_Loaded
        /// calls it after the first scan.
        /// </summary>
        private void InitialDialog()
        {
            window_coresnapshotlite2.SetLocate(this.Top, this.Left);
            window_coresnapshotlite2.Show();
        }

        /// <summary>
        /// Left clicks on the four tab labels act like clicks on the matching tab buttons, and a
        /// left press anywhere else drags the window. The left-button check matters because
        /// Window.DragMove throws unless the left button is down.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if(sender.Equals(Label_Tab1))
                {
                    Btn_Tab1_Click(sender, e);
                }
                else if(sender.Equals(Label_Tab2))
                {
                    Btn_Tab2_Click(sender, e);
                }
                else if (sender.Equals(Label_Tab3))
                {
                    Btn_Tab3_Click(sender, e);
                }
                else if (sender.Equals(Label_Tab4))
                {
                    Btn_Tab4_Click(sender, e);
                }
                else
                {
                    this.DragMove();
                }
            }
        }

        /// <summary>
        /// Starts the periodic status check. The interval setting is in hours and is converted to
        /// milliseconds, so a CheckStatusTime of 2 gives 2 * 60 * 60 * 1000 = 7,200,000 ms. A new
        /// Timer is created on each call.
        /// </summary>
        public void StartCheckStatusTimer()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Interval = SettingLog.CheckStatusTime * 60 * 60 * 1000;
            timer.Tick += new EventHandler(timer_Tick);//委托   
            timer.Start();

            // Flag shared through SettingLog; StopCheckStatusTimer clears it.
            SettingLog.isTimerRunning = true;
        }

        /// <summary>
        /// Stops the timer if one was created and clears the running flag either way.
        /// </summary>
        public void StopCheckStatusTimer()
        {
            if (timer != null)
            {
                timer.Stop();
            }

            SettingLog.isTimerRunning = false;
        }

        /// <summary>
        /// A Windows Forms timer ticks through the UI message loop, so Refresh can touch controls
        /// directly. The log is saved after the rescan so that it holds fresh values.
        /// </summary>
        public void timer_Tick(object sender, EventArgs e)
        {
            Refresh();

            if (SettingLog.isAutoSave)
            {
                window_setting.SaveLog(SettingLog.LogPath);
            }
        }

        /// <summary>
        /// Builds the tray icon from an embedded .ico resource and a two-item context menu.
        /// Double-click and Open both show the window and restore its state, undoing the Hide done
        /// by OnStateChanged; Close closes the window, which raises its Closing event.
        /// </summary>
        private void SetNotifyIcon()
        {
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon();
            Uri uri = new Uri("pack://application:,,,/image/DriveInfo/SMART.ico");
            Stream iconStream = System.Windows.Application.GetResourceStream(uri).Stream;
            notifyIcon1.Icon = new System.Drawing.Icon(iconStream);
            notifyIcon1.Visible = true;

            notifyIcon1.DoubleClick += delegate(object sender, EventArgs args)
            {
                this.Show();
                this.WindowState = WindowState.Normal;
            };

            System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();

            System.Windows.Forms.MenuItem item1 = new System.Windows.Forms.MenuItem();
            item1.Text = @"Close";
            item1.Click += delegate(object e, EventArgs i)
            {
                this.Close();
            };

            System.Windows.Forms.MenuItem item2 = new System.Windows.Forms.MenuItem();
            item2.Text = @"Open";
            item2.Click += delegate(object e, EventArgs i)
            {
                this.Show();
                this.WindowState = WindowState.Normal;
            };

            // Added in this order so the menu reads Open, then Close, even though the Close item
            // is built first.
            menu.MenuItems.Add(item2);
            menu.MenuItems.Add(item1);

            notifyIcon1.ContextMenu = menu;
        }

        /// <summary>
        /// Returns true when more than one process shares this process's name, this one included.
        /// </summary>
        private bool CheckProcess()
        {
            Process[] process1 = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (process1.Length > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The window handle exists only from OnSourceInitialized on, so this is the earliest place
        /// to attach a hook to its message processing.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Sees every Win32 message sent to this window. WM_DEVICECHANGE is matched but takes no
        /// action; the method returns zero and leaves handled false for all messages, so WPF's own
        /// processing continues unchanged.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg,
                               IntPtr wParam, IntPtr lParam,
                               ref bool handled)
        {
            switch (msg)
            {
                case 537: // WM_DEVICECHANGE
                    break;

            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Synchronous rescan without the progress dialog, used by the timer and the refresh
        /// button. It blocks the UI thread until RefreshUpdate returns and then forces a layout
        /// pass on the application's main window.
        /// </summary>
        public void Refresh()
        {
            RefreshUpdate(null, 0);

            MainWindow mw = (MainWindow)App.Current.MainWindow;
            mw.UpdateLayout();
        }

        /// <summary>
        /// Rescan with a modal progress dialog. The pool thread marshals RefreshUpdate straight
        /// back to the UI thread, so the scan runs inside the message loop that ShowDialog starts,
        /// and RefreshUpdate closes the dialog, which ends ShowDialog. A call made while the dialog
        /// exists or while a scan is running returns at once.
        /// </summary>
        public void ThreadRefresh()
        {
            int mode = 0;

            System.Windows.Controls.ProgressBar prgbar = null;

            // Set before the guards, so it becomes true even when this call then returns without
            // scanning.
            flag_refresh = true;


            if (window_progress_dialog != null)
            {
                return;
            }

            if (DriveInfoLog.isRefreshUpdating)
            {
                return;
            }

            // Created before the work item is queued, so later calls to ThreadRefresh see it and
            // return at once.
            window_progress_dialog = new WindowProgressDialog();
            // Dispatcher.Invoke blocks the pool thread until the UI thread has finished
            // RefreshUpdate.
            ThreadPool.QueueUserWorkItem(o =>
            {
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action<System.Windows.Controls.ProgressBar, int>(RefreshUpdate),
                    prgbar, mode
                );
            });
 
            // The dialog's timer is started before ShowDialog because ShowDialog does not return
            // until the queued scan closes the dialog.
            window_progress_dialog.dispatcherTimer.Start();
            window_progress_dialog.ShowDialog();
        }


        /// <summary>
        /// Core scan. It clears the device count and both drive combos, runs the CSMI port scan
        /// when lpDLLisIntelAMDRAID returns true, then runs the standard scan, which appends after
        /// any CSMI devices. With no drive found it shows a message and ends the process. The
        /// isRefreshUpdating flag makes a nested call only close the progress dialog and return.
        /// </summary>
        private void RefreshUpdate(System.Windows.Controls.ProgressBar prgbar, int mode)
        {
            // Reached when a scan is already running; it only closes a progress dialog, if any, so
            // that the dialog's ShowDialog can return.
            if (DriveInfoLog.isRefreshUpdating)
            {
                if (window_progress_dialog != null)
                {
                    window_progress_dialog.dispatcherTimer.Stop();
                    window_progress_dialog.Close();
                    window_progress_dialog = null;
                }
                return;
            }
            // Set before any work and cleared only at the very end, so calls that arrive during
            // the scan see it as running.
            DriveInfoLog.isRefreshUpdating = true;

            // Resetting TotDevCnt makes device numbering start at 0 for the CSMI scan, and the
            // standard scan then continues from whatever count the CSMI scan left.
            DriveInfoLog.TotDevCnt = 0;
            // Both combos are emptied first because GetDriveInfo appends one item per accepted
            // device.
            window_drive_info.comboBox_Selec_Drive.Items.Clear();
            comboBox_Selec_Drive.Items.Clear();


            /* check SATA is Intel / AMD / MARVELL RAID mode */
            if(lpDLLisIntelAMDRAID())
            {
                
                // The CSMI scan runs first, so devices found through it receive the lowest
                // indices.
                RefreshUpdateCSMI(prgbar, mode);
            }
            
            // Runs even after a CSMI scan; it starts at DriveInfoLog.TotDevCnt, so standard
            // devices get indices after the CSMI ones.
            RefreshUpdateStandard(prgbar, mode);
            


            // CloseProcess ends the process through Environment.Exit, so when no drive is found
            // the lines below are not reached.
            if (DriveInfoLog.TotDevCnt == 0)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("There is no Calteno SSD").ToString(), false);
                WMD.ShowDialog();

                CloseProcess();
            }

            if (window_progress_dialog != null)
            {
                window_progress_dialog.dispatcherTimer.Stop();
                window_progress_dialog.Close();
                window_progress_dialog = null;
            }

            // Shows the default page, the Lite2 snapshot view, once the logs are filled; while a
            // test is running it only records that a refresh happened.
            Back_to_Disk_Info();

            DriveInfoLog.isRefreshUpdating = false;
        }

        /// <summary>
        /// Standard scan over physical positions 0 to 5. Each position gets up to two attempts: a
        /// zero list result means no drive there, and GetDriveInfo returning false (empty firmware
        /// string) leads to one retry. Found drives are numbered from the incoming TotDevCnt, so
        /// after a CSMI scan with 2 devices the first drive found here becomes device 2.
        /// </summary>
        private void RefreshUpdateStandard(System.Windows.Controls.ProgressBar prgbar, int mode)
        {
            int devcnt = DriveInfoLog.TotDevCnt;
            int raidcnt = 0;
            for (int phyno = 0; phyno < 6; phyno++)
            {
                int ret = 0;
                // ret keeps the last list result, so it stays nonzero when a drive was listed even
                // if both GetDriveInfo attempts returned false.
                for (int num = 0; num < 2; num++)
                {
                    ret = GetDriveList(phyno, devcnt);
                    GC.Collect();

                    if (ret == 0)
                    {
                        break;
                    }

                    // true means the firmware string was non-empty and slot devcnt is filled;
                    // false retries the position once.
                    if (GetDriveInfo(devcnt, raidcnt))
                    {
                        break;
                    }

                    GC.Collect();
                }
                if (ret != 0)
                {
                    // Only drives reporting CoreSnapshotVersion 2 (the Lite2 page) are kept by the
                    // standard scan. Any other version removes the drive's combo items, and its
                    // index is reused for the next physical drive.
                    if (DriveInfoLog.CoreSnapshotVersion[devcnt] == 2)
                    {
                        // Steps for drives that are kept: the snapshot system is readied, the
                        // backup time read, and the snapshot status bytes fetched through
                        // window_tool. Only the bytes at indices 0 to 4, 15 and 16 are copied into
                        // per-device DriveInfoLog fields.
                        window_coresnapshotlite2.DoCoresnapshotSystemReady(phyno);
                        GetSSDBackupTime(devcnt);

                        // Twenty-byte buffer that GetCoresnapshotStatus fills through the ref
                        // argument.
                        byte[] data = new byte[20];
                        window_tool.GetCoresnapshotStatus(phyno, ref data);

                        // Stored at index devcnt, the same slot GetDriveInfo just filled.
                        DriveInfoLog.CoresnapshotMode[devcnt] = data[0];
                        DriveInfoLog.CoresnapshotAbortErrorCode[devcnt] = data[1];
                        DriveInfoLog.CoresnapshotSystemReadyStatus[devcnt] = data[2];
                        DriveInfoLog.CoresnapshotAutoRecoveryStatus[devcnt] = data[3];

                        DriveInfoLog.CoresnapshotBootFailedCounts[devcnt] = data[4];
                        DriveInfoLog.CoresnapshotBootFailedTimes[devcnt] = data[15];
                        DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[devcnt] = data[16];
                    }
                    else
                    {
                        ret = 0;
                        // Items are removed by value, the device index string, from both combos,
                        // since GetDriveInfo has already added them.
                        ComboUtil.RemoveItem(window_drive_info.comboBox_Selec_Drive, devcnt.ToString());
                        ComboUtil.RemoveItem(comboBox_Selec_Drive, devcnt.ToString());
                        continue;
                    }


                    // Order matters: health, lifetime and workload read fields that GetDriveInfo
                    // just stored for this index, and ShowHealthMessage reads the status that
                    // GetHealthStatus writes.
                    GetHealthStatus(devcnt);
                    // The dialog is only queued here; it appears after the scan yields to the
                    // dispatcher.
                    ShowHealthMessage(devcnt);
                    GC.Collect();
                    GetLifetimeStatus(devcnt);
                    GC.Collect();
                    GetWorkLoadStatus(devcnt);
                    GC.Collect();
                    // The first analyzer read records LogVersion, which decides whether the
                    // second-format read follows and overwrites the shared summary values.
                    CoreAnalyzerReadSMARTLog(devcnt);
                    GC.Collect();

                    if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                    {
                        CoreAnalyzerReadSMARTLog2(devcnt);
                    }

                    // Only a fully read drive advances the device index.
                    devcnt++;
                }
            }

            /* if SSD not match */
            if (devcnt == 0)
            {
                // Zero here means neither the CSMI scan nor this scan found a drive; the counters
                // are left as they are and RefreshUpdate reports the empty result.
                return;
            }

            // Both counters are set only when at least one drive exists.
            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;

            // Selecting index 0 in both combos makes the first listed drive the visible one after
            // every full scan.
            window_drive_info.comboBox_Selec_Drive.SelectedIndex = 0;
            comboBox_Selec_Drive.SelectedIndex = 0;
            // Runs after the counters and selection are set, since it reads the feature flags of
            // DriveInfoLog.CurrDev.
            SetMainButtonStatus();

            // Uploads only when the server connection is enabled in settings.
            if (SettingLog.isConnect)
            {
                TransferFileToServer();
            }

            // The tabs, the drive information page and the settings page are refreshed last, when
            // the logs hold the complete scan.
            TabSetting(devCnt);
            OnWindowDriveInfo();
            window_setting.SetControlItem();

            flag_refresh = false;
        }

        /// <summary>
        /// Decides which feature buttons appear for the current drive: all five start visible and
        /// rules collapse them. RAID drives lose every button except the Lite2 one; missing RTC or
        /// analyzer support hides those buttons; without snapshot support both snapshot buttons go,
        /// and with it version 1 keeps only CoreSnapshot and version 2 keeps only
        /// CoreSnapshotLite2. A non-RAID drive with full support and snapshot version 3 shows
        /// Dynamic Workload, RTC and Core Analyzer only.
        /// </summary>
        public void SetMainButtonStatus()
        {
            Grid_Dynamic_Workload.Visibility = Visibility.Visible;
            Grid_RTC.Visibility = Visibility.Visible;
            Grid_CoreAnalyzer.Visibility = Visibility.Visible;
            Grid_CoreSnapshot.Visibility = Visibility.Visible;
            Grid_CoreSnapshotLite2.Visibility = Visibility.Visible;

            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                Grid_Dynamic_Workload.Visibility = Visibility.Collapsed;
                Grid_RTC.Visibility = Visibility.Collapsed;
                Grid_CoreAnalyzer.Visibility = Visibility.Collapsed;
                Grid_CoreSnapshot.Visibility = Visibility.Collapsed;
            }

            if (DriveInfoLog.isRTCSupport[DriveInfoLog.CurrDev] == false)
            {
                Grid_RTC.Visibility = Visibility.Collapsed;
            }

            if (DriveInfoLog.isCoreAnalyzerSupport[DriveInfoLog.CurrDev] == false)
            {
                Grid_CoreAnalyzer.Visibility = Visibility.Collapsed;
            }

            if (DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev] == false)
            {
                Grid_CoreSnapshot.Visibility = Visibility.Collapsed;

                Grid_CoreSnapshotLite2.Visibility = Visibility.Collapsed;
            }
            else
            {
                if(DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 1)
                {
                    Grid_CoreSnapshot.Visibility = Visibility.Collapsed;
                }

                if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 2)
                {
                    Grid_CoreSnapshotLite2.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole device list while keeping the selected index. This is used after the
        /// write-protect state changes, and it also reloads the CoreAnalyzer logs.
        /// </summary>
        public void WriteProtectRefreshUpdate()
        {
            // Saved before the combos are cleared and written back after, so the selection
            // restored at the end points at the same index as before.
            int cmbboxind = DriveInfoLog.CurrDev;

            window_drive_info.comboBox_Selec_Drive.Items.Clear();
            comboBox_Selec_Drive.Items.Clear();

            DriveInfoLog.CurrDev = cmbboxind;

            // Unlike RefreshUpdateStandard, numbering restarts at 0 and there is no
            // snapshot-version filter, health dialog or server upload; raidcnt is passed as 0.
            int devcnt = 0;
            for (int phyno = 0; phyno < 6; phyno++)
            {
                int ret = 0;
                for (int num = 0; num < 2; num++)
                {
                    ret = GetDriveList(phyno, devcnt);
                    GC.Collect();

                    if (ret == 0)
                    {
                        break;
                    }

                    if (GetDriveInfo(devcnt, 0))
                    {
                        break;
                    }

                    GC.Collect();
                }
                if (ret != 0)
                {
                    GetHealthStatus(devcnt);
                    GC.Collect();
                    GetLifetimeStatus(devcnt);
                    GC.Collect();
                    GetWorkLoadStatus(devcnt);
                    GC.Collect();
                    GC.Collect();
                    CoreAnalyzerReadSMARTLog(devcnt);
                    GC.Collect();

                    if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                    {
                        CoreAnalyzerReadSMARTLog2(devcnt);
                    }

                    devcnt++;
                }
            }

            /* if SSD not match */
            if (devcnt == 0)
            {
                return;
            }

            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;


            // The saved index must be below the new drive count for this selection to land on an
            // item.
            window_drive_info.comboBox_Selec_Drive.SelectedIndex = DriveInfoLog.CurrDev;
            comboBox_Selec_Drive.SelectedIndex = DriveInfoLog.CurrDev;

            OnWindowDriveInfo();
        }

        /// <summary>
        /// CSMI scan: probes phys 0 to 5 on SCSI ports 0 to 5, 36 positions in all. Each present
        /// device with a non-empty firmware string is read in full; devices whose probe succeeds
        /// but whose GetDriveInfo returns false are skipped without a retry.
        /// </summary>
        private void RefreshUpdateCSMI(System.Windows.Controls.ProgressBar prgbar, int mode)
        {
            window_drive_info.comboBox_Selec_Drive.Items.Clear();
            comboBox_Selec_Drive.Items.Clear();

            int devcnt = DriveInfoLog.TotDevCnt;
            int raidcnt = 0;

            for (int scsiport = 0; scsiport < 6; scsiport++)
            {
                for (int phyno = 0; phyno < 6; phyno++)
                {
                    // Nonzero means a device answers at this port and phy.
                    int ret = lpDLLGetDeviceListCsmi(scsiport, phyno);
                    GC.Collect();
                    if (ret != 0)
                    {
                        // A false return leaves devcnt unchanged, so the next present device
                        // reuses the slot.
                        if (GetDriveInfo(devcnt, raidcnt))
                        {
                            GetHealthStatus(devcnt);
                            ShowHealthMessage(devcnt);
                            GC.Collect();
                            GetLifetimeStatus(devcnt);
                            GC.Collect();
                            GetWorkLoadStatus(devcnt);
                            GC.Collect();
                            GC.Collect();
                            CoreAnalyzerReadSMARTLog(devcnt);
                            GC.Collect();

                            if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                            {
                                CoreAnalyzerReadSMARTLog2(devcnt);
                            }

                            // The backup time is read only for drives that report snapshot
                            // support.
                            if (DriveInfoLog.isCoresnapshotSupport[devcnt] == true)
                            {

                                GetSSDBackupTime(devcnt);
                            }

                            // raidcnt rises with every accepted device, and GetDriveInfo uses it
                            // as the number in RAID labels, so those numbers follow scan order.
                            devcnt++;
                            raidcnt++;
                            GC.Collect();
                        }
                    }
                }
            }

            /* if SSD not match */
            if (devcnt == 0)
            {
                return;
            }

            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;

            // Trims both combos down to devcnt items when they hold more.
            CheckAndFixComboItem(devcnt);

            window_drive_info.comboBox_Selec_Drive.SelectedIndex = 0;

            comboBox_Selec_Drive.SelectedIndex = 0;

            if (SettingLog.isConnect)
            {
                TransferFileToServer();
            }

            TabSetting(devCnt);
            OnWindowDriveInfo();
            window_setting.SetControlItem();

            flag_refresh = false;
        }

        /// <summary>
        /// Removes items from the end down to index cnt in both combos, so earlier indices stay put
        /// during removal; with 5 items and cnt 3 it removes index 4, then 3. Both combos are taken
        /// to hold the same items in the same order. Equal counts return without a refresh.
        /// </summary>
        private void CheckAndFixComboItem(int cnt)
        {
            int i = window_drive_info.comboBox_Selec_Drive.Items.Count;
            if (i == cnt)
            {
                return;
            }

            for (int index = i - 1; index >= cnt; index--)
            {
                window_drive_info.comboBox_Selec_Drive.Items.RemoveAt(index);
                comboBox_Selec_Drive.Items.RemoveAt(index);
            }

            // Refresh makes both combos rebuild their item views after the removals.
            window_drive_info.comboBox_Selec_Drive.Items.Refresh();
            comboBox_Selec_Drive.Items.Refresh();

        }
        
        /// <summary>
        /// Posts the health dialog instead of showing it inline. The pool thread waits in
        /// Dispatcher.Invoke until the UI thread takes the call, so the dialog appears once the UI
        /// thread next processes dispatcher work rather than in the middle of the scan loop.
        /// </summary>
        private void ShowHealthMessage(int devno)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action<int>(ShowHealthMessageDialog),
                    devno
                );
            });
        }

        /// <summary>
        /// Shows up to two modal messages for one device: a warning for status 2 or an alert for
        /// status 3, then, separately, a replacement notice when the average erase count has
        /// reached the PE cycle limit. A drive with status 3 and an average erase count of 3000
        /// against a limit of 3000 gets both the alert and the notice.
        /// </summary>
        private void ShowHealthMessageDialog(int devno)
        {
            int HEALTH_STATUS_WARNING1 = 2;
            int HEALTH_STATUS_WARNING2 = 3;

            // isShowMessageDialog is true only while one of these modal dialogs is open, so a call
            // for the same device that arrives during that dialog's message loop returns instead
            // of stacking another dialog.
            if (HeathStatusLog.isShowMessageDialog[devno] == true)
            {
                return;
            }

            if (HeathStatusLog.status[devno] == HEALTH_STATUS_WARNING1)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("WARNING").ToString() + "! " + this.FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": " + this.FindResource("Your SSD is reaching its life expectancy. Please back up your data for continuity").ToString(), false);
                HeathStatusLog.isShowMessageDialog[devno] = true;
                WMD.ShowDialog();
                HeathStatusLog.isShowMessageDialog[devno] = false;
            }
            else if (HeathStatusLog.status[devno] == HEALTH_STATUS_WARNING2)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("ALERT").ToString() + "! " + this.FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": " + this.FindResource("Your SSD health is in critical condition. Please back up your data immediately.").ToString(), false);
                HeathStatusLog.isShowMessageDialog[devno] = true;
                WMD.ShowDialog();
                HeathStatusLog.isShowMessageDialog[devno] = false;
            }

            // Independent of the status checks above; the stored average is cast to int before the
            // comparison.
            if ((int)DriveInfoLog.AverageEraseCount[devno] >= DriveInfoLog.PECycle[devno])
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": " + this.FindResource("Erase count on the SSD reaches its limited wear life of the default value.Actual life expectancy varies from the flash type on the SSD. You should schedule the replacement of the SSD.").ToString(), false);
                HeathStatusLog.isShowMessageDialog[devno] = true;
                WMD.ShowDialog();
                HeathStatusLog.isShowMessageDialog[devno] = false;
            }
        }

        /// <summary>
        /// Builds the heading from the Disk resource text, the physical number and the model name
        /// for the SMART and tool pages.
        /// </summary>
        private void SetDriveModelDisplay()
        {
            string DriveModelDisplay = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];

            window_smart.label_ModelName.Content = DriveModelDisplay;
            window_tool.label_ModelName.Content = DriveModelDisplay;
        }

        /// <summary>
        /// Passes the drive count and the stored server settings to the DLL, with mode 1.
        /// </summary>
        public void TransferFileToServer()
        {
            lpDLLTransferFileToServer(DriveInfoLog.TotDevCnt, SettingLog.IP, SettingLog.UserName, SettingLog.Password, SettingLog.Platform, SettingLog.Group, SettingLog.Port, 1);
        }

        /// <summary>
        /// Unloads the separate AppDomain when one is held, then runs a full collection, waits for
        /// pending finalizers and collects generation 0 again.
        /// </summary>
        public void UnLoad()
        {
            if (appDomain != null)
            {
                AppDomain.Unload(appDomain);
            }

            appDomain = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            GC.Collect(0);
        }

        /// <summary>
        /// Startup sequence: settings first, because the scan reads SettingLog values such as
        /// isConnect; then a synchronous scan without the progress dialog; then the Lite2 page is
        /// shown.
        /// </summary>
        private void SSDWidget_Loaded(object sender, RoutedEventArgs e)
        {
            /* Setting Initialize */
            SetSetting();

            RefreshUpdate(null, 0);

            /*開啟視窗產生下一個page*/
            InitialDialog();
        }

        /// <summary>
        /// Asks Windows to restart at once with shutdown /r /t 0 and no console window. psi is
        /// changed after it is assigned to StartInfo, which still takes effect because StartInfo
        /// refers to the same object.
        /// </summary>
        private void RestartSystem()
        {
            Process p = new Process();
            ProcessStartInfo psi = new ProcessStartInfo("shutdown", "/r /t 0");
            p.StartInfo = psi;
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;

            p.Start();
        }

        /// <summary>
        /// For each device with snapshot support, snapshot mode 1 and the auto-recovery reboot flag
        /// set to 1, asks for confirmation and restarts the system on yes.
        /// </summary>
        private void SetAutoRecoveryReboot()
        {
            for (int index = 0; index <= DriveInfoLog.TotDevCnt; index++)
            {
                if (DriveInfoLog.isCoresnapshotSupport[index] == true)
                {
                    if(DriveInfoLog.CoresnapshotMode[index] == 1)
                    {
                        //auto recovery reboot enable
                        if(DriveInfoLog.CoresnapshotAutoRecoveryRebootStatus[index] == 1)
                        {
                            WindowMessageDialog WMD1 = new WindowMessageDialog("To complete the backup process, the system will restart automatically. Are you sure you want to run Data Backup?", true);
                            if (WMD1.ShowDialog() == true)
                            {
                                RestartSystem();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies pending settings-page edits before SaveSetting so that they are persisted, then
        /// removes the tray icon.
        /// </summary>
        private void SSDWidget_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            window_setting.Apply();

            SaveSetting();

            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
        }

        /// <summary>
        /// Copies persisted settings into SettingLog, applies defaults and starts the status timer.
        /// A CheckStatusTime of 0 becomes 1 hour, which keeps the timer interval positive, since a
        /// Windows Forms timer rejects an interval below 1; an empty log path becomes
        /// C:\SSDWidget.log.
        /// </summary>
        private void SetSetting()
        {
            SettingLog.isFirstStartup = SSDWidget.Properties.Settings.Default.isFirstStartupSetting;

            SettingLog.IP = SSDWidget.Properties.Settings.Default.IPSetting;
            SettingLog.UserName = SSDWidget.Properties.Settings.Default.UserNameSetting;
            SettingLog.Password = SSDWidget.Properties.Settings.Default.PassowrdSetting;
            SettingLog.Platform = SSDWidget.Properties.Settings.Default.PlatformSetting;
            SettingLog.Group = SSDWidget.Properties.Settings.Default.GroupSetting;
            SettingLog.Port = SSDWidget.Properties.Settings.Default.PortSetting;
            SettingLog.CheckStatusTime = SSDWidget.Properties.Settings.Default.CheckStatusTimeSetting;

            if (SettingLog.CheckStatusTime == 0)
            {
                SettingLog.CheckStatusTime = 1;
            }

            SettingLog.isStartup = SSDWidget.Properties.Settings.Default.isStartupSetting;
            SettingLog.isMinimize = SSDWidget.Properties.Settings.Default.isMinimizeSetting;
            SettingLog.isConnect = SSDWidget.Properties.Settings.Default.isConnectSetting;

            if (SSDWidget.Properties.Settings.Default.LogPathSetting == "")
            {
                SettingLog.LogPath = "C:\\SSDWidget.log";
            }
            else
            {
                SettingLog.LogPath = SSDWidget.Properties.Settings.Default.LogPathSetting;
            }

            // On first startup, status checking and auto-save are forced on regardless of stored
            // values; SaveSetting clears the first-startup flag so that later launches use the
            // stored choices.
            if (SettingLog.isFirstStartup == true)
            {
                SettingLog.isCheckStatus = true;
            }
            else
            {
                SettingLog.isCheckStatus = SSDWidget.Properties.Settings.Default.isCheckStatusSetting;
            }

            if (SettingLog.isFirstStartup == true)
            {
                SettingLog.isAutoSave = true;
            }
            else
            {
                SettingLog.isAutoSave = SSDWidget.Properties.Settings.Default.isAutoSaveSetting;
            }

            if (SettingLog.isCheckStatus == true)
            {
                StartCheckStatusTimer();
            }

            // Startup registration follows Setting.ini; the default of 1 means a missing file or
            // key registers the program.
            if (GetPrivateProfileInt("setting", "auto_startup", 1, "./Setting.ini") == 1)
            {
                lpDLLRegisterStartup();
            }
            else
            {
                lpDLLUnregisterStartup();
            }
        }

        /// <summary>
        /// Writes SettingLog back to the settings store and saves it; the Closing handler calls it.
        /// </summary>
        private void SaveSetting()
        {
            SSDWidget.Properties.Settings.Default.IPSetting = SettingLog.IP;
            SSDWidget.Properties.Settings.Default.UserNameSetting = SettingLog.UserName;
            SSDWidget.Properties.Settings.Default.PassowrdSetting = SettingLog.Password;
            SSDWidget.Properties.Settings.Default.PlatformSetting = SettingLog.Platform;
            SSDWidget.Properties.Settings.Default.GroupSetting = SettingLog.Group;
            SSDWidget.Properties.Settings.Default.PortSetting = SettingLog.Port;
            SSDWidget.Properties.Settings.Default.isStartupSetting = SettingLog.isStartup;
            SSDWidget.Properties.Settings.Default.isMinimizeSetting = SettingLog.isMinimize;
            SSDWidget.Properties.Settings.Default.isConnectSetting = SettingLog.isConnect;
            SSDWidget.Properties.Settings.Default.LogPathSetting = SettingLog.LogPath;
            SSDWidget.Properties.Settings.Default.isCheckStatusSetting = SettingLog.isCheckStatus;
            SSDWidget.Properties.Settings.Default.CheckStatusTimeSetting = SettingLog.CheckStatusTime;
            SSDWidget.Properties.Settings.Default.isAutoSaveSetting = SettingLog.isAutoSave;

            // Cleared on every save, so the first-startup defaults apply only until the first
            // close that reaches this method.
            SSDWidget.Properties.Settings.Default.isFirstStartupSetting = false;

            SSDWidget.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loads each button image from the application resources between BeginInit and EndInit,
        /// which a BitmapImage needs for UriSource to take effect when EndInit runs, and wraps it
        /// in a brush. Tab 1 starts with the highlighted brush.
        /// </summary>
        private void SetButtonBrush()
        {
            bitmap_btn_disk_info.BeginInit();
            bitmap_btn_disk_info.UriSource = new Uri("pack://application:,,,/btn_disk_info.png", UriKind.Absolute);
            bitmap_btn_disk_info.EndInit();
            brush_btn_disk_info.ImageSource = bitmap_btn_disk_info;

            bitmap_btn_disk_info_o.BeginInit();
            bitmap_btn_disk_info_o.UriSource = new Uri("pack://application:,,,/btn_disk_info_o.png", UriKind.Absolute);
            bitmap_btn_disk_info_o.EndInit();
            brush_btn_disk_info_o.ImageSource = bitmap_btn_disk_info_o;

            bitmap_btn_smart.BeginInit();
            bitmap_btn_smart.UriSource = new Uri("pack://application:,,,/btn_smart.png", UriKind.Absolute);
            bitmap_btn_smart.EndInit();
            brush_btn_smart.ImageSource = bitmap_btn_smart;

            bitmap_btn_smart_o.BeginInit();
            bitmap_btn_smart_o.UriSource = new Uri("pack://application:,,,/btn_smart_o.png", UriKind.Absolute);
            bitmap_btn_smart_o.EndInit();
            brush_btn_smart_o.ImageSource = bitmap_btn_smart_o;

            bitmap_btn_monitor.BeginInit();
            bitmap_btn_monitor.UriSource = new Uri("pack://application:,,,/btn_monitor.png", UriKind.Absolute);
            bitmap_btn_monitor.EndInit();
            brush_btn_monitor.ImageSource = bitmap_btn_monitor;

            bitmap_btn_monitor_o.BeginInit();
            bitmap_btn_monitor_o.UriSource = new Uri("pack://application:,,,/btn_monitor_o.png", UriKind.Absolute);
            bitmap_btn_monitor_o.EndInit();
            brush_btn_monitor_o.ImageSource = bitmap_btn_monitor_o;

            bitmap_btn_tool.BeginInit();
            bitmap_btn_tool.UriSource = new Uri("pack://application:,,,/btn_tool.png", UriKind.Absolute);
            bitmap_btn_tool.EndInit();
            brush_btn_tool.ImageSource = bitmap_btn_tool;

            bitmap_btn_tool_o.BeginInit();
            bitmap_btn_tool_o.UriSource = new Uri("pack://application:,,,/btn_tool_o.png", UriKind.Absolute);
            bitmap_btn_tool_o.EndInit();
            brush_btn_tool_o.ImageSource = bitmap_btn_tool_o;

            bitmap_btn_setting.BeginInit();
            bitmap_btn_setting.UriSource = new Uri("pack://application:,,,/btn_setting.png", UriKind.Absolute);
            bitmap_btn_setting.EndInit();
            brush_btn_setting.ImageSource = bitmap_btn_setting;

            bitmap_btn_setting_o.BeginInit();
            bitmap_btn_setting_o.UriSource = new Uri("pack://application:,,,/btn_setting_o.png", UriKind.Absolute);
            bitmap_btn_setting_o.EndInit();
            brush_btn_setting_o.ImageSource = bitmap_btn_setting_o;

            bitmap_btn_tab.BeginInit();
            bitmap_btn_tab.UriSource = new Uri("pack://application:,,,/btn_tab.png", UriKind.Absolute);
            bitmap_btn_tab.EndInit();
            brush_btn_tab.ImageSource = bitmap_btn_tab;

            bitmap_btn_tab_o.BeginInit();
            bitmap_btn_tab_o.UriSource = new Uri("pack://application:,,,/btn_tab_o.png", UriKind.Absolute);
            bitmap_btn_tab_o.EndInit();
            brush_btn_tab_o.ImageSource = bitmap_btn_tab_o;

            Btn_Tab1.Background = brush_btn_tab_o;
        }

        /// <summary>
        /// Reads partition numbers and start offsets for drive i. The first loop queries the DLL
        /// for every letter slot from 0 up to and including the letter count, storing partition
        /// numbers for real letters and each returned offset in a local array. The second loop
        /// copies to each letter's partition the offset whose slot equals that partition number, so
        /// a letter in partition 2 gets the offset returned by query 1. The counts come from
        /// driveInfo[0], the structure of the drive read most recently.
        /// </summary>
        private void GetTRIMPara(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            int j = 1;

            int[] PartitionOffsetAddr = new int[10];

            for (int num = 0; num <= driveInfo[0].DriveLetterCnt; num++)
            {

                lpDLLGetTRIMInfo(ref ptr, DriveInfoLog.Phyno[i], num, DriveInfoLog.DriveLetter[i, num]);
                trimPara[0] = (TRIM_PARAM)Marshal.PtrToStructure(ptr, typeof(TRIM_PARAM));

                if (num < driveInfo[0].DriveLetterCnt)
                {
                    DriveInfoLog.PartitionNumber[i, num] = trimPara[0].PartitionNumber;
                }

                // j runs one ahead of num, so the offset from query num lands in slot num + 1.
                PartitionOffsetAddr[j] = trimPara[0].PartitionOffsetAddr;

                j++;
            }

            for (int num = 0; num < driveInfo[0].DriveLetterCnt; num++)
            {

                // The partition number chooses both the source slot and the destination column, so
                // it must be below 10 to index the local array.
                j = DriveInfoLog.PartitionNumber[i, num];

                DriveInfoLog.PartitionOffsetAddr[i, j] = PartitionOffsetAddr[j];

            }
        }

        /// <summary>
        /// Reads the drive chosen by the preceding list call into device slot i. Text fields arrive
        /// as fixed-size byte arrays that are decoded as UTF-8 with the NUL padding removed.
        /// Returns false, before adding combo items or copying the numeric fields, when the
        /// firmware string is empty; otherwise it adds one item to each combo keyed by i and fills
        /// slot i of DriveInfoLog, SMARTLog and NVME_SMART_LOG.
        /// </summary>
        private bool GetDriveInfo(int i, int raidcnt)
        {
            IntPtr ptr = IntPtr.Zero;

            // The list call made just before decides which drive this describes.
            lpDLLGetDriveInfo(ref ptr);

            driveInfo[0].smart = new SMART_LOG[30];
            driveInfo[0].nvme_smart = new NVME_SMART_INFO();
            // The structure is copied out of the pointer here, and the pointer is not used again.
            driveInfo[0] = (DRIVE_INFO)Marshal.PtrToStructure(ptr, typeof(DRIVE_INFO));

            // GetString decodes the whole fixed buffer, and Replace then strips the NUL padding,
            // so a buffer holding ABC followed by zeros becomes ABC.
            DriveInfoLog.ModelName[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].ModelName, 0, driveInfo[0].ModelName.Length);
            DriveInfoLog.ModelName[i] = DriveInfoLog.ModelName[i].Replace("\0", "");
            DriveInfoLog.FirmwareVersion[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].Firmware, 0, driveInfo[0].Firmware.Length);
            DriveInfoLog.FirmwareVersion[i] = DriveInfoLog.FirmwareVersion[i].Replace("\0", "");
            DriveInfoLog.SerialNumber[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].SerialNumber, 0, driveInfo[0].SerialNumber.Length);
            DriveInfoLog.SerialNumber[i] = DriveInfoLog.SerialNumber[i].Replace("\0", "");
            DriveInfoLog.SupportFeature[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].Feature, 0, driveInfo[0].Feature.Length);
            DriveInfoLog.SupportFeature[i] = DriveInfoLog.SupportFeature[i].Replace("\0", "");
            DriveInfoLog.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].smartVer, 0, driveInfo[0].smartVer.Length);
            DriveInfoLog.SMARTVer[i] = DriveInfoLog.SMARTVer[i].Replace("\0", "");
            DriveInfoLog.DriveSpeed[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].SATASpeed, 0, driveInfo[0].SATASpeed.Length);
            DriveInfoLog.DriveSpeed[i] = DriveInfoLog.DriveSpeed[i].Replace("\0", "");
            DriveInfoLog.Phyno[i] = driveInfo[0].phyno;
            DriveInfoLog.busType[i] = driveInfo[0].busType;

            // Deduplicates entries: an earlier device with the same model and serial whose
            // physical number is -77 is marked as a duplicate and dropped from both combos,
            // leaving the newer entry.
            for (int j = 0; j < i; j++)
            {
                // Cleared for i on each pass; only earlier entries are marked below.
                DriveInfoLog.isDuplicateCSMItem[i] = false;

                if (DriveInfoLog.ModelName[j] == DriveInfoLog.ModelName[i] && DriveInfoLog.SerialNumber[j] == DriveInfoLog.SerialNumber[i] && DriveInfoLog.Phyno[j] == -77)  // if intel raid mode, phyno number is -77
                {
                    DriveInfoLog.isDuplicateCSMItem[j] = true;
                    ComboUtil.RemoveItem(window_drive_info.comboBox_Selec_Drive, j.ToString());
                    ComboUtil.RemoveItem(comboBox_Selec_Drive, j.ToString());
                }
            }

            // An empty firmware string marks a failed read; the caller then retries or skips the
            // position.
            if (DriveInfoLog.FirmwareVersion[i].CompareTo("") != 0)
            {
                if (DriveInfoLog.busType[i] == (int)EUtility.BusType.BusTypeRAID)
                {
                    DriveInfoLog.RAIDIndex[i] = raidcnt;
                    // RAID drives are labelled RAID plus raidcnt. The item value is the device
                    // index i, which ComboBox_SelectionChanged parses back into CurrDev and
                    // ComboUtil.RemoveItem matches on.
                    window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem(i.ToString(), "RAID" + raidcnt + "       " + DriveInfoLog.ModelName[i]));
                    comboBox_Selec_Drive.Items.Add(new ComboBoxItem(i.ToString(), "RAID" + raidcnt + "       " + DriveInfoLog.ModelName[i]));
                }
                else
                {
                    // Non-RAID drives show the Disk text and physical number in the drive-info
                    // combo but only the model name in the main combo.
                    window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem(i.ToString(), this.FindResource("Disk").ToString() + DriveInfoLog.Phyno[i] + "       " + DriveInfoLog.ModelName[i]));
                    comboBox_Selec_Drive.Items.Add(new ComboBoxItem(i.ToString(), DriveInfoLog.ModelName[i]));
                }
            }
            else
            {
                return false;
            }

            // The numeric fields are stored only for a read with a firmware string.
            DriveInfoLog.LifetimeLeft[i] = driveInfo[0].LifetimeLeft;
            DriveInfoLog.AverageEraseCount[i] = driveInfo[0].AverageEraseCount;
            DriveInfoLog.TotalSectorWrite[i] = driveInfo[0].TotalSectorWrite;

            DriveInfoLog.TotalLaterBadCount[i] = driveInfo[0].TotalLaterBadCount;
            DriveInfoLog.BadBlockThreshold[i] = driveInfo[0].BadBlockThreshold;
            DriveInfoLog.FreeBlockThreshold[i] = driveInfo[0].FreeBlockThreshold;
            DriveInfoLog.CurrentFreeBlock[i] = driveInfo[0].CurrentFreeBlock;
            DriveInfoLog.SSDProtectMode[i] = driveInfo[0].SSDProtectMode;
            DriveInfoLog.PowerOnHours[i] = driveInfo[0].PowerOnHours;
            DriveInfoLog.VoltageValue[i] = driveInfo[0].VoltageValue;

            DriveInfoLog.Temperature[i] = driveInfo[0].Temperature;
            DriveInfoLog.PECycle[i] = driveInfo[0].PECycle;
            DriveInfoLog.FlashType[i] = driveInfo[0].FlashType;

            DriveInfoLog.Solution[i] = driveInfo[0].Sol;

            DriveInfoLog.TotalCapacity[i] = driveInfo[0].Capacity;

            DriveInfoLog.scsiCmdSupportType[i] = driveInfo[0].scsiCmdSupportType;

            DriveInfoLog.DriveLetterCnt[i] = driveInfo[0].DriveLetterCnt;

            // Only the first DriveLetterCnt letter slots are copied; later slots keep whatever an
            // earlier read left.
            for (int j = 0; j < driveInfo[0].DriveLetterCnt; j++)
            {
                DriveInfoLog.DriveLetter[i, j] = Convert.ToChar(driveInfo[0].DriveLetter[j]);
                DriveInfoLog.PartiFree[i, j] = driveInfo[0].PartiFree[j];
                DriveInfoLog.PartiTot[i, j] = driveInfo[0].PartiTot[j];
            }

            DriveInfoLog.isPartStartOffset4KAlignment[i] = driveInfo[0].isPartStartOffset4KAlignment;
            DriveInfoLog.isCryptoScrambleSupport[i] = driveInfo[0].isCryptoScrambleSupport;
            DriveInfoLog.isWriteProtctSupport[i] = driveInfo[0].isWriteProtctSupport;
            DriveInfoLog.isCoresnapshotSupport[i] = driveInfo[0].isCoresnapshotSupport;
            DriveInfoLog.isDeviceSelfTestSupport[i] = driveInfo[0].isDeviceSelfTestSupport;
            DriveInfoLog.isSecureEraseSupport[i] = driveInfo[0].isSecureEraseSupport;
            DriveInfoLog.isCoreAnalyzerSupport[i] = driveInfo[0].isCoreAnalyzerSupport;
            DriveInfoLog.isVoltageDetectionSupport[i] = driveInfo[0].isVoltageDetectionSupport;
            DriveInfoLog.FormFactor[i] = driveInfo[0].FormFactor;

            DriveInfoLog.CoreSnapshotVersion[i] = driveInfo[0].CoreSnapshotVersion;

            DriveInfoLog.isRTCSupport[i] = driveInfo[0].isRTCSupport;


            // SMART attributes fill at most 30 slots and stop at the first id of 0, so ItemCnt
            // counts the leading non-zero ids; ids 1, 5, 9, 0 give an ItemCnt of 3.
            SMARTLog.ItemCnt[i] = 0;
            for (int j = 0; j < 30; j++)
            {
                if (driveInfo[0].smart[j].id == 0)
                {
                    break;
                }

                SMARTLog.ID[i, j] = driveInfo[0].smart[j].id;
                SMARTLog.Attribute[i, j] = System.Text.Encoding.UTF8.GetString(driveInfo[0].smart[j].attribute, 0, driveInfo[0].smart[j].attribute.Length);
                SMARTLog.Attribute[i, j] = SMARTLog.Attribute[i, j].Replace("\0", "");
                SMARTLog.RawData[i, j] = driveInfo[0].smart[j].rawdata;
                SMARTLog.ItemCnt[i]++;
            }

            // NVMe SMART values are copied for every drive, whatever its bus type.
            NVME_SMART_LOG.CriticalWarning[i] = driveInfo[0].nvme_smart.CriticalWarning;
            NVME_SMART_LOG.CompositeTemperture[i] = driveInfo[0].nvme_smart.CompositeTemperture;
            NVME_SMART_LOG.AvailableSpare[i] = driveInfo[0].nvme_smart.AvailableSpare;
            NVME_SMART_LOG.AvailableSpareThreshold[i] = driveInfo[0].nvme_smart.AvailableSpareThreshold;
            NVME_SMART_LOG.PercentageUsed[i] = driveInfo[0].nvme_smart.PercentageUsed;
            NVME_SMART_LOG.DataUnitsRead[i] = driveInfo[0].nvme_smart.DataUnitsRead;
            NVME_SMART_LOG.DataUnitsWritten[i] = driveInfo[0].nvme_smart.DataUnitsWritten;
            NVME_SMART_LOG.HostReadCommand[i] = driveInfo[0].nvme_smart.HostReadCommand;
            NVME_SMART_LOG.HostWriteCommand[i] = driveInfo[0].nvme_smart.HostWriteCommand;
            NVME_SMART_LOG.ControllerBusyTime[i] = driveInfo[0].nvme_smart.ControllerBusyTime;
            NVME_SMART_LOG.PowerCycle[i] = driveInfo[0].nvme_smart.PowerCycle;
            NVME_SMART_LOG.PowerOnHours[i] = driveInfo[0].nvme_smart.PowerOnHours;
            NVME_SMART_LOG.UnsafeShutdown[i] = driveInfo[0].nvme_smart.UnsafeShutdown;
            NVME_SMART_LOG.MediaAndDataIntegrityErr[i] = driveInfo[0].nvme_smart.MediaAndDataIntegrityErr;
            NVME_SMART_LOG.NumberOfErrInfoLogEntries[i] = driveInfo[0].nvme_smart.NumberOfErrInfoLogEntries;
            NVME_SMART_LOG.WarningCompositeTemperatureTime[i] = driveInfo[0].nvme_smart.WarningCompositeTemperatureTime;
            NVME_SMART_LOG.CriticalCompositeTemperatureTime[i] = driveInfo[0].nvme_smart.CriticalCompositeTemperatureTime;
            NVME_SMART_LOG.TemperatureSensor1[i] = driveInfo[0].nvme_smart.TemperatureSensor1;
            NVME_SMART_LOG.TemperatureSensor2[i] = driveInfo[0].nvme_smart.TemperatureSensor2;
            NVME_SMART_LOG.TemperatureSensor3[i] = driveInfo[0].nvme_smart.TemperatureSensor3;
            NVME_SMART_LOG.TemperatureSensor4[i] = driveInfo[0].nvme_smart.TemperatureSensor4;
            NVME_SMART_LOG.TemperatureSensor5[i] = driveInfo[0].nvme_smart.TemperatureSensor5;
            NVME_SMART_LOG.TemperatureSensor6[i] = driveInfo[0].nvme_smart.TemperatureSensor6;
            NVME_SMART_LOG.TemperatureSensor7[i] = driveInfo[0].nvme_smart.TemperatureSensor7;
            NVME_SMART_LOG.TemperatureSensor8[i] = driveInfo[0].nvme_smart.TemperatureSensor8;
            NVME_SMART_LOG.ControllerModel[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].nvme_smart.ControllerModel, 0, driveInfo[0].nvme_smart.ControllerModel.Length);
            NVME_SMART_LOG.ControllerModel[i] = NVME_SMART_LOG.ControllerModel[i].Replace("\0", "");
            NVME_SMART_LOG.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].nvme_smart.SMARTVer, 0, driveInfo[0].nvme_smart.SMARTVer.Length);
            NVME_SMART_LOG.SMARTVer[i] = NVME_SMART_LOG.SMARTVer[i].Replace("\0", "");
            NVME_SMART_LOG.PECycle[i] = driveInfo[0].nvme_smart.PECycle;
            NVME_SMART_LOG.FlashType[i] = driveInfo[0].nvme_smart.FlashType;
            NVME_SMART_LOG.SSDProtectMode[i] = driveInfo[0].nvme_smart.SSDProtectMode;
            NVME_SMART_LOG.ECCFailCnt[i] = driveInfo[0].nvme_smart.ECCFailCnt;
            NVME_SMART_LOG.PHYErrCnt[i] = driveInfo[0].nvme_smart.PHYErrCnt;
            NVME_SMART_LOG.CRCErrCnt[i] = driveInfo[0].nvme_smart.CRCErrCnt;
            NVME_SMART_LOG.TotalEBBCnt[i] = driveInfo[0].nvme_smart.TotalEBBCnt;
            NVME_SMART_LOG.TotalLBBCnt[i] = driveInfo[0].nvme_smart.TotalLBBCnt;
            NVME_SMART_LOG.MaxEraseCnt[i] = driveInfo[0].nvme_smart.MaxEraseCnt;
            NVME_SMART_LOG.AvgEraseCnt[i] = driveInfo[0].nvme_smart.AvgEraseCnt;
            NVME_SMART_LOG.ProgramFailCnt[i] = driveInfo[0].nvme_smart.ProgramFailCnt;
            NVME_SMART_LOG.EraseFailCnt[i] = driveInfo[0].nvme_smart.EraseFailCnt;
            NVME_SMART_LOG.FlashWriteSector[i] = driveInfo[0].nvme_smart.FlashWriteSector;
            NVME_SMART_LOG.TotalSpareBlock[i] = driveInfo[0].nvme_smart.TotalSpareBlock;
            NVME_SMART_LOG.CurrentSpareBlock[i] = driveInfo[0].nvme_smart.CurrentSpareBlock;
            NVME_SMART_LOG.ReadRetryCount[i] = driveInfo[0].nvme_smart.ReadRetryCount;

            return true;
        }

        /// <summary>
        /// Computes health for device i from values GetDriveInfo stored, choosing the NVMe call for
        /// NVMe bus types and the block-count call otherwise, then stores percentage, status and
        /// warning type. ShowHealthMessageDialog reads the status.
        /// </summary>
        private void GetHealthStatus(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            if (DriveInfoLog.busType[i] == (int)EUtility.BusType.BusTypeNVME)
            {
                lpDLLPCIeGetHealthStatus(ref ptr, i, (int)NVME_SMART_LOG.AvailableSpare[i], (int)NVME_SMART_LOG.AvailableSpareThreshold[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i]);
            }
            else
            {
                lpDLLGetHealthStatus(ref ptr, i, DriveInfoLog.SMARTVer[i], DriveInfoLog.Solution[i], DriveInfoLog.CurrentFreeBlock[i], DriveInfoLog.FreeBlockThreshold[i], DriveInfoLog.TotalLaterBadCount[i], DriveInfoLog.BadBlockThreshold[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.PECycle[i]);
            }

            // Both branches leave the result in ptr, which is read once as a HEALTH_STATUS.
            healthStatus[0] = (HEALTH_STATUS)Marshal.PtrToStructure(ptr, typeof(HEALTH_STATUS));

            HeathStatusLog.percentage[i] = healthStatus[0].percentage;
            HeathStatusLog.status[i] = healthStatus[0].status;
            HeathStatusLog.WarningType[i] = healthStatus[0].WarningType;
        }

        /// <summary>
        /// Chooses the lifetime percentage. NVMe drives use the DLL's value. Other drives keep
        /// their own LifetimeLeft unless it is 111, which takes the DLL's value, or 0 with the
        /// average erase count still below the PE cycle limit, which also takes the DLL's value. So
        /// 0 with an average of 500 against 3000 uses the DLL, 0 with an average of 3000 keeps 0,
        /// and 85 keeps 85. lifetime and overlifetime always come from the DLL.
        /// </summary>
        private void GetLifetimeStatus(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            if (DriveInfoLog.busType[i] == (int)EUtility.BusType.BusTypeNVME)
            {
                lpDLLPCIeGetLifetimeStatus(ref ptr, i, (int)NVME_SMART_LOG.PercentageUsed[i]);
            }
            else
            {
                lpDLLGetLifetimeStatus(ref ptr, DriveInfoLog.Solution[i], DriveInfoLog.SerialNumber[i], i, DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i], DriveInfoLog.PowerOnHours[i]);
            }

            lifetimeStatus[0] = (LIFETIME_STATUS)Marshal.PtrToStructure(ptr, typeof(LIFETIME_STATUS));

            if (DriveInfoLog.busType[i] != (int)EUtility.BusType.BusTypeNVME)
            {
                if ((int)DriveInfoLog.LifetimeLeft[i] == 111)
                {
                    LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
                }
                else
                {
                    if ((int)DriveInfoLog.LifetimeLeft[i] == 0)
                    {
                        if ((int)DriveInfoLog.AverageEraseCount[i] < DriveInfoLog.PECycle[i])
                        {
                            LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
                        }
                        else
                        {
                            LifetimeStatusLog.percentage[i] = (int)DriveInfoLog.LifetimeLeft[i];
                        }

                    }
                    else
                    {
                        LifetimeStatusLog.percentage[i] = (int)DriveInfoLog.LifetimeLeft[i];
                    }
                }
            }
            else
            {
                LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
            }

            LifetimeStatusLog.lifetime[i] = lifetimeStatus[0].lifetime;
            LifetimeStatusLog.overlifetime[i] = lifetimeStatus[0].overlifetime;
        }

        /// <summary>
        /// Fetches today, daily, week and total workload figures for device i from its serial
        /// number and total sectors written.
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
        /// Reads the first-format analyzer summary into row i of the shared CoreAnalyzerWorkload
        /// tables and records its LogVersion. The copies use fixed indexes, so the marshalled
        /// arrays must be at least that long: 2 command and sector sums, 4 sequential and random
        /// sums, 8 read and 8 write length bins and 4 alignment sums.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog(int i)
        {
            IntPtr ptr = IntPtr.Zero;

            // Addressed by physical number, unlike the index-based readers above.
            lpDLLCoreAnalyzerCalculateWorkload(DriveInfoLog.Phyno[i], ref ptr);
            coreanalyzerWorkload[0] = (CORE_ANALYZER_WORKLOAD)Marshal.PtrToStructure(ptr, typeof(CORE_ANALYZER_WORKLOAD));

            CoreAnalyzerWorkload.LogVersion[i] = coreanalyzerWorkload[0].LogVersion;
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 0] = coreanalyzerWorkload[0].gTotalCmdSumSum[0];
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 1] = coreanalyzerWorkload[0].gTotalCmdSumSum[1];

            CoreAnalyzerWorkload.gTotalSectorSum[i, 0] = coreanalyzerWorkload[0].gTotalSectorSum[0];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 1] = coreanalyzerWorkload[0].gTotalSectorSum[1];

            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 0] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[0];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 1] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 2] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[2];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 3] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[3];

            CoreAnalyzerWorkload.gReadLensSum[i, 0] = coreanalyzerWorkload[0].gReadLensSum[0];
            CoreAnalyzerWorkload.gReadLensSum[i, 1] = coreanalyzerWorkload[0].gReadLensSum[1];
            CoreAnalyzerWorkload.gReadLensSum[i, 2] = coreanalyzerWorkload[0].gReadLensSum[2];
            CoreAnalyzerWorkload.gReadLensSum[i, 3] = coreanalyzerWorkload[0].gReadLensSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 4] = coreanalyzerWorkload[0].gReadLensSum[4];
            CoreAnalyzerWorkload.gReadLensSum[i, 5] = coreanalyzerWorkload[0].gReadLensSum[5];
            CoreAnalyzerWorkload.gReadLensSum[i, 6] = coreanalyzerWorkload[0].gReadLensSum[6];
            CoreAnalyzerWorkload.gReadLensSum[i, 7] = coreanalyzerWorkload[0].gReadLensSum[7];

            CoreAnalyzerWorkload.gWriteLensSum[i, 0] = coreanalyzerWorkload[0].gWriteLensSum[0];
            CoreAnalyzerWorkload.gWriteLensSum[i, 1] = coreanalyzerWorkload[0].gWriteLensSum[1];
            CoreAnalyzerWorkload.gWriteLensSum[i, 2] = coreanalyzerWorkload[0].gWriteLensSum[2];
            CoreAnalyzerWorkload.gWriteLensSum[i, 3] = coreanalyzerWorkload[0].gWriteLensSum[3];
            CoreAnalyzerWorkload.gWriteLensSum[i, 4] = coreanalyzerWorkload[0].gWriteLensSum[4];
            CoreAnalyzerWorkload.gWriteLensSum[i, 5] = coreanalyzerWorkload[0].gWriteLensSum[5];
            CoreAnalyzerWorkload.gWriteLensSum[i, 6] = coreanalyzerWorkload[0].gWriteLensSum[6];
            CoreAnalyzerWorkload.gWriteLensSum[i, 7] = coreanalyzerWorkload[0].gWriteLensSum[7];

            CoreAnalyzerWorkload.gAligment4kSum[i, 0] = coreanalyzerWorkload[0].gAligment4kSum[0];
            CoreAnalyzerWorkload.gAligment4kSum[i, 1] = coreanalyzerWorkload[0].gAligment4kSum[1];
            CoreAnalyzerWorkload.gAligment4kSum[i, 2] = coreanalyzerWorkload[0].gAligment4kSum[2];
            CoreAnalyzerWorkload.gAligment4kSum[i, 3] = coreanalyzerWorkload[0].gAligment4kSum[3];
        }

        /// <summary>
        /// Reads the second-format analyzer log, picking the NVMe call by bus type, overwrites the
        /// summary rows that CoreAnalyzerReadSMARTLog filled, and adds the 168-entry series and the
        /// 6-entry idle time and JEDEC sums. The loops run to 168 on fixed bounds, so each
        /// marshalled series must hold at least 168 elements or the copy throws.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog2(int i)
        {
            int k;
            IntPtr ptr = IntPtr.Zero;

            // Only this second-format read distinguishes NVMe; CoreAnalyzerReadSMARTLog uses the
            // same call for every bus type.
            if (DriveInfoLog.busType[i] == (int)EUtility.BusType.BusTypeNVME)
            {
                lpDLLNVMeCoreAnalyzerCalculateWorkload2(DriveInfoLog.Phyno[i], ref ptr);
            }
            else
            {
                lpDLLCoreAnalyzerCalculateWorkload2(DriveInfoLog.Phyno[i], ref ptr);
            }
            coreanalyzerWorkload2[0] = (CORE_ANALYZER_WORKLOAD2)Marshal.PtrToStructure(ptr, typeof(CORE_ANALYZER_WORKLOAD2));

            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 0] = coreanalyzerWorkload2[0].gTotalCmdSumSum[0];
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 1] = coreanalyzerWorkload2[0].gTotalCmdSumSum[1];

            CoreAnalyzerWorkload.gTotalSectorSum[i, 0] = coreanalyzerWorkload2[0].gTotalSectorSum[0];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 1] = coreanalyzerWorkload2[0].gTotalSectorSum[1];

            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 0] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[0];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 1] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 2] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[2];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 3] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[3];

            CoreAnalyzerWorkload.gReadLensSum[i, 0] = coreanalyzerWorkload2[0].gReadLensSum[0];
            CoreAnalyzerWorkload.gReadLensSum[i, 1] = coreanalyzerWorkload2[0].gReadLensSum[1];
            CoreAnalyzerWorkload.gReadLensSum[i, 2] = coreanalyzerWorkload2[0].gReadLensSum[2];
            CoreAnalyzerWorkload.gReadLensSum[i, 3] = coreanalyzerWorkload2[0].gReadLensSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 4] = coreanalyzerWorkload2[0].gReadLensSum[4];
            CoreAnalyzerWorkload.gReadLensSum[i, 5] = coreanalyzerWorkload2[0].gReadLensSum[5];
            CoreAnalyzerWorkload.gReadLensSum[i, 6] = coreanalyzerWorkload2[0].gReadLensSum[6];
            CoreAnalyzerWorkload.gReadLensSum[i, 7] = coreanalyzerWorkload2[0].gReadLensSum[7];

            CoreAnalyzerWorkload.gWriteLensSum[i, 0] = coreanalyzerWorkload2[0].gWriteLensSum[0];
            CoreAnalyzerWorkload.gWriteLensSum[i, 1] = coreanalyzerWorkload2[0].gWriteLensSum[1];
            CoreAnalyzerWorkload.gWriteLensSum[i, 2] = coreanalyzerWorkload2[0].gWriteLensSum[2];
            CoreAnalyzerWorkload.gWriteLensSum[i, 3] = coreanalyzerWorkload2[0].gWriteLensSum[3];
            CoreAnalyzerWorkload.gWriteLensSum[i, 4] = coreanalyzerWorkload2[0].gWriteLensSum[4];
            CoreAnalyzerWorkload.gWriteLensSum[i, 5] = coreanalyzerWorkload2[0].gWriteLensSum[5];
            CoreAnalyzerWorkload.gWriteLensSum[i, 6] = coreanalyzerWorkload2[0].gWriteLensSum[6];
            CoreAnalyzerWorkload.gWriteLensSum[i, 7] = coreanalyzerWorkload2[0].gWriteLensSum[7];

            CoreAnalyzerWorkload.gAligment4kSum[i, 0] = coreanalyzerWorkload2[0].gAligment4kSum[0];
            CoreAnalyzerWorkload.gAligment4kSum[i, 1] = coreanalyzerWorkload2[0].gAligment4kSum[1];
            CoreAnalyzerWorkload.gAligment4kSum[i, 2] = coreanalyzerWorkload2[0].gAligment4kSum[2];
            CoreAnalyzerWorkload.gAligment4kSum[i, 3] = coreanalyzerWorkload2[0].gAligment4kSum[3];

            // Each 168-entry series is copied element by element into row i of the matching
            // two-dimensional table.
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gStandbySum[i, k] = coreanalyzerWorkload2[0].gStandbySum[k];
            }

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gFlushcacheSum[i, k] = coreanalyzerWorkload2[0].gFlushcacheSum[k];
            }

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTRIMSum[i, k] = coreanalyzerWorkload2[0].gTRIMSum[k];
            }

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalErasedBlkSum[i, k] = coreanalyzerWorkload2[0].gTotalErasedBlkSum[k];
            }

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalAVEBlkSum[i, k] = coreanalyzerWorkload2[0].gTotalAVEBlkSum[k];
            }

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalPWcycleSum[i, k] = coreanalyzerWorkload2[0].gTotalPWcycleSum[k];
            }

            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 0] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[0];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 1] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[1];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 2] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[2];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 3] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[3];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 4] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[4];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 5] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[5];

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gThermalhistroy[i, k] = coreanalyzerWorkload2[0].gThermalhistroy[k];
            }

            CoreAnalyzerWorkload.gJEDECSum[i, 0] = coreanalyzerWorkload2[0].gJEDECSum[0];
            CoreAnalyzerWorkload.gJEDECSum[i, 1] = coreanalyzerWorkload2[0].gJEDECSum[1];
            CoreAnalyzerWorkload.gJEDECSum[i, 2] = coreanalyzerWorkload2[0].gJEDECSum[2];
            CoreAnalyzerWorkload.gJEDECSum[i, 3] = coreanalyzerWorkload2[0].gJEDECSum[3];
            CoreAnalyzerWorkload.gJEDECSum[i, 4] = coreanalyzerWorkload2[0].gJEDECSum[4];
            CoreAnalyzerWorkload.gJEDECSum[i, 5] = coreanalyzerWorkload2[0].gJEDECSum[5];

            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTimeStepSum[i, k] = coreanalyzerWorkload2[0].gTimeStepSum[k];
            }
        }

        /// <summary>
        /// Sends the PC's current local time to device i's real-time clock. The weekday goes as a
        /// single bit, 1 &lt;&lt; DayOfWeek, so Sunday is 1 and Saturday is 64, and the year as an
        /// offset from 2000, so a year of 2030 is sent as 30.
        /// </summary>
        public void RTCSetPresentTime(int i)
        {
            int phyno = DriveInfoLog.Phyno[i];
            int busType = DriveInfoLog.busType[i];
            
            // Formatting and parsing back drops the fraction of a second; only whole fields are
            // read below.
            DateTime dt = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            int present_second = dt.Second;
            int present_min = dt.Minute;
            int present_hour = dt.Hour;
            int present_week = 1 << (int)dt.DayOfWeek;
            int present_day = dt.Day;
            int present_month = dt.Month;
            int present_year = dt.Year - 2000;


            lpDLLRTC_SetTime(phyno, busType, present_second, present_min, present_hour, present_week, present_day, present_month, present_year);
        }

        /// <summary>
        /// Reads the last backup time of device i as six bytes ordered second, minute, hour, day,
        /// month, year offset. A failing call or a zero first byte gives Never backup; otherwise
        /// the text is built year first with two-digit fields, so the bytes 5, 4, 3, 2, 1, 30
        /// become 2030/01/02 03:04:05.
        /// </summary>
        public void GetSSDBackupTime(int i)
        {
            byte[] bytes = new byte[6];

            /* get ssd backup time */
            if (lpDLLGetBackupTime(DriveInfoLog.Phyno[i], bytes) == 0)
            {
                if(bytes[0] != 0)
                {
                    int year = bytes[5] + 2000; // year start from 2000
                    int month = bytes[4];
                    int day = bytes[3];
                    int hour = bytes[2];
                    int minute = bytes[1];
                    int second = bytes[0];

                    if(year == 0)
                    {
                        DriveInfoLog.LastBackupTime[i] = "Never backup";
                    }
                    else
                    {
                        DriveInfoLog.LastBackupTime[i] = year.ToString("d2") + "/" + month.ToString("d2") + "/" + day.ToString("d2") + " " + hour.ToString("d2") + ":" + minute.ToString("d2") + ":" + second.ToString("d2");
                    }
                    
                }
                else
                {
                    DriveInfoLog.LastBackupTime[i] = "Never backup";
                }
                
            }
            else
            {
                DriveInfoLog.LastBackupTime[i] = "Never backup";
            }
         }

        /// <summary>
        /// Enables and labels one tab per drive for 1 to 3 drives; any other count, including 4 or
        /// more, enables all four tabs. The labels are written as Drive1 onward without adding
        /// tabShift.
        /// </summary>
        private void TabSetting(int devCnt)
        {
            switch (devCnt)
            {
                case 1:
                    Btn_Tab1.IsEnabled  = true;
                    Btn_Tab2.IsEnabled  = false;
                    Btn_Tab3.IsEnabled  = false;
                    Btn_Tab4.IsEnabled  = false;

                    Label_Tab1.IsEnabled = true;
                    Label_Tab2.IsEnabled = false;
                    Label_Tab3.IsEnabled = false;
                    Label_Tab4.IsEnabled = false;

                    Label_Tab1.Content = "Drive1";
                    Label_Tab2.Content = "";
                    Label_Tab3.Content = "";
                    Label_Tab4.Content = "";
                    break;
                case 2:
                    Btn_Tab1.IsEnabled  = true;
                    Btn_Tab2.IsEnabled  = true;
                    Btn_Tab3.IsEnabled  = false;
                    Btn_Tab4.IsEnabled  = false;

                    Label_Tab1.IsEnabled = true;
                    Label_Tab2.IsEnabled = true;
                    Label_Tab3.IsEnabled = false;
                    Label_Tab4.IsEnabled = false;

                    Label_Tab1.Content = "Drive1";
                    Label_Tab2.Content = "Drive2";
                    Label_Tab3.Content = "";
                    Label_Tab4.Content = "";
                    break;
                case 3:
                    Btn_Tab1.IsEnabled  = true;
                    Btn_Tab2.IsEnabled  = true;
                    Btn_Tab3.IsEnabled  = true;
                    Btn_Tab4.IsEnabled  = false;

                    Label_Tab1.IsEnabled = true;
                    Label_Tab2.IsEnabled = true;
                    Label_Tab3.IsEnabled = true;
                    Label_Tab4.IsEnabled = false;

                    Label_Tab1.Content = "Drive1";
                    Label_Tab2.Content = "Drive2";
                    Label_Tab3.Content = "Drive3";
                    Label_Tab4.Content = "";
                    break;
                default:
                    Btn_Tab1.IsEnabled  = true;
                    Btn_Tab2.IsEnabled  = true;
                    Btn_Tab3.IsEnabled  = true;
                    Btn_Tab4.IsEnabled  = true;

                    Label_Tab1.IsEnabled = true;
                    Label_Tab2.IsEnabled = true;
                    Label_Tab3.IsEnabled = true;
                    Label_Tab4.IsEnabled = true;

                    Label_Tab1.Content = "Drive1";
                    Label_Tab2.Content = "Drive2";
                    Label_Tab3.Content = "Drive3";
                    Label_Tab4.Content = "Drive4";
                    break;
            }
        }

        /// <summary>
        /// Looks for a drive at physical position phyno, trying the first list call and then the
        /// NVMe list call when the first returns 0; index is the device slot being filled. The
        /// return, also stored in devCnt, is zero only when both calls find nothing.
        /// </summary>
        public int GetDriveList(int phyno, int index)
        {
            devCnt = lpDLLGetDriveList(phyno, index);
            GC.Collect();

            if (devCnt == 0)
            {
                devCnt = lpDLLGetNVMeDriveList(phyno, index);
            }

            GC.Collect();

            return devCnt;
        }

        /// <summary>
        /// Handles a drive selection in either combo. An empty item value is ignored; otherwise the
        /// value becomes CurrDev with partition 0, the pages are refreshed for that drive and the
        /// Lite2 page is shown through the overload that skips the support checks.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string item = ComboUtil.GetItem(sender as ComboBox).Value;
            if (item == "")
            {
                return;
            }

            // The item value is the device index string that GetDriveInfo stored with the item.
            DriveInfoLog.CurrDev = int.Parse(item);
            DriveInfoLog.CurrPart = 0;

            // A negative index only updates CurrDev and CurrPart; nothing is redrawn.
            if (DriveInfoLog.CurrDev < 0)
            {
                return;
            }
            else
            {
                OnWindowDriveInfo();
                window_smart.SetTable();
                SetDriveModelDisplay();

                Btn_CoreSnapshotLite2_Click();
            }
        }


        /// <summary>
        /// Page switch pattern shared by most buttons: ask before leaving a running dynamic
        /// monitor, stop if the settings page fails validation, apply settings, mark this button as
        /// default, show the target page at this window's position and hide the rest. Hiding the
        /// monitor also resets its chart, hiding the Lite2 page stops its recovery-pending timer,
        /// and the remote monitor page applies its values when hidden.
        /// </summary>
        private void Btn_Disk_Info_Click(object sender, RoutedEventArgs e)
        {
            // The prompt appears only while the monitor page is visible and running; answering no
            // leaves everything as it was.
            if(window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            // CheckItem validates pending settings-page input; false aborts the switch before
            // anything is applied.
            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault         = true;
            Btn_SMART.IsDefault             = false;
            Btn_Dynamic_Workload.IsDefault  = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_CoreSnapshot.IsDefault      = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault               = false;
            Btn_Remote_Monitor.IsDefault    = false;
            Btn_Setting.IsDefault           = false;
            Btn_Test_Tool.IsDefault         = false;

            // Setting Owner puts the page in OwnedWindows, which Window_LocationChanged moves
            // along with this window; owned windows also minimize and close with their owner.
            window_drive_info.Owner = Application.Current.MainWindow;
            window_drive_info.SetLocate(this.Top, this.Left);
            window_drive_info.Show();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();

        }

        /// <summary>
        /// Shows the Lite2 snapshot page after a scan and hides the drive info, SMART, tool,
        /// monitor, analyzer, remote monitor and setting pages. While a test runs it only sets
        /// isRefreshInTesting and returns, so the page of the running test stays in place.
        /// </summary>
        public void Back_to_Disk_Info()
        {
            if(DriveInfoLog.isTesting)
            {
                DriveInfoLog.isRefreshInTesting = true;
                return;
            }

            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = false;
            Btn_Dynamic_Workload.IsDefault  = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_Remote_Monitor.IsDefault    = false;
            Btn_Setting.IsDefault           = false;
            Btn_Test_Tool.IsDefault         = false;
            // The Lite2 button becomes the default because that is the page shown below.
            Btn_CoreSnapshotLite2.IsDefault = true;

            window_coresnapshotlite2.Owner              = Application.Current.MainWindow;
            window_coresnapshotlite2.SetLocate(this.Top, this.Left);
            window_coresnapshotlite2.Show();

            window_drive_info.Hide();
            window_smart.Hide();

            window_tool.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
            window_setting.Apply();
       
        }

        /// <summary>
        /// SetTable and the model label are filled before the SMART page is shown, so it appears
        /// with the current drive's data.
        /// </summary>
        private void Btn_SMART_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = true;
            Btn_Dynamic_Workload.IsDefault  = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_CoreSnapshot.IsDefault      = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault               = false;
            Btn_Remote_Monitor.IsDefault    = false;
            Btn_Setting.IsDefault           = false;
            Btn_Test_Tool.IsDefault         = false;

            window_smart.SetLocate(this.Top, this.Left);
            window_smart.SetTable();
            SetDriveModelDisplay();

            window_drive_info.Hide();
            window_smart.Show();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();

        }

        /// <summary>
        /// Opens the window_tool page without the monitor prompt or settings validation.
        /// isWPFinished is reset and each button state is recomputed for the current drive before
        /// Show; the model label is set after it.
        /// </summary>
        private void Btn_Tool_Click(object sender, RoutedEventArgs e)
        {

            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_Setting.IsDefault           = false;

            window_tool.SetLocate(this.Top, this.Left);

            window_drive_info.Hide();
            window_smart.Hide();

            window_tool.isWPFinished = false;

            window_tool.SetWriteProtectStatus();

            window_tool.SetCoresnapshotButtonStatus();

            window_tool.SetDeviceSelfTestButtonStatus();

            window_tool.SetSecurityEraseButtonStatus();

            window_tool.SetOptimizationButtonStatus();

            window_tool.Show();
            window_tool.SetDriveModelLabel();

            window_dynamic_monitor.Hide();
            window_core_analyzer_workload.Hide();

            window_remote_monitor.Hide();

            window_setting.Hide();
        }

        /// <summary>
        /// Shows the dynamic monitor without a RAID check, monitor prompt or settings validation,
        /// unlike Btn_Dynamic_Workload_Click.
        /// </summary>
        private void Btn_Monitor_Click(object sender, RoutedEventArgs e)
        {

            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_Setting.IsDefault           = false;

            window_dynamic_monitor.SetLocate(this.Top, this.Left);

            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();

            window_dynamic_monitor.SetDriveModelLabel();
            window_dynamic_monitor.Show();
            window_core_analyzer_workload.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
            window_setting.Apply();
        }

        /// <summary>
        /// Core analyzer page. The support checks come before the leave-monitor prompt, so RAID
        /// drives, unsupported drives and drives with less than 1 power-on hour are refused without
        /// any question about the monitor. ShowPieChart runs after Show.
        /// </summary>
        private void Btn_Core_Analyzer_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (DriveInfoLog.isCoreAnalyzerSupport[DriveInfoLog.CurrDev] == false)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            // Drives reporting less than 1 power-on hour are refused with a message.
            if (DriveInfoLog.PowerOnHours[DriveInfoLog.CurrDev] < 1)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("It must waiting the device power on over 1 hour.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();

            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = false;
            Btn_Test_Tool.IsDefault             = false;
            Btn_Dynamic_Workload.IsDefault  = false;
            Btn_Core_Analyzer.IsDefault     = true;
            Btn_CoreSnapshot.IsDefault      = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault               = false;
            Btn_Remote_Monitor.IsDefault    = false;
            Btn_Setting.IsDefault           = false;


            window_setting.SetControlItem();

            window_drive_info.Hide();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();

            window_core_analyzer_workload.SetLocate(this.Top, this.Left);
            window_core_analyzer_workload.SetDriveModelLabel();
            window_core_analyzer_workload.Show();
            window_core_analyzer_workload.ShowPieChart();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();

        }

        /// <summary>
        /// Setting page. There is no settings validation, since this opens the page being
        /// validated; SetControlItem reloads its controls from current values and Apply starts
        /// disabled on every opening.
        /// </summary>
        private void Btn_Setting_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            Btn_Disk_Info.IsDefault         = false;
            Btn_SMART.IsDefault             = false;
            Btn_Test_Tool.IsDefault             = false;
            Btn_Dynamic_Workload.IsDefault  = false;
            Btn_Core_Analyzer.IsDefault     = false;
            Btn_CoreSnapshot.IsDefault      = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault               = false;
            Btn_Remote_Monitor.IsDefault    = false;
            Btn_Setting.IsDefault           = true;

            window_setting.SetLocate(this.Top, this.Left);
            window_setting.SetControlItem();

            window_drive_info.Hide();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.Hide();

            window_remote_monitor.Hide();

            window_setting.btn_Apply.IsEnabled = false;

            window_setting.Show();
        }

        /// <summary>
        /// Redraws the drive information page for CurrDev; the capacity chart is generated before
        /// it is shown.
        /// </summary>
        public void OnWindowDriveInfo()
        {
            int index = DriveInfoLog.CurrDev;

            label_SerialNumber.Content = DriveInfoLog.SerialNumber[index];

            window_drive_info.ShowDriveInfo();
            window_drive_info.ShowHealthStatus();
            window_drive_info.ShowLifetimeStatus();
            window_drive_info.ShowWorkloadStatus();
            window_drive_info.Show4KAlignmentStatus();

            window_drive_info.GenCapacityUsageChart();

            window_drive_info.ShowCapacityUsageChart();
        }

        /// <summary>
        /// Tab handlers: only the clicked label gets IsManipulationEnabled, CurrDev becomes the
        /// tab's position plus tabShift, and switchTab receives CurrDev + 1 - tabShift, which is
        /// the tab number 1 to 4.
        /// </summary>
        private void Btn_Tab1_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = true;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = false;

            // For tab 1 the device is tabShift itself, so the index below is 1.
            DriveInfoLog.CurrDev = tabShift;

            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        private void Btn_Tab2_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = true;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = false;

            DriveInfoLog.CurrDev = 1+tabShift;

            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        private void Btn_Tab3_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = true;
            Label_Tab4.IsManipulationEnabled = false;

            DriveInfoLog.CurrDev = 2+tabShift;

            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        private void Btn_Tab4_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = true;

            DriveInfoLog.CurrDev = 3+tabShift;

            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        /// <summary>
        /// Maps a tab number to CurrDev and highlights that tab, then refreshes the drive info,
        /// analyzer pie chart, SMART table and model labels. Index 0 appears after a right shift
        /// leaves the selection left of the window and is clamped to tab 1. An index outside 0 to 5
        /// matches no case, so CurrDev and the highlight stay as they were while the pages are
        /// still redrawn.
        /// </summary>
        private void switchTab(int index)
        {
            switch (index)
            {
                case 0:
                case 1:
                    DriveInfoLog.CurrDev = tabShift;

                    Btn_Tab1.Background = brush_btn_tab_o;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                case 2:
                    DriveInfoLog.CurrDev = 1 + tabShift;

                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab_o;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                case 3:
                    DriveInfoLog.CurrDev = 2 + tabShift;

                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab_o;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                // Case 5 is included because after a left shift the current drive can fall one
                // position to the right of the window. It is then clamped to the last visible tab.
                case 4:
                case 5:
                    DriveInfoLog.CurrDev = 3 + tabShift;

                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab_o;
                    break;
            }

            // The partition selection resets to the first partition whenever the drive changes.
            DriveInfoLog.CurrPart = 0;
            OnWindowDriveInfo();

            // The analyzer pie chart is redrawn even while its page is hidden, so it is current
            // when shown.
            window_core_analyzer_workload.ShowPieChart();

            window_smart.SetTable();
            SetDriveModelDisplay();
        }

        /// <summary>
        /// Centers every page window on this one using the drive info page's size, then moves it 85
        /// down and 23 left. With this window 700 high and the drive info page 500 high, a page's
        /// Top becomes Top + 100 + 85.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            window_drive_info.Owner = Application.Current.MainWindow;
            window_drive_info.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_drive_info.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_smart.Owner = Application.Current.MainWindow;
            // Uses window_drive_info's size rather than window_smart's, so every page shares the
            // drive info page's placement.
            window_smart.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_smart.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_tool.Owner = Application.Current.MainWindow;
            window_tool.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_tool.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_disk_util.Owner = Application.Current.MainWindow;
            window_disk_util.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_disk_util.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_dynamic_monitor.Owner = Application.Current.MainWindow;
            window_dynamic_monitor.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_dynamic_monitor.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_rtc.Owner = Application.Current.MainWindow;
            window_rtc.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_rtc.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_core_analyzer_workload.Owner = Application.Current.MainWindow;
            window_core_analyzer_workload.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_core_analyzer_workload.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_coresnapshot.Owner = Application.Current.MainWindow;
            window_coresnapshot.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_coresnapshot.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_coresnapshotlite2.Owner = Application.Current.MainWindow;
            window_coresnapshotlite2.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_coresnapshotlite2.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_remote_monitor.Owner = Application.Current.MainWindow;
            window_remote_monitor.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_remote_monitor.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            window_setting.Owner = Application.Current.MainWindow;
            window_setting.Top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            window_setting.Left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;//-23 for blank

            Console.WriteLine("SizeChanged - ({0},{1})", Top, Left);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            Console.WriteLine("StateChanged - ({0},{1})", Top, Left);
        }

        /// <summary>
        /// Moves only the windows whose Owner is this window, each centered by its own size with
        /// the same offsets as Window_SizeChanged.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            Console.WriteLine("LocationChanged - ({0},{1})", Top, Left);
            //等window_drive_info和本體位置動步
            foreach (Window win in this.OwnedWindows)
            {
                win.Top = Top + (this.ActualHeight - win.ActualHeight) / 2 + 85;
                win.Left = Left + (this.ActualWidth - win.ActualWidth) / 2 - 23;//-23 for blank
            }
        }

        /// <summary>
        /// Removes the tray icon first, since CloseProcess ends the process.
        /// </summary>
        private void Btn_Close(object sender, RoutedEventArgs e)
        {
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
            CloseProcess();

        }

        /// <summary>
        /// Close raises the Closing handler, which saves settings; Environment.Exit then ends the
        /// process even if other windows or threads are still alive.
        /// </summary>
        private void CloseProcess()
        {
            Close();

            System.Environment.Exit(System.Environment.ExitCode);
        }

        /// <summary>
        /// Minimizing hides the window, leaving it reachable through the tray icon; other state
        /// changes do nothing here.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                Hide();
            }
        }

        private void Btn_Minimize(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Shifts the tab window one drive to the left, relabels the tabs from tabShift + 1 and
        /// reselects; at tabShift 0 it does nothing.
        /// </summary>
        private void Btn_Tab_Left_Control_Click(object sender, RoutedEventArgs e)
        {
            if(tabShift == 0)
            {
                return;
            }

            tabShift--;

            int first = tabShift+1;
            int second = tabShift + 2;
            int third = tabShift + 3;
            int four = tabShift + 4;

            Label_Tab1.Content = "Drive" + first;
            Label_Tab2.Content = "Drive" + second;
            Label_Tab3.Content = "Drive" + third;
            Label_Tab4.Content = "Drive" + four;


            // Shifting keeps CurrDev unchanged when it stays inside the window. When it falls
            // outside, switchTab moves it to tab 4. For example, with CurrDev 4 and tabShift now 0,
            // the index is 5, so tab 4 is selected.
            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        /// <summary>
        /// Shifts right while drives remain beyond the fourth tab: with devCnt 6, tabShift can rise
        /// to 2, showing Drive3 to Drive6.
        /// </summary>
        private void Btn_Tab_Right_Control_Click(object sender, RoutedEventArgs e)
        {
            // Shifting stops once tabShift + 4 reaches devCnt, meaning the fourth tab already
            // shows the last drive.
            if((tabShift + 4) >= devCnt)
            {
                return;
            }

            tabShift++;

            int first = tabShift + 1;
            int second = tabShift + 2;
            int third = tabShift + 3;
            int four = tabShift + 4;

            Label_Tab1.Content = "Drive" + first;
            Label_Tab2.Content = "Drive" + second;
            Label_Tab3.Content = "Drive" + third;
            Label_Tab4.Content = "Drive" + four;

            // A selection that falls left of the window gives index 0, so with CurrDev 0 and
            // tabShift now 1, tab 1 is selected and CurrDev becomes 1.
            int index = DriveInfoLog.CurrDev + 1 - tabShift;
            switchTab(index);
        }

        #region Save Log
        /// <summary>
        /// Writes the log to SettingLog.LogPath through the settings page and confirms with a
        /// dialog.
        /// </summary>
        public void SaveLog()
        {
            window_setting.SaveLog(SettingLog.LogPath);

            WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The log has been saved").ToString(), false);
            WMD.ShowDialog();
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            SaveLog();
        }
        #endregion

        /// <summary>
        /// Synchronous rescan; unlike ThreadRefresh, no progress dialog appears.
        /// </summary>
        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        #region About
        /// <summary>
        /// A new About window is built and shown modally each time, labelled with
        /// SettingLog.ToolName.
        /// </summary>
        private void Btn_About_Click(object sender, RoutedEventArgs e)
        {
            window_about = new WindowAbout();

            window_about.label_TooName.Content = SettingLog.ToolName;
            window_about.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Disk utility page using window_disk_util, with the RAID refusal, monitor prompt and
        /// settings validation. Like Btn_Tool_Click it resets isWPFinished and recomputes the
        /// button states before Show.
        /// </summary>
        private void Btn_Test_Tool_Click(object sender, RoutedEventArgs e)
        {
            if(DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = true;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_disk_util.SetLocate(this.Top, this.Left);

            window_drive_info.Hide();
            window_smart.Hide();

            window_disk_util.isWPFinished = false;
            window_disk_util.SetWriteProtectStatus();
            
            window_disk_util.SetCoresnapshotButtonStatus();

            window_disk_util.SetDeviceSelfTestButtonStatus();

            window_disk_util.SetSecurityEraseButtonStatus();

            window_disk_util.SetOptimizationButtonStatus();

            window_disk_util.Show();
            window_disk_util.SetDriveModelLabel();

            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_rtc.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }

        /// <summary>
        /// Dynamic monitor page with a RAID refusal and settings validation; there is no
        /// leave-monitor prompt because this is the monitor page itself.
        /// </summary>
        private void Btn_Dynamic_Workload_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = true;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();

            window_dynamic_monitor.SetLocate(this.Top, this.Left);
            window_dynamic_monitor.SetDriveModelLabel();
            window_dynamic_monitor.Show();
            window_core_analyzer_workload.Hide();

            window_rtc.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }

        /// <summary>
        /// Remote monitor page; SetControlItem loads its controls before Show.
        /// </summary>
        private void Btn_Remote_Monitor_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = true;
            Btn_Setting.IsDefault = false;

            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();

            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_rtc.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_remote_monitor.SetLocate(this.Top, this.Left);
            window_remote_monitor.SetControlItem();
            window_remote_monitor.Show();

            window_setting.Hide();
        }



        /// <summary>
        /// Each web button opens a fixed page through the shell, which hands the address to the
        /// default browser.
        /// </summary>
        private void Btn_Web1_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://industrial.vendor.example/en-ww");
        }

        private void Btn_Web3_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://industrial.vendor.example/en-ww/NEWS-List/");
        }

        private void Btn_Web2_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://industrial.vendor.example/en-ww/Technology-List/");
        }

        private void Btn_Web4_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://industrial.vendor.example/en-ww/Download/Software");
        }

        /// <summary>
        /// The two scroll buttons move the function button strip by one line step.
        /// </summary>
        private void btn_scroll_left_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Function_List.LineLeft();
        }

        private void btn_scroll_rigth_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Function_List.LineRight();
        }

        /// <summary>
        /// Snapshot version 1 page. It is refused for RAID drives, for drives without snapshot
        /// support and for any version other than 1; SetInfo and the button states are filled
        /// before Show.
        /// </summary>
        private void Btn_CoreSnapshot_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev] == false)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            // Only version 1 drives open this page; version 2 drives use the Lite2 page.
            if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 1)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = true;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();

            window_drive_info.Hide();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.SetLocate(this.Top, this.Left);
            window_coresnapshot.SetInfo();
            window_coresnapshot.SetCoresnapshotButtonStatus();
            window_coresnapshot.Show();

            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }

        /// <summary>
        /// RTC page, refused for RAID drives and for drives without RTC support; SetInfo loads the
        /// page before Show.
        /// </summary>
        private void Btn_RTC_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (DriveInfoLog.isRTCSupport[DriveInfoLog.CurrDev] == false)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_RTC.IsDefault = true;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();

            window_drive_info.Hide();
            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();

            window_rtc.SetLocate(this.Top, this.Left);
            window_rtc.SetInfo();
            window_rtc.Show();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }

        /// <summary>
        /// Lite2 snapshot page, the counterpart of Btn_CoreSnapshot_Click for drives reporting
        /// version 2.
        /// </summary>
        private void Btn_CoreSnapshotLite2_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)EUtility.BusType.BusTypeRAID)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev] == false)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 2)
            {
                WindowMessageDialog WMD = new WindowMessageDialog(this.FindResource("The device is not supported.").ToString(), false);
                WMD.ShowDialog();

                return;
            }

            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                string msg = this.FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString();
                WindowMessageDialog WMD = new WindowMessageDialog(msg, true);
                if (WMD.ShowDialog() == false)
                {
                    return;
                }
            }

            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = true;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();

            window_drive_info.Hide();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();

            window_coresnapshotlite2.SetLocate(this.Top, this.Left);
            window_coresnapshotlite2.SetInfo();
            window_coresnapshotlite2.SetCoresnapshotButtonStatus();
            window_coresnapshotlite2.Show();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }

        /// <summary>
        /// Overload used by ComboBox_SelectionChanged. It skips the RAID, support, version and
        /// monitor checks and stops only on failed settings validation, so the Lite2 page opens for
        /// whichever drive was just selected.
        /// </summary>
        private void Btn_CoreSnapshotLite2_Click()
        {
            if (window_setting.CheckItem() == false)
            {
                return;
            }

            window_setting.Apply();
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = true;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();

            window_drive_info.Hide();

            window_smart.Hide();

            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();

            window_coresnapshot.Hide();

            window_coresnapshotlite2.SetLocate(this.Top, this.Left);
            window_coresnapshotlite2.SetInfo();
            window_coresnapshotlite2.SetCoresnapshotButtonStatus();
            window_coresnapshotlite2.Show();

            window_rtc.Hide();

            window_remote_monitor.Hide();
            window_remote_monitor.Apply();

            window_setting.Hide();
        }
    }
}
