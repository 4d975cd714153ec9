/*
 * Declares the managed images of the blocks SSDWidgetFunc.dll fills: drive details with SMART and
 * NVMe data nested inside, health, lifetime and workload summaries, partition parameters and Core
 * Analyzer counters. No field may be added, removed, reordered or resized unless the native side
 * changes the same way, or every later field is read from the wrong offset. Inline arrays use
 * ByValArray with a fixed SizeConst, so the managed array has exactly that many elements whatever
 * the data holds. The offsets given below assume default packing.
 */
using System.Runtime.InteropServices;

namespace SSDWidget
{
    // The structures SSDWidgetFunc.dll hands back through a pointer to its own memory. Each is read
    // with Marshal.PtrToStructure, so the field order, types and array sizes are the native layout.

    [StructLayout(LayoutKind.Sequential)]
    public struct SMART_LOG
    {
        /// <summary>
        /// The layout is id at offset 0, the 32-byte attribute at 4 to 35, then four padding bytes,
        /// and rawdata at 40. That makes 48 bytes per entry.
        /// </summary>
        public int id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] attribute;
        public ulong rawdata;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NVME_SMART_INFO
    {
        /// <summary>
        /// Twenty-five ulongs, from CriticalWarning through TemperatureSensor8, fill the first 200
        /// bytes. The two byte arrays then sit at 200 and 232 and end at 248, so PECycle already
        /// starts 8-aligned.
        /// </summary>
        public ulong CriticalWarning;
        public ulong CompositeTemperture;
        public ulong AvailableSpare;
        public ulong AvailableSpareThreshold;
        public ulong PercentageUsed;
        public ulong DataUnitsRead;
        public ulong DataUnitsWritten;
        public ulong HostReadCommand;
        public ulong HostWriteCommand;
        public ulong ControllerBusyTime;
        public ulong PowerCycle;
        public ulong PowerOnHours;
        public ulong UnsafeShutdown;
        public ulong MediaAndDataIntegrityErr;
        public ulong NumberOfErrInfoLogEntries;
        public ulong WarningCompositeTemperatureTime;
        public ulong CriticalCompositeTemperatureTime;
        public ulong TemperatureSensor1;
        public ulong TemperatureSensor2;
        public ulong TemperatureSensor3;
        public ulong TemperatureSensor4;
        public ulong TemperatureSensor5;
        public ulong TemperatureSensor6;
        public ulong TemperatureSensor7;
        public ulong TemperatureSensor8;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ControllerModel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] SMARTVer;
        public ulong PECycle;
        /// <summary>
        /// This is the one int among ulongs. It sits at 256 and is followed by four padding bytes,
        /// so SSDProtectMode begins at 264.
        /// </summary>
        public int FlashType;
        public ulong SSDProtectMode;
        public ulong ECCFailCnt;
        public ulong PHYErrCnt;
        public ulong CRCErrCnt;
        public ulong TotalEBBCnt;
        public ulong TotalLBBCnt;
        public ulong MaxEraseCnt;
        public ulong AvgEraseCnt;
        public ulong ProgramFailCnt;
        public ulong EraseFailCnt;
        public ulong FlashWriteSector;
        public ulong TotalSpareBlock;
        public ulong CurrentSpareBlock;
        public ulong ReadRetryCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DRIVE_INFO
    {
        /// <summary>
        /// The six byte arrays are fixed-width fields totalling 64 + 16 + 32 + 128 + 16 + 32 = 288
        /// bytes before the first int.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] ModelName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Firmware;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Feature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] smartVer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SATASpeed;
        /// <summary>
        /// Ten ints, 40 bytes, run from offset 288 to 328. That end is 8-aligned, so LifetimeLeft
        /// follows with no padding.
        /// </summary>
        public int phyno;
        public int busType;
        public int Temperature;
        public int PECycle;
        public int FlashType;
        public int Sol;
        public int scsiCmdSupportType;
        public int DriveLetterCnt;
        public int FormFactor;
        public int CoreSnapshotVersion;
        public ulong LifetimeLeft;
        public ulong AverageEraseCount;
        public ulong TotalSectorWrite;
        public ulong TotalLaterBadCount;
        public ulong BadBlockThreshold;
        public ulong FreeBlockThreshold;
        public ulong CurrentFreeBlock;
        public ulong SSDProtectMode;
        public ulong PowerOnHours;
        public ulong VoltageValue;
        public ulong Capacity;
        /// <summary>
        /// DriveLetter has 26 bytes, so six padding bytes follow it before PartiFree can start on
        /// an 8-byte boundary.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] DriveLetter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public ulong[] PartiFree;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public ulong[] PartiTot;
        /// <summary>
        /// Each bool marshals as a 4-byte Win32 BOOL by default, so the nine flags take 36 bytes
        /// and any nonzero value reads as true.
        /// </summary>
        public bool isPartStartOffset4KAlignment;
        public bool isCryptoScrambleSupport;
        public bool isWriteProtctSupport;
        public bool isCoresnapshotSupport;
        public bool isDeviceSelfTestSupport;
        public bool isSecureEraseSupport;
        public bool isCoreAnalyzerSupport;
        public bool isVoltageDetectionSupport;
        public bool isRTCSupport;
        /// <summary>
        /// Thirty 48-byte SMART_LOG entries, 1,440 bytes in all, are stored inline. SMARTLog's 30
        /// columns per drive match this count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public SMART_LOG[] smart;
        /// <summary>
        /// This is embedded by value, not as a pointer, so the whole NVMe block sits at the end of
        /// DRIVE_INFO.
        /// </summary>
        public NVME_SMART_INFO nvme_smart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HEALTH_STATUS
    {
        /// <summary>
        /// These are three ints, 12 bytes, with no padding.
        /// </summary>
        public int percentage;
        public int status;
        public int WarningType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LIFETIME_STATUS
    {
        public int lifetime;
        public int percentage;
        public int overlifetime;
    }

    // Sector counts (512 bytes each).
    [StructLayout(LayoutKind.Sequential)]
    public struct WORKLOAD_STATUS
    {
        public ulong Today;
        public ulong Daily;
        public ulong Week;
        public ulong Total;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TRIM_PARAM
    {
        /// <summary>
        /// These are two ints. DriveInfoLog keeps the same pair in its PartitionNumber and
        /// PartitionOffsetAddr tables.
        /// </summary>
        public int PartitionNumber;
        public int PartitionOffsetAddr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_WORKLOAD
    {
        /// <summary>
        /// LogVersion comes first, so four padding bytes follow it and gTotalCmdSumSum starts at
        /// offset 8.
        /// </summary>
        public int LogVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalCmdSumSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalSectorSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gTotalSeqRandCmdSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gReadLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gWriteLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gAligment4kSum;
    }

    // The hourly histories hold 168 entries, one for every hour of a week.
    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_WORKLOAD2
    {
        /// <summary>
        /// This begins with the same six arrays as CORE_ANALYZER_WORKLOAD but without LogVersion,
        /// so its arrays start at offset 0. The two types cannot read the same block
        /// interchangeably.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalCmdSumSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalSectorSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gTotalSeqRandCmdSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gReadLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gWriteLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gAligment4kSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gStandbySum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gFlushcacheSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTRIMSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalErasedBlkSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalAVEBlkSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalPWcycleSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ulong[] gTotalIdleTimeSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gThermalhistroy;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ulong[] gJEDECSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTimeStepSum;
    }
}
