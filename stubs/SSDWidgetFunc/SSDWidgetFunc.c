/*
 * Stand-in for SSDWidgetFunc.dll, the native drive library of SSDWidget, which talks to the
 * drives' firmware. The drives are a device and are not rebuilt: this plain stand-in answers the
 * program's calls from simulated drives, so that the program starts and every page runs on a
 * Windows machine without the vendor's library and drives.
 *
 * The drives are read from SSDWidgetFunc.ini beside the program: a section per physical drive
 * number, [Drive0] to [Drive5]. A missing section is no drive, a missing key is 0 or empty. What the
 * program's calls change (the CoreSnapshot state) is kept in memory for the run. Calls that would
 * reach a server, the registry or a drive's clock append a line to SSDWidgetFunc.log beside the
 * program instead.
 *
 * The structures have exactly the layout of their C# twins in src/DriveStructs.cs (x64).
 * Built with: x86_64-w64-mingw32-gcc -shared -o SSDWidgetFunc.dll SSDWidgetFunc.c
 */
#include <windows.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __declspec(dllexport)
#define DRIVE_COUNT 6
#define BUS_TYPE_NVME 17

typedef struct {
    int32_t id;
    char attribute[32];
    uint64_t rawdata;
} SMART_LOG;

typedef struct {
    uint64_t CriticalWarning;
    uint64_t CompositeTemperture;
    uint64_t AvailableSpare;
    uint64_t AvailableSpareThreshold;
    uint64_t PercentageUsed;
    uint64_t DataUnitsRead;
    uint64_t DataUnitsWritten;
    uint64_t HostReadCommand;
    uint64_t HostWriteCommand;
    uint64_t ControllerBusyTime;
    uint64_t PowerCycle;
    uint64_t PowerOnHours;
    uint64_t UnsafeShutdown;
    uint64_t MediaAndDataIntegrityErr;
    uint64_t NumberOfErrInfoLogEntries;
    uint64_t WarningCompositeTemperatureTime;
    uint64_t CriticalCompositeTemperatureTime;
    uint64_t TemperatureSensor1;
    uint64_t TemperatureSensor2;
    uint64_t TemperatureSensor3;
    uint64_t TemperatureSensor4;
    uint64_t TemperatureSensor5;
    uint64_t TemperatureSensor6;
    uint64_t TemperatureSensor7;
    uint64_t TemperatureSensor8;
    char ControllerModel[32];
    char SMARTVer[16];
    uint64_t PECycle;
    int32_t FlashType;
    uint64_t SSDProtectMode;
    uint64_t ECCFailCnt;
    uint64_t PHYErrCnt;
    uint64_t CRCErrCnt;
    uint64_t TotalEBBCnt;
    uint64_t TotalLBBCnt;
    uint64_t MaxEraseCnt;
    uint64_t AvgEraseCnt;
    uint64_t ProgramFailCnt;
    uint64_t EraseFailCnt;
    uint64_t FlashWriteSector;
    uint64_t TotalSpareBlock;
    uint64_t CurrentSpareBlock;
    uint64_t ReadRetryCount;
} NVME_SMART_INFO;

typedef struct {
    char ModelName[64];
    char Firmware[16];
    char SerialNumber[32];
    char Feature[128];
    char smartVer[16];
    char SATASpeed[32];
    int32_t phyno;
    int32_t busType;
    int32_t Temperature;
    int32_t PECycle;
    int32_t FlashType;
    int32_t Sol;
    int32_t scsiCmdSupportType;
    int32_t DriveLetterCnt;
    int32_t FormFactor;
    int32_t CoreSnapshotVersion;
    uint64_t LifetimeLeft;
    uint64_t AverageEraseCount;
    uint64_t TotalSectorWrite;
    uint64_t TotalLaterBadCount;
    uint64_t BadBlockThreshold;
    uint64_t FreeBlockThreshold;
    uint64_t CurrentFreeBlock;
    uint64_t SSDProtectMode;
    uint64_t PowerOnHours;
    uint64_t VoltageValue;
    uint64_t Capacity;
    char DriveLetter[26];
    uint64_t PartiFree[26];
    uint64_t PartiTot[26];
    BOOL isPartStartOffset4KAlignment;
    BOOL isCryptoScrambleSupport;
    BOOL isWriteProtctSupport;
    BOOL isCoresnapshotSupport;
    BOOL isDeviceSelfTestSupport;
    BOOL isSecureEraseSupport;
    BOOL isCoreAnalyzerSupport;
    BOOL isVoltageDetectionSupport;
    BOOL isRTCSupport;
    SMART_LOG smart[30];
    NVME_SMART_INFO nvme_smart;
} DRIVE_INFO;

typedef struct {
    int32_t percentage;
    int32_t status;
    int32_t WarningType;
} HEALTH_STATUS;

typedef struct {
    int32_t lifetime;
    int32_t percentage;
    int32_t overlifetime;
} LIFETIME_STATUS;

typedef struct {
    uint64_t Today;
    uint64_t Daily;
    uint64_t Week;
    uint64_t Total;
} WORKLOAD_STATUS;

typedef struct {
    int32_t LogVersion;
    uint64_t gTotalCmdSumSum[2];
    uint64_t gTotalSectorSum[2];
    uint64_t gTotalSeqRandCmdSum[4];
    uint64_t gReadLensSum[8];
    uint64_t gWriteLensSum[8];
    uint64_t gAligment4kSum[4];
} CORE_ANALYZER_WORKLOAD;

typedef struct {
    uint64_t gTotalCmdSumSum[2];
    uint64_t gTotalSectorSum[2];
    uint64_t gTotalSeqRandCmdSum[4];
    uint64_t gReadLensSum[8];
    uint64_t gWriteLensSum[8];
    uint64_t gAligment4kSum[4];
    uint64_t gStandbySum[168];
    uint64_t gFlushcacheSum[168];
    uint64_t gTRIMSum[168];
    uint64_t gTotalErasedBlkSum[168];
    uint64_t gTotalAVEBlkSum[168];
    uint64_t gTotalPWcycleSum[168];
    uint64_t gTotalIdleTimeSum[6];
    uint64_t gThermalhistroy[168];
    uint64_t gJEDECSum[6];
    uint64_t gTimeStepSum[168];
} CORE_ANALYZER_WORKLOAD2;

/* Sizes of the C# twins, as Marshal.SizeOf gives them. */
_Static_assert(sizeof(SMART_LOG) == 48, "SMART_LOG layout");
_Static_assert(sizeof(NVME_SMART_INFO) == 376, "NVME_SMART_INFO layout");
_Static_assert(sizeof(DRIVE_INFO) == 2720, "DRIVE_INFO layout");
_Static_assert(offsetof(DRIVE_INFO, smart) == 904, "DRIVE_INFO layout");
_Static_assert(sizeof(HEALTH_STATUS) == 12, "HEALTH_STATUS layout");
_Static_assert(sizeof(LIFETIME_STATUS) == 12, "LIFETIME_STATUS layout");
_Static_assert(sizeof(WORKLOAD_STATUS) == 32, "WORKLOAD_STATUS layout");
_Static_assert(sizeof(CORE_ANALYZER_WORKLOAD) == 232, "CORE_ANALYZER_WORKLOAD layout");
_Static_assert(sizeof(CORE_ANALYZER_WORKLOAD2) == 11072, "CORE_ANALYZER_WORKLOAD2 layout");

/* The CoreSnapshot state of a drive, read from the ini file once and then kept for the run. */
typedef struct {
    BOOL loaded;
    int mode;
    int abortCode;
    int systemReady;
    int autoRecovery;
    int bootFailedCounts;
    int bootFailedTime;
    int rebootStatus;
    int recoveryProgress;
    unsigned char backupTime[6];
} SNAPSHOT_STATE;

static DRIVE_INFO driveInfo;
static HEALTH_STATUS healthStatus;
static LIFETIME_STATUS lifetimeStatus;
static WORKLOAD_STATUS workloadStatus;
static CORE_ANALYZER_WORKLOAD coreAnalyzerWorkload;
static CORE_ANALYZER_WORKLOAD2 coreAnalyzerWorkload2;
static SNAPSHOT_STATE snapshot[DRIVE_COUNT];
static int lastListed = -1;

/* A file beside the program. */
static void ProgramFile(const char *name, char *path, DWORD size)
{
    DWORD len = GetModuleFileNameA(NULL, path, size);
    while (len > 0 && path[len - 1] != '\\' && path[len - 1] != '/') {
        len--;
    }
    path[len] = '\0';
    strncat(path, name, size - len - 1);
}

static void Section(int phyno, char *section)
{
    sprintf(section, "Drive%d", phyno);
}

static void ReadKey(int phyno, const char *key, char *value, DWORD size)
{
    char path[MAX_PATH];
    char section[16];
    ProgramFile("SSDWidgetFunc.ini", path, MAX_PATH);
    Section(phyno, section);
    GetPrivateProfileStringA(section, key, "", value, size, path);
}

static uint64_t KeyNumber(int phyno, const char *key)
{
    char value[64];
    ReadKey(phyno, key, value, sizeof(value));
    return strtoull(value, NULL, 0);
}

/* A comma-separated list of numbers, at most max of them. */
static void KeyList(int phyno, const char *key, uint64_t *out, int max)
{
    char value[1024];
    char *p = value;
    int count = 0;
    ReadKey(phyno, key, value, sizeof(value));
    while (*p != '\0' && count < max) {
        char *end;
        out[count++] = strtoull(p, &end, 0);
        if (*end != ',') {
            break;
        }
        p = end + 1;
    }
}

static BOOL DriveExists(int phyno)
{
    char path[MAX_PATH];
    char section[16];
    char keys[16];
    if (phyno < 0 || phyno >= DRIVE_COUNT) {
        return FALSE;
    }
    ProgramFile("SSDWidgetFunc.ini", path, MAX_PATH);
    Section(phyno, section);
    return GetPrivateProfileStringA(section, NULL, "", keys, sizeof(keys), path) > 0;
}

static BOOL IsRaidMember(int phyno)
{
    return KeyNumber(phyno, "RAID") == 1;
}

static BOOL IsNVMe(int phyno)
{
    return KeyNumber(phyno, "BusType") == BUS_TYPE_NVME;
}

static SNAPSHOT_STATE *Snapshot(int phyno)
{
    SNAPSHOT_STATE *s;
    char value[64];
    int t[6] = { 0, 0, 0, 0, 0, 0 };
    if (!DriveExists(phyno)) {
        return NULL;
    }
    s = &snapshot[phyno];
    if (!s->loaded) {
        s->loaded = TRUE;
        s->mode = (int)KeyNumber(phyno, "CoreSnapshotMode");
        s->abortCode = (int)KeyNumber(phyno, "CoreSnapshotAbortCode");
        s->systemReady = (int)KeyNumber(phyno, "SystemReady");
        s->autoRecovery = (int)KeyNumber(phyno, "AutoRecovery");
        s->bootFailedCounts = (int)KeyNumber(phyno, "BootFailedCounts");
        s->bootFailedTime = (int)KeyNumber(phyno, "BootFailedTime");
        s->rebootStatus = (int)KeyNumber(phyno, "RebootStatus");
        /* BackupTime=yyyy/MM/dd HH:mm:ss, kept as second, minute, hour, day, month, year - 2000 */
        ReadKey(phyno, "BackupTime", value, sizeof(value));
        if (sscanf(value, "%d/%d/%d %d:%d:%d", &t[5], &t[4], &t[3], &t[2], &t[1], &t[0]) == 6) {
            t[5] -= 2000;
        }
        for (int i = 0; i < 6; i++) {
            s->backupTime[i] = (unsigned char)t[i];
        }
    }
    return s;
}

static void AppendLog(const char *line)
{
    char path[MAX_PATH];
    FILE *f;
    SYSTEMTIME now;
    ProgramFile("SSDWidgetFunc.log", path, MAX_PATH);
    f = fopen(path, "a");
    if (f == NULL) {
        return;
    }
    GetLocalTime(&now);
    fprintf(f, "%04d/%02d/%02d %02d:%02d:%02d %s\n", now.wYear, now.wMonth, now.wDay, now.wHour, now.wMinute, now.wSecond, line);
    fclose(f);
}

static int Percentage(uint64_t used, uint64_t total)
{
    uint64_t percent;
    if (total == 0) {
        return 100;
    }
    percent = used * 100 / total;
    return percent >= 100 ? 0 : (int)(100 - percent);
}

static int ListDrive(int phyno, BOOL nvme)
{
    if (!DriveExists(phyno) || IsRaidMember(phyno) || IsNVMe(phyno) != nvme) {
        return 0;
    }
    lastListed = phyno;
    return 1;
}

EXPORT int GetDriveList(int phyno, int index)
{
    return ListDrive(phyno, FALSE);
}

EXPORT int GetNVMeDriveList(int phyno, int index)
{
    return ListDrive(phyno, TRUE);
}

/* RAID members are found only here, at SCSI port 0 with their drive number as the phy. */
EXPORT int GetDeviceListCsmi(int scsiPort, int phyno)
{
    if (scsiPort != 0 || !DriveExists(phyno) || !IsRaidMember(phyno)) {
        return 0;
    }
    lastListed = phyno;
    return 1;
}

EXPORT BOOL isIntelAMDRAID(void)
{
    for (int phyno = 0; phyno < DRIVE_COUNT; phyno++) {
        if (DriveExists(phyno) && IsRaidMember(phyno)) {
            return TRUE;
        }
    }
    return FALSE;
}

static const struct {
    const char *key;
    size_t offset;
} nvmeKeys[] = {
    { "CriticalWarning", offsetof(NVME_SMART_INFO, CriticalWarning) },
    { "AvailableSpare", offsetof(NVME_SMART_INFO, AvailableSpare) },
    { "AvailableSpareThreshold", offsetof(NVME_SMART_INFO, AvailableSpareThreshold) },
    { "PercentageUsed", offsetof(NVME_SMART_INFO, PercentageUsed) },
    { "DataUnitsRead", offsetof(NVME_SMART_INFO, DataUnitsRead) },
    { "DataUnitsWritten", offsetof(NVME_SMART_INFO, DataUnitsWritten) },
    { "HostReadCommands", offsetof(NVME_SMART_INFO, HostReadCommand) },
    { "HostWriteCommands", offsetof(NVME_SMART_INFO, HostWriteCommand) },
    { "ControllerBusyTime", offsetof(NVME_SMART_INFO, ControllerBusyTime) },
    { "PowerCycles", offsetof(NVME_SMART_INFO, PowerCycle) },
    { "UnsafeShutdowns", offsetof(NVME_SMART_INFO, UnsafeShutdown) },
    { "MediaErrors", offsetof(NVME_SMART_INFO, MediaAndDataIntegrityErr) },
    { "ErrorLogEntries", offsetof(NVME_SMART_INFO, NumberOfErrInfoLogEntries) },
    { "WarningTemperatureTime", offsetof(NVME_SMART_INFO, WarningCompositeTemperatureTime) },
    { "CriticalTemperatureTime", offsetof(NVME_SMART_INFO, CriticalCompositeTemperatureTime) },
    { "ECCFailCount", offsetof(NVME_SMART_INFO, ECCFailCnt) },
    { "PHYErrorCount", offsetof(NVME_SMART_INFO, PHYErrCnt) },
    { "CRCErrorCount", offsetof(NVME_SMART_INFO, CRCErrCnt) },
    { "EarlyBadBlockCount", offsetof(NVME_SMART_INFO, TotalEBBCnt) },
    { "MaxEraseCount", offsetof(NVME_SMART_INFO, MaxEraseCnt) },
    { "ProgramFailCount", offsetof(NVME_SMART_INFO, ProgramFailCnt) },
    { "EraseFailCount", offsetof(NVME_SMART_INFO, EraseFailCnt) },
    { "FlashWriteSectors", offsetof(NVME_SMART_INFO, FlashWriteSector) },
    { "TotalSpareBlocks", offsetof(NVME_SMART_INFO, TotalSpareBlock) },
    { "ReadRetryCount", offsetof(NVME_SMART_INFO, ReadRetryCount) },
};

/* Answers for the drive listed last. */
EXPORT int GetDriveInfo(void **ptr)
{
    DRIVE_INFO *d = &driveInfo;
    int phyno = lastListed;
    char value[1024];
    uint64_t list[26];
    const char *flagKeys[9] = { "4KAlignment", "CryptoScrambleSupport", "WriteProtectSupport", "CoreSnapshotSupport",
        "DeviceSelfTestSupport", "SecureEraseSupport", "CoreAnalyzerSupport", "VoltageDetectionSupport", "RTCSupport" };
    BOOL *flags[9] = { &d->isPartStartOffset4KAlignment, &d->isCryptoScrambleSupport, &d->isWriteProtctSupport,
        &d->isCoresnapshotSupport, &d->isDeviceSelfTestSupport, &d->isSecureEraseSupport, &d->isCoreAnalyzerSupport,
        &d->isVoltageDetectionSupport, &d->isRTCSupport };

    memset(d, 0, sizeof(*d));
    *ptr = d;
    if (!DriveExists(phyno)) {
        return 1;
    }

    ReadKey(phyno, "Model", d->ModelName, sizeof(d->ModelName));
    ReadKey(phyno, "Firmware", d->Firmware, sizeof(d->Firmware));
    ReadKey(phyno, "Serial", d->SerialNumber, sizeof(d->SerialNumber));
    ReadKey(phyno, "Feature", d->Feature, sizeof(d->Feature));
    ReadKey(phyno, "SMARTVersion", d->smartVer, sizeof(d->smartVer));
    ReadKey(phyno, "LinkSpeed", d->SATASpeed, sizeof(d->SATASpeed));

    d->phyno = phyno;
    d->busType = (int32_t)KeyNumber(phyno, "BusType");
    /* Temperature is in degrees Celsius; an NVMe drive reports it in Kelvin. */
    d->Temperature = (int32_t)KeyNumber(phyno, "Temperature") + (IsNVMe(phyno) ? 273 : 0);
    d->PECycle = (int32_t)KeyNumber(phyno, "PECycle");
    d->FlashType = (int32_t)KeyNumber(phyno, "FlashType");
    d->FormFactor = (int32_t)KeyNumber(phyno, "FormFactor");
    d->CoreSnapshotVersion = (int32_t)KeyNumber(phyno, "CoreSnapshotVersion");
    d->LifetimeLeft = KeyNumber(phyno, "LifetimeLeft");
    d->AverageEraseCount = KeyNumber(phyno, "EraseCount");
    d->TotalSectorWrite = KeyNumber(phyno, "TotalSectorWrite");
    d->TotalLaterBadCount = KeyNumber(phyno, "LaterBadCount");
    d->BadBlockThreshold = KeyNumber(phyno, "BadBlockThreshold");
    d->FreeBlockThreshold = KeyNumber(phyno, "FreeBlockThreshold");
    d->CurrentFreeBlock = KeyNumber(phyno, "FreeBlockCount");
    d->SSDProtectMode = KeyNumber(phyno, "ProtectMode");
    d->PowerOnHours = KeyNumber(phyno, "PowerOnHours");
    d->VoltageValue = KeyNumber(phyno, "Voltage");
    d->Capacity = KeyNumber(phyno, "Capacity");

    /* DriveLetters=CD with PartitionTotal and PartitionFree in bytes, one number a letter. */
    ReadKey(phyno, "DriveLetters", value, sizeof(value));
    d->DriveLetterCnt = (int32_t)strlen(value) > 26 ? 26 : (int32_t)strlen(value);
    memcpy(d->DriveLetter, value, d->DriveLetterCnt);
    KeyList(phyno, "PartitionTotal", list, 26);
    memcpy(d->PartiTot, list, sizeof(uint64_t) * d->DriveLetterCnt);
    memset(list, 0, sizeof(list));
    KeyList(phyno, "PartitionFree", list, 26);
    memcpy(d->PartiFree, list, sizeof(uint64_t) * d->DriveLetterCnt);

    for (int i = 0; i < 9; i++) {
        *flags[i] = KeyNumber(phyno, flagKeys[i]) != 0;
    }

    /* SMART1 to SMART30: id,attribute,raw value */
    for (int i = 0; i < 30; i++) {
        char key[16];
        char *attribute;
        char *raw;
        sprintf(key, "SMART%d", i + 1);
        ReadKey(phyno, key, value, sizeof(value));
        attribute = strchr(value, ',');
        raw = attribute == NULL ? NULL : strchr(attribute + 1, ',');
        if (raw == NULL) {
            break;
        }
        *raw = '\0';
        d->smart[i].id = (int32_t)strtol(value, NULL, 0);
        strncpy(d->smart[i].attribute, attribute + 1, sizeof(d->smart[i].attribute));
        d->smart[i].rawdata = strtoull(raw + 1, NULL, 0);
    }

    for (size_t i = 0; i < sizeof(nvmeKeys) / sizeof(nvmeKeys[0]); i++) {
        *(uint64_t *)((char *)&d->nvme_smart + nvmeKeys[i].offset) = KeyNumber(phyno, nvmeKeys[i].key);
    }
    d->nvme_smart.CompositeTemperture = (uint64_t)d->Temperature;
    d->nvme_smart.PowerOnHours = d->PowerOnHours;
    d->nvme_smart.PECycle = (uint64_t)d->PECycle;
    d->nvme_smart.FlashType = d->FlashType;
    d->nvme_smart.SSDProtectMode = d->SSDProtectMode;
    d->nvme_smart.TotalLBBCnt = d->TotalLaterBadCount;
    d->nvme_smart.AvgEraseCnt = d->AverageEraseCount;
    d->nvme_smart.CurrentSpareBlock = d->CurrentFreeBlock;
    ReadKey(phyno, "ControllerModel", d->nvme_smart.ControllerModel, sizeof(d->nvme_smart.ControllerModel));
    memcpy(d->nvme_smart.SMARTVer, d->smartVer, sizeof(d->nvme_smart.SMARTVer));
    return 0;
}

/* Status codes: 1 OK, 2 warning, 3 alert. A threshold or PE cycle of 0 is none. */
EXPORT int GetHealthStatus(void **ptr, int index, const char *smartVer, int Sol, uint64_t currfree, uint64_t freethreshold,
    uint64_t laterbad, uint64_t badthreshold, uint64_t avgers, uint64_t protecmode, int pecycle)
{
    healthStatus.WarningType = 0;
    healthStatus.percentage = pecycle > 0 ? Percentage(avgers, (uint64_t)pecycle) : 100;
    if (protecmode != 0 || (badthreshold != 0 && laterbad >= badthreshold) || (freethreshold != 0 && currfree <= freethreshold)) {
        healthStatus.status = 3;
    } else if (pecycle > 0 && avgers >= (uint64_t)pecycle) {
        healthStatus.status = 2;
    } else {
        healthStatus.status = 1;
    }
    *ptr = &healthStatus;
    return 0;
}

EXPORT void PCIeGetHealthStatus(void **ptr, int index, int AvailSpare, int AvailSpareThreshold, uint64_t protecmode, uint64_t avgers, int pecycle)
{
    healthStatus.WarningType = 0;
    healthStatus.percentage = AvailSpare;
    if (protecmode != 0 || AvailSpare < AvailSpareThreshold) {
        healthStatus.status = 3;
    } else if (pecycle > 0 && avgers >= (uint64_t)pecycle) {
        healthStatus.status = 2;
    } else {
        healthStatus.status = 1;
    }
    *ptr = &healthStatus;
}

EXPORT int GetLifetimeStatus(void **ptr, int sol, const char *sn, int index, uint64_t avgers, int pecycle, uint64_t pwrhrs)
{
    lifetimeStatus.percentage = pecycle > 0 ? Percentage(avgers, (uint64_t)pecycle) : 100;
    lifetimeStatus.lifetime = lifetimeStatus.percentage;
    lifetimeStatus.overlifetime = (pecycle > 0 && avgers > (uint64_t)pecycle) ? 1 : 0;
    *ptr = &lifetimeStatus;
    return 0;
}

EXPORT void PCIeGetLifetimeStatus(void **ptr, int index, int percentused)
{
    lifetimeStatus.percentage = percentused < 0 ? 100 : Percentage((uint64_t)percentused, 100);
    lifetimeStatus.lifetime = lifetimeStatus.percentage;
    lifetimeStatus.overlifetime = percentused > 100 ? 1 : 0;
    *ptr = &lifetimeStatus;
}

/* Sector counts. The drive is the one with this serial number. */
EXPORT int GetWorkloadStatus(void **ptr, const char *sn, int index, uint64_t totsec)
{
    memset(&workloadStatus, 0, sizeof(workloadStatus));
    workloadStatus.Total = totsec;
    for (int phyno = 0; phyno < DRIVE_COUNT; phyno++) {
        char serial[32];
        ReadKey(phyno, "Serial", serial, sizeof(serial));
        if (DriveExists(phyno) && sn != NULL && strcmp(serial, sn) == 0) {
            workloadStatus.Today = KeyNumber(phyno, "WorkloadToday");
            workloadStatus.Daily = KeyNumber(phyno, "WorkloadDaily");
            workloadStatus.Week = KeyNumber(phyno, "WorkloadWeek");
            break;
        }
    }
    *ptr = &workloadStatus;
    return 0;
}

/* The six summaries that both Core Analyzer structures hold; a list shorter than its array
   leaves the rest 0. */
#define READ_SUMMARY(phyno, w) \
    do { \
        KeyList(phyno, "CmdSum", (w)->gTotalCmdSumSum, 2); \
        KeyList(phyno, "SectorSum", (w)->gTotalSectorSum, 2); \
        KeyList(phyno, "SeqRandCmdSum", (w)->gTotalSeqRandCmdSum, 4); \
        KeyList(phyno, "ReadLensSum", (w)->gReadLensSum, 8); \
        KeyList(phyno, "WriteLensSum", (w)->gWriteLensSum, 8); \
        KeyList(phyno, "Alignment4kSum", (w)->gAligment4kSum, 4); \
    } while (0)

EXPORT BOOL CoreAnalyzerCalculateWorkload(int phyno, void **ptr)
{
    memset(&coreAnalyzerWorkload, 0, sizeof(coreAnalyzerWorkload));
    coreAnalyzerWorkload.LogVersion = (int32_t)KeyNumber(phyno, "LogVersion");
    READ_SUMMARY(phyno, &coreAnalyzerWorkload);
    *ptr = &coreAnalyzerWorkload;
    return DriveExists(phyno);
}

EXPORT BOOL CoreAnalyzerCalculateWorkload2(int phyno, void **ptr)
{
    memset(&coreAnalyzerWorkload2, 0, sizeof(coreAnalyzerWorkload2));
    READ_SUMMARY(phyno, &coreAnalyzerWorkload2);
    *ptr = &coreAnalyzerWorkload2;
    return DriveExists(phyno);
}

EXPORT BOOL NVMeCoreAnalyzerCalculateWorkload2(int phyno, void **ptr)
{
    return CoreAnalyzerCalculateWorkload2(phyno, ptr);
}

EXPORT ULONGLONG GetVoltageValue(int phyno, int busType, int scsiCmdSupportType)
{
    return KeyNumber(phyno, "Voltage");
}

/* Six bytes: second, minute, hour, day, month, year - 2000. */
EXPORT int GetBackupTime(int phyno, unsigned char *data)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    memcpy(data, s->backupTime, 6);
    return 0;
}

/* Byte places: 0 mode, 1 abort code, 2 system ready, 3 auto recovery, 4 boot failed counts,
   15 boot failed time, 16 reboot status. */
EXPORT int CoresnapshotGetStatus(int phyno, unsigned char *data)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    data[0] = (unsigned char)s->mode;
    data[1] = (unsigned char)s->abortCode;
    data[2] = (unsigned char)s->systemReady;
    data[3] = (unsigned char)s->autoRecovery;
    data[4] = (unsigned char)s->bootFailedCounts;
    data[15] = (unsigned char)s->bootFailedTime;
    data[16] = (unsigned char)s->rebootStatus;
    return 0;
}

/* Done (cur equal to end) outside the pending mode 3. In mode 3 each call moves on by a tenth;
   at the end the drive leaves the pending mode for backup mode. */
EXPORT int CoresnapshotGetRecoveryProgress(int phyno, int *cur, int *end)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    *end = 100;
    if (s->mode != 3) {
        *cur = 100;
        return 0;
    }
    s->recoveryProgress += 10;
    if (s->recoveryProgress >= 100) {
        s->recoveryProgress = 0;
        s->mode = 1;
        *cur = 100;
        return 0;
    }
    *cur = s->recoveryProgress;
    return 0;
}

/* The buffer's bytes 0 to 5 hold the backup time, as GetBackupTime gives it back. */
EXPORT int CoreSnapShot_Backup(int phyno, unsigned char *data)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    s->mode = 1;
    s->abortCode = 0;
    memcpy(s->backupTime, data, 6);
    return 0;
}

EXPORT int CoreSnapShot_Recovery(int phyno)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    s->mode = 2;
    s->abortCode = 0;
    return 0;
}

/* Codes: 1 system ready, 2 auto recovery on or off, 3 boot failed counts, 4 boot failed time. */
EXPORT int CoreSnapShot_SetFeature(int phyno, int code, int value)
{
    SNAPSHOT_STATE *s = Snapshot(phyno);
    if (s == NULL) {
        return 1;
    }
    switch (code) {
    case 1:
        s->systemReady = value;
        break;
    case 2:
        s->autoRecovery = value;
        break;
    case 3:
        s->bootFailedCounts = value;
        break;
    case 4:
        s->bootFailedTime = value;
        break;
    default:
        return 1;
    }
    return 0;
}

EXPORT int TransferFileToServer(int m_devcnt, const char *ip, const char *username, const char *password, const char *platform,
    const char *group, int port, int mode)
{
    char line[1024];
    snprintf(line, sizeof(line), "TransferFileToServer devices=%d server=%s port=%d user=%s platform=%s group=%s mode=%d",
        m_devcnt, ip, port, username, platform, group, mode);
    AppendLog(line);
    return 0;
}

EXPORT int RTC_SetTime(int phyno, int busType, int present_second, int present_min, int present_hour, int present_week,
    int present_day, int present_month, int present_year)
{
    char line[256];
    snprintf(line, sizeof(line), "RTC_SetTime drive=%d bus=%d time=%04d/%02d/%02d %02d:%02d:%02d week=0x%02x", phyno, busType,
        present_year + 2000, present_month, present_day, present_hour, present_min, present_second, present_week);
    AppendLog(line);
    return 0;
}

EXPORT BOOL RegisterStartup(void)
{
    AppendLog("RegisterStartup");
    return TRUE;
}

EXPORT BOOL UnregisterStartup(void)
{
    AppendLog("UnregisterStartup");
    return TRUE;
}
