using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowDynamicMonitor.xaml 的互動邏輯
    /// </summary>
    public partial class WindowDynamicMonitor : Window
    {
        // True while a monitor runs; MainWindow asks before leaving the page then.
        public bool isRunning;

        public WindowDynamicMonitor()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        public void SetDriveModelLabel()
        {
            this.label_DiskNumber_ModelName.Content = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
        }

        /// <summary>
        /// Clears the chart and marks the monitor stopped.
        /// </summary>
        public void ResetChart()
        {
            this.image_Chart.Source = null;
            isRunning = false;
        }
    }
}
