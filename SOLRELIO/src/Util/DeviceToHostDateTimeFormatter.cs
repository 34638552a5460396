namespace SOLRELIO.Util
{
    /// <summary>
    /// Reads the date bytes of a device date: the day of month in the low five bits (the day of
    /// week above them), the month in the low six bits, the year as an offset from 1900.
    /// </summary>
    public class DeviceToHostDateTimeFormatter
    {
        public int DayFormatter(byte value)
        {
            return value & 0x1F;
        }

        public int MonthFormatter(byte value)
        {
            return value & 0x3F;
        }

        public int YearFormatter(byte value)
        {
            return 1900 + value;
        }
    }
}
