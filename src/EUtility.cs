namespace SSDWidget
{
    public class EUtility
    {
        // The numbering of Windows' STORAGE_BUS_TYPE, which the drive library reports (11 is SATA).
        public enum BusType
        {
            BusTypeRAID = 8,
            BusTypeNVME = 17
        }
    }
}
