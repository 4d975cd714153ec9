/*
 * Fills the SMART page's list with the attributes of drive DriveInfoLog.CurrDev, read from static
 * per-drive logs. An NVMe drive gets a fixed list of named rows from NVME_SMART_LOG with an empty
 * ID column. Any other drive gets one row per SMARTLog entry, with its ID in two-digit hex. Each
 * row is an anonymous object holding ID, Attribute and RawData. SetTable clears the list first, so
 * calling it again replaces the rows rather than adding to them.
 */
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// WindowSMART.xaml 的互動邏輯
    /// </summary>
    public partial class WindowSMART : Window
    {
        public WindowSMART()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        /// <summary>
        /// Lists the SMART entries of the current drive. A SATA drive shows its ItemCnt entries of
        /// SMARTLog; an NVMe drive has no attribute IDs and shows its NVMe SMART values.
        /// </summary>
        public void SetTable()
        {
            int idx = DriveInfoLog.CurrDev;

            // Clearing first makes a repeated call replace the rows instead of appending a second
            // copy.
            listView_SMART.Items.Clear();

            // Any bus type other than NVMe, including an unknown one, takes the SATA branch and
            // reads SMARTLog.
            if (DriveInfoLog.busType[idx] == (int)EUtility.BusType.BusTypeNVME)
            {
                // NVMe rows have no attribute ID, so the ID column is left empty. Values go in as
                // objects, and no unit conversion is applied here. These first rows follow the
                // field order of the standard NVMe SMART/Health Information log.
                AddRow("", "Critical Warning", NVME_SMART_LOG.CriticalWarning[idx]);
                AddRow("", "Composite Temperature", NVME_SMART_LOG.CompositeTemperture[idx]);
                AddRow("", "Available Spare", NVME_SMART_LOG.AvailableSpare[idx]);
                AddRow("", "Available Spare Threshold", NVME_SMART_LOG.AvailableSpareThreshold[idx]);
                AddRow("", "Percentage Used", NVME_SMART_LOG.PercentageUsed[idx]);
                AddRow("", "Data Units Read", NVME_SMART_LOG.DataUnitsRead[idx]);
                AddRow("", "Data Units Written", NVME_SMART_LOG.DataUnitsWritten[idx]);
                AddRow("", "Host Read Commands", NVME_SMART_LOG.HostReadCommand[idx]);
                AddRow("", "Host Write Commands", NVME_SMART_LOG.HostWriteCommand[idx]);
                AddRow("", "Controller Busy Time", NVME_SMART_LOG.ControllerBusyTime[idx]);
                AddRow("", "Power Cycles", NVME_SMART_LOG.PowerCycle[idx]);
                AddRow("", "Power On Hours", NVME_SMART_LOG.PowerOnHours[idx]);
                AddRow("", "Unsafe Shutdowns", NVME_SMART_LOG.UnsafeShutdown[idx]);
                AddRow("", "Media and Data Integrity Errors", NVME_SMART_LOG.MediaAndDataIntegrityErr[idx]);
                AddRow("", "Number of Error Information Log Entries", NVME_SMART_LOG.NumberOfErrInfoLogEntries[idx]);
                AddRow("", "Warning Composite Temperature Time", NVME_SMART_LOG.WarningCompositeTemperatureTime[idx]);
                AddRow("", "Critical Composite Temperature Time", NVME_SMART_LOG.CriticalCompositeTemperatureTime[idx]);
                AddRow("", "Temperature Sensor 1", NVME_SMART_LOG.TemperatureSensor1[idx]);
                AddRow("", "Temperature Sensor 2", NVME_SMART_LOG.TemperatureSensor2[idx]);
                AddRow("", "Temperature Sensor 3", NVME_SMART_LOG.TemperatureSensor3[idx]);
                AddRow("", "Temperature Sensor 4", NVME_SMART_LOG.TemperatureSensor4[idx]);
                AddRow("", "Temperature Sensor 5", NVME_SMART_LOG.TemperatureSensor5[idx]);
                AddRow("", "Temperature Sensor 6", NVME_SMART_LOG.TemperatureSensor6[idx]);
                AddRow("", "Temperature Sensor 7", NVME_SMART_LOG.TemperatureSensor7[idx]);
                AddRow("", "Temperature Sensor 8", NVME_SMART_LOG.TemperatureSensor8[idx]);
                // From here on, the rows are not fields of the standard NVMe SMART/Health log;
                // they come from further arrays in NVME_SMART_LOG.
                AddRow("", "Controller Model", NVME_SMART_LOG.ControllerModel[idx]);
                AddRow("", "SMART Version", NVME_SMART_LOG.SMARTVer[idx]);
                AddRow("", "PE Cycle", NVME_SMART_LOG.PECycle[idx]);
                AddRow("", "Flash Type", NVME_SMART_LOG.FlashType[idx]);
                AddRow("", "SSD Protect Mode", NVME_SMART_LOG.SSDProtectMode[idx]);
                AddRow("", "ECC Fail Count", NVME_SMART_LOG.ECCFailCnt[idx]);
                AddRow("", "PHY Error Count", NVME_SMART_LOG.PHYErrCnt[idx]);
                AddRow("", "CRC Error Count", NVME_SMART_LOG.CRCErrCnt[idx]);
                AddRow("", "Total Early Bad Block Count", NVME_SMART_LOG.TotalEBBCnt[idx]);
                AddRow("", "Total Later Bad Block Count", NVME_SMART_LOG.TotalLBBCnt[idx]);
                AddRow("", "Max Erase Count", NVME_SMART_LOG.MaxEraseCnt[idx]);
                AddRow("", "Average Erase Count", NVME_SMART_LOG.AvgEraseCnt[idx]);
                AddRow("", "Program Fail Count", NVME_SMART_LOG.ProgramFailCnt[idx]);
                AddRow("", "Erase Fail Count", NVME_SMART_LOG.EraseFailCnt[idx]);
                AddRow("", "Flash Write Sectors", NVME_SMART_LOG.FlashWriteSector[idx]);
                AddRow("", "Total Spare Blocks", NVME_SMART_LOG.TotalSpareBlock[idx]);
                AddRow("", "Current Spare Blocks", NVME_SMART_LOG.CurrentSpareBlock[idx]);
                AddRow("", "Read Retry Count", NVME_SMART_LOG.ReadRetryCount[idx]);
            }
            else
            {
                // ItemCnt[idx] gives how many entries this drive has, and zero leaves the list
                // empty. A count larger than the second dimension of the SMARTLog arrays would
                // throw IndexOutOfRangeException.
                for (int i = 0; i < SMARTLog.ItemCnt[idx]; i++)
                {
                    // X2 writes the ID as at least two upper-case hex digits: 9 becomes "09" and
                    // 194 becomes "C2".
                    AddRow(SMARTLog.ID[idx, i].ToString("X2"), SMARTLog.Attribute[idx, i], SMARTLog.RawData[idx, i]);
                }
            }
        }

        private void AddRow(string id, string attribute, object rawdata)
        {
            // Each row is an anonymous object whose ID, Attribute and RawData properties hold the
            // three column values. The list keeps the object itself.
            listView_SMART.Items.Add(new { ID = id, Attribute = attribute, RawData = rawdata });
        }
    }
}
