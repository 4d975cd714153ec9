namespace CoreRescue.Model
{
    // The drive library reports these numbers; its stand-in uses the same ones.

    public enum BusType
    {
        BusTypeNvme = 17
    }

    public enum FlashModeList
    {
        SLC,
        MLC,
        SLCLite,
        _3DMLC,
        _3DTLC,
        SLCLiteX,
        MLCLiteX
    }

    public enum ProtectMode
    {
        SSDModeNormal,
        SSDModeWriteProtect,
        SSDModeReadOnly
    }

    public enum FormFactorType
    {
        standard_2_5inch,
        mSATA,
        M_dot_2_2230
    }

    // 0 is the status byte's normal mode.
    public enum CORESNAPSHOT_MODE
    {
        coresnapshotmode_full = 0
    }

    public enum LIFETIME_REFER
    {
        TOTAL_LIFETIME,
        RATED_LIFETIME
    }
}
