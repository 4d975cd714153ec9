/*
 * Holds the program's shared drive state as static arrays that any window reads and writes
 * directly, with no locking and no change events. Each row is one device index, and
 * DriveInfoLog.CurrDev picks the row that the detail windows show, so it must be set before they
 * fill their labels. Field names and widths line up with the native structures in DriveStructs,
 * such as the 30 SMART entries and the 168-hour histories. SettingLog holds option values as plain
 * statics, separate from the saved Properties.Settings.
 */
using System.Windows;

namespace SSDWidget
{
    // Per-drive values, indexed by device index: 36 CSMI places and 6 standard ones, plus the one
    // past the end that SetAutoRecoveryReboot reads. Drive letters are 27 wide, since GetTRIMPara
    // reads the index DriveLetterCnt.

    public static class DriveInfoLog
    {
        /// <summary>
        /// This is the row index into every per-drive array below. WindowCoreSnapshot and
        /// WindowCoreAnalyzerWorkload read it each time they fill, so a value outside 0 to 42 makes
        /// them throw IndexOutOfRangeException.
        /// </summary>
        public static int CurrDev;
        public static int CurrPart;
        public static int TotDevCnt;
        public static bool isRefreshUpdating;
        public static bool isTesting;
        public static bool isRefreshInTesting;

        /// <summary>
        /// The detail windows print this after the localized "Disk" word and Phyno, with five
        /// spaces between number and model.
        /// </summary>
        public static string[] ModelName = new string[43];
        public static string[] FirmwareVersion = new string[43];
        public static string[] SerialNumber = new string[43];
        public static string[] SupportFeature = new string[43];
        public static string[] SMARTVer = new string[43];
        public static string[] DriveSpeed = new string[43];
        /// <summary>
        /// This number is shown after the localized "Disk" word in the window headers.
        /// </summary>
        public static int[] Phyno = new int[43];
        public static int[] busType = new int[43];
        public static int[] RAIDIndex = new int[43];
        public static bool[] isDuplicateCSMItem = new bool[43];

        /// <summary>
        /// These raw counters are ulong, matching the 64-bit fields of DRIVE_INFO, so a copy
        /// between them needs no cast.
        /// </summary>
        public static ulong[] LifetimeLeft = new ulong[43];
        public static ulong[] AverageEraseCount = new ulong[43];
        public static ulong[] TotalSectorWrite = new ulong[43];
        public static ulong[] TotalLaterBadCount = new ulong[43];
        public static ulong[] BadBlockThreshold = new ulong[43];
        public static ulong[] FreeBlockThreshold = new ulong[43];
        public static ulong[] CurrentFreeBlock = new ulong[43];
        public static ulong[] SSDProtectMode = new ulong[43];
        public static ulong[] PowerOnHours = new ulong[43];
        public static ulong[] VoltageValue = new ulong[43];
        public static ulong[] TotalCapacity = new ulong[43];

        /// <summary>
        /// These are 32-bit, like the matching int fields of DRIVE_INFO.
        /// </summary>
        public static int[] Temperature = new int[43];
        public static int[] PECycle = new int[43];
        public static int[] FlashType = new int[43];
        public static int[] Solution = new int[43];
        public static int[] scsiCmdSupportType = new int[43];
        public static int[] FormFactor = new int[43];
        public static int[] CoreSnapshotVersion = new int[43];

        /// <summary>
        /// The five tables below share the shape [43, 27]. The first index is the device and the
        /// second the partition slot, which is one wider than DRIVE_INFO's 26 entries.
        /// </summary>
        public static int[] DriveLetterCnt = new int[43];
        public static char[,] DriveLetter = new char[43, 27];
        public static ulong[,] PartiFree = new ulong[43, 27];
        public static ulong[,] PartiTot = new ulong[43, 27];
        public static int[,] PartitionNumber = new int[43, 27];
        public static int[,] PartitionOffsetAddr = new int[43, 27];

        /// <summary>
        /// WindowCoreSnapshot hides both the backup and the recovery panel when
        /// isCoresnapshotSupport is false for the current drive.
        /// </summary>
        public static bool[] isPartStartOffset4KAlignment = new bool[43];
        public static bool[] isCryptoScrambleSupport = new bool[43];
        public static bool[] isWriteProtctSupport = new bool[43];
        public static bool[] isCoresnapshotSupport = new bool[43];
        public static bool[] isDeviceSelfTestSupport = new bool[43];
        public static bool[] isSecureEraseSupport = new bool[43];
        public static bool[] isCoreAnalyzerSupport = new bool[43];
        public static bool[] isVoltageDetectionSupport = new bool[43];
        public static bool[] isRTCSupport = new bool[43];
        public static bool[] isTRIMSupport = new bool[43];

        /// <summary>
        /// WindowCoreSnapshot reads CoresnapshotMode as 0, 1 or 2 and shows any other value as
        /// undefined.
        /// </summary>
        public static int[] CoresnapshotMode = new int[43];
        public static int[] CoresnapshotAbortErrorCode = new int[43];
        public static int[] CoresnapshotSystemReadyStatus = new int[43];
        public static int[] CoresnapshotAutoRecoveryStatus = new int[43];
        public static int[] CoresnapshotBootFailedCounts = new int[43];
        public static int[] CoresnapshotBootFailedTimes = new int[43];
        public static int[] CoresnapshotAutoRecoveryRebootStatus = new int[43];
        /// <summary>
        /// This is shown as-is in the snapshot window, so it must already be formatted for display.
        /// A null leaves the label empty.
        /// </summary>
        public static string[] LastBackupTime = new string[43];
    }

    /// <summary>
    /// The first three arrays match HEALTH_STATUS's three ints, field for field.
    /// </summary>
    public static class HeathStatusLog
    {
        public static int[] percentage = new int[43];
        public static int[] status = new int[43];
        public static int[] WarningType = new int[43];
        public static bool[] isShowMessageDialog = new bool[43];
    }

    public static class LifetimeStatusLog
    {
        /// <summary>
        /// These hold the same three values as LIFETIME_STATUS, by name and order.
        /// </summary>
        public static int[] lifetime = new int[43];
        public static int[] percentage = new int[43];
        public static int[] overlifetime = new int[43];
    }

    // Sector counts (512 bytes each).
    public static class WorkloadStatusLog
    {
        /// <summary>
        /// For example, a value of 2,000,000 sectors is 2,000,000 × 512 = 1,024,000,000 bytes,
        /// about 0.95 GiB.
        /// </summary>
        public static ulong[] Today = new ulong[43];
        public static ulong[] Daily = new ulong[43];
        public static ulong[] Week = new ulong[43];
        public static ulong[] Total = new ulong[43];
    }

    public static class SMARTLog
    {
        /// <summary>
        /// There are 30 columns per drive, the same count as DRIVE_INFO.smart. ID, Attribute and
        /// RawData line up with SMART_LOG's id, attribute and rawdata.
        /// </summary>
        public static int[,] ID = new int[43, 30];
        public static string[,] Attribute = new string[43, 30];
        public static ulong[,] RawData = new ulong[43, 30];
        public static int[] ItemCnt = new int[43];
    }

    public static class NVME_SMART_LOG
    {
        /// <summary>
        /// There is one entry per NVME_SMART_INFO field, in the same order. ControllerModel and
        /// SMARTVer are strings here but fixed byte arrays of 32 and 16 in the native structure, so
        /// they need converting when copied.
        /// </summary>
        public static ulong[] CriticalWarning = new ulong[43];
        public static ulong[] CompositeTemperture = new ulong[43];
        public static ulong[] AvailableSpare = new ulong[43];
        public static ulong[] AvailableSpareThreshold = new ulong[43];
        public static ulong[] PercentageUsed = new ulong[43];
        public static ulong[] DataUnitsRead = new ulong[43];
        public static ulong[] DataUnitsWritten = new ulong[43];
        public static ulong[] HostReadCommand = new ulong[43];
        public static ulong[] HostWriteCommand = new ulong[43];
        public static ulong[] ControllerBusyTime = new ulong[43];
        public static ulong[] PowerCycle = new ulong[43];
        public static ulong[] PowerOnHours = new ulong[43];
        public static ulong[] UnsafeShutdown = new ulong[43];
        public static ulong[] MediaAndDataIntegrityErr = new ulong[43];
        public static ulong[] NumberOfErrInfoLogEntries = new ulong[43];
        public static ulong[] WarningCompositeTemperatureTime = new ulong[43];
        public static ulong[] CriticalCompositeTemperatureTime = new ulong[43];
        public static ulong[] TemperatureSensor1 = new ulong[43];
        public static ulong[] TemperatureSensor2 = new ulong[43];
        public static ulong[] TemperatureSensor3 = new ulong[43];
        public static ulong[] TemperatureSensor4 = new ulong[43];
        public static ulong[] TemperatureSensor5 = new ulong[43];
        public static ulong[] TemperatureSensor6 = new ulong[43];
        public static ulong[] TemperatureSensor7 = new ulong[43];
        public static ulong[] TemperatureSensor8 = new ulong[43];
        public static string[] ControllerModel = new string[43];
        public static string[] SMARTVer = new string[43];
        public static ulong[] PECycle = new ulong[43];
        public static int[] FlashType = new int[43];
        public static ulong[] SSDProtectMode = new ulong[43];
        public static ulong[] ECCFailCnt = new ulong[43];
        public static ulong[] PHYErrCnt = new ulong[43];
        public static ulong[] CRCErrCnt = new ulong[43];
        public static ulong[] TotalEBBCnt = new ulong[43];
        public static ulong[] TotalLBBCnt = new ulong[43];
        public static ulong[] MaxEraseCnt = new ulong[43];
        public static ulong[] AvgEraseCnt = new ulong[43];
        public static ulong[] ProgramFailCnt = new ulong[43];
        public static ulong[] EraseFailCnt = new ulong[43];
        public static ulong[] FlashWriteSector = new ulong[43];
        public static ulong[] TotalSpareBlock = new ulong[43];
        public static ulong[] CurrentSpareBlock = new ulong[43];
        public static ulong[] ReadRetryCount = new ulong[43];
    }

    public static class CoreAnalyzerWorkload
    {
        public static int[] LogVersion = new int[43];
        /// <summary>
        /// The second dimension of each table equals the SizeConst of the matching array in
        /// CORE_ANALYZER_WORKLOAD2. WindowCoreAnalyzerWorkload.GetRow sizes its pie data from that
        /// dimension, so a width of 2 here gives a two-slice pie and gReadLensSum's 8 gives eight
        /// slices.
        /// </summary>
        public static ulong[,] gTotalCmdSumSum = new ulong[43, 2];
        public static ulong[,] gTotalSectorSum = new ulong[43, 2];
        public static ulong[,] gTotalSeqRandCmdSum = new ulong[43, 4];
        public static ulong[,] gReadLensSum = new ulong[43, 8];
        public static ulong[,] gWriteLensSum = new ulong[43, 8];
        public static ulong[,] gAligment4kSum = new ulong[43, 4];
        public static ulong[,] gStandbySum = new ulong[43, 168];
        public static ulong[,] gFlushcacheSum = new ulong[43, 168];
        public static ulong[,] gTRIMSum = new ulong[43, 168];
        public static ulong[,] gTotalErasedBlkSum = new ulong[43, 168];
        public static ulong[,] gTotalAVEBlkSum = new ulong[43, 168];
        public static ulong[,] gTotalPWcycleSum = new ulong[43, 168];
        public static ulong[,] gTotalIdleTimeSum = new ulong[43, 6];
        public static ulong[,] gThermalhistroy = new ulong[43, 168];
        public static ulong[,] gJEDECSum = new ulong[43, 6];
        public static ulong[,] gTimeStepSum = new ulong[43, 168];
    }

    public static class SettingLog
    {
        /// <summary>
        /// These statics have no persistence of their own. Properties.Settings keeps saved values
        /// under similar names, for example IPSetting.
        /// </summary>
        public static string IP;
        public static string UserName;
        public static string Password;
        public static string Platform;
        public static string Group;
        public static int Port;
        public static int CheckStatusTime;
        public static bool isStartup;
        public static bool isMinimize;
        public static bool isConnect;
        public static bool isCheckStatus;
        public static bool isAutoSave;
        public static bool isFirstStartup;
        public static bool isTimerRunning;
        public static string LogPath;
        public static string Language;

        // The program's name, as the main window's title gives it.
        public static string ToolName
        {
            // The title is read on every access, so this follows a retitled window. It needs
            // Application.Current.MainWindow to be set, or the access throws
            // NullReferenceException.
            get { return Application.Current.MainWindow.Title; }
        }
    }
}
