/*
 * Drives the disk-utility page for the drive at DriveInfoLog.CurrDev. The label names that drive's
 * disk number and model. Each Set...Status method passes one support flag from DriveInfoLog to
 * SetButtonStatus, which enables the matching button and label or greys them out. CoreSnapshot
 * status comes from a native DLL call that fills a byte buffer the caller supplies. Every method
 * indexes DriveInfoLog arrays by CurrDev, so CurrDev must already name a scanned drive.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SSDWidget
{
    /// <summary>
    /// WindowDiskUtil.xaml 的互動邏輯
    /// </summary>
    public partial class WindowDiskUtil : Window
    {
        // Get Coresnapshot status
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoresnapshotGetStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern int lpDLLCoresnapshotGetStatus(int phyno, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] data);

        public bool isWPFinished;

        public WindowDiskUtil()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the page 190 units below the given top and at the given left.
        /// </summary>
        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        public void SetDriveModelLabel()
        {
            // Builds text such as "Disk 1" followed by five spaces and the model name, from the
            // localised "Disk" resource, the physical drive number and the model. FindResource
            // throws if the resource key is missing.
            this.label_ModelName.Content = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
        }

        public void SetWriteProtectStatus()
        {
            SetButtonStatus(this.Btn_WriteProtect, this.label_WriteProtect, DriveInfoLog.isWriteProtctSupport[DriveInfoLog.CurrDev]);
        }

        public void SetCoresnapshotButtonStatus()
        {
            SetButtonStatus(this.Btn_Coresnapshot, this.label_Coresnapshot, DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev]);
        }

        public void SetDeviceSelfTestButtonStatus()
        {
            SetButtonStatus(this.Btn_DeviceSelfTest, this.label_DeviceSelfTest, DriveInfoLog.isDeviceSelfTestSupport[DriveInfoLog.CurrDev]);
        }

        public void SetSecurityEraseButtonStatus()
        {
            SetButtonStatus(this.Btn_SecurityErase, this.label_SecurityErase, DriveInfoLog.isSecureEraseSupport[DriveInfoLog.CurrDev]);
        }

        public void SetOptimizationButtonStatus()
        {
            SetButtonStatus(this.Btn_Optimization, this.label_Optimization, DriveInfoLog.isTRIMSupport[DriveInfoLog.CurrDev]);
        }

        /// <summary>
        /// The native call writes into buf in place, and ref does not swap the array. The DLL
        /// declaration marshals buf in and out as a six-byte array, so callers pass at least six
        /// bytes. The DLL's int result is returned unchanged.
        /// </summary>
        public int GetCoresnapshotStatus(int phyno, ref byte[] buf)
        {
            return lpDLLCoresnapshotGetStatus(phyno, buf);
        }

        /// <summary>
        /// A supported function gets an enabled button with a highlighted label; any other is
        /// greyed out. The CoreSnapshot page sets its buttons the same way.
        /// </summary>
        internal static void SetButtonStatus(Button button, Label label, bool isSupport)
        {
            if (isSupport)
            {
                button.IsEnabled = true;
                button.IsDefault = false;
                // The colour is parsed from an ARGB hex string with alpha FF, so it is fully
                // opaque. Each call builds a new brush.
                label.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFD0F154"));
            }
            else
            {
                button.IsEnabled = false;
                button.IsDefault = true;
                label.Foreground = Brushes.Gray;
            }
        }
    }
}
