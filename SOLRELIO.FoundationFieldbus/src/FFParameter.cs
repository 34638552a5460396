using System;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Client;
using System.Text;
using System.Globalization;

namespace SOLRELIO.FoundationFieldbus
{
    /// <summary>
    /// Typed device parameter that converts its Value to and from a big-endian byte frame according
    /// to DataType; Bit and masked Byte writes merge into ProcessItemValue rather than the returned
    /// array.
    /// </summary>
    public class FFParameter : IParameter
    {
        #region Class Members
        /// <summary>
        /// Defines the logger that is used to log errors encountered during runtime.
        /// </summary>
        private ILogger _Log;
        string _Name = string.Empty;
        string _DataType;
        int _Length;
        object _Value;
        string _Group = string.Empty;
        int _Position;
        int _Index;
        int _Bitmask;
        int _BitPosition;
        object _ProcessItemValue = 0;
        #endregion

        #region Constructors
        public FFParameter(string name, string dataType, int length, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _DataType = dataType;
            _Length = length;
        }

        #endregion

        #region Exposed Members
        public string Name
        {
            get { return _Name; }
        }
        public string DataType
        {
            get { return _DataType; }

        }
        public int Length
        {
            get { return _Length; }
        }

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        public int Bitmask
        {
            get { return _Bitmask; }
            set { _Bitmask = value; }
        }
        public int BitPosition
        {
            get { return _BitPosition; }
            set { _BitPosition = value; }
        }

        public object ProcessItemValue
        {
            get { return _ProcessItemValue; }
            set { _ProcessItemValue = value; }
        }
        
        public int ShiftLeft { get; set; }

        public int ShiftRight { get; set; }

        public bool IsConstantParam { get; set; }

        public string ProcessItemName { get; set; }

        public string ScalingFactor { get; set; }

        public string Operation { get; set; }

        #endregion

        #region Public and Exposed Methods

        /// <summary>
        /// Returns a zero-filled array of Length bytes when the value is null, and null when the
        /// value is unparsable or out of range or an exception is caught.
        /// </summary>
        public byte[] Pack()
        {
            byte[] packArray = new byte[_Length];

            if (_Value == null)
            {
                _Log.Error(string.Format("FFParameter:: Pack :Failed to pack the data. Value is null for the parameter {0}", _Name), LogType.FileOnly);
                return packArray;
            }

            try
            {
                switch (_DataType)
                {
                    #region Bit

                    // Bit does not fill packArray; it sets or clears bit BitPosition inside
                    // ProcessItemValue, e.g. value true, BitPosition 3, ProcessItemValue 0x01
                    // gives 0x09.
                    case "Bit":
                        int val = (bool)_Value ? 1 : 0;
                        int processItemVal = 0;
                        // ProcessItemValue starts as 0, so a fresh parameter merges into an
                        // all-clear word.
                        bool isParsed = int.TryParse(_ProcessItemValue.ToString(), out processItemVal);
                        if (!isParsed)
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), LogType.FileOnly);
                            break;
                        }
                        int bitMask = (1 << _BitPosition);
                        if (val == 1)
                            val = processItemVal | bitMask;
                        else
                            val = processItemVal & (~bitMask);
                        _ProcessItemValue = val;
                        break;

                    #endregion

                    #region Bool

                    case "Bool":
                        bool boolVal = false;
                        if (!bool.TryParse(_Value.ToString(), out boolVal))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to bool type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        if (boolVal)
                            packArray[0] = 1;
                        else
                            packArray[0] = 0;

                        break;

                    #endregion

                    #region Byte

                    case "Byte":
                        byte byteValue = 0;
                        if (!byte.TryParse(_Value.ToString(), out byteValue))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        // With a process item the byte is merged into ProcessItemValue and
                        // packArray stays zero; without one it is written directly.
                        if (!String.IsNullOrEmpty(ProcessItemName) && _ProcessItemValue != null)
                        {
                            int byteValPI = 0;
                            bool isValParsed = int.TryParse(_ProcessItemValue.ToString(), out byteValPI);
                            if (!isValParsed)
                            {
                                _Log.Error(string.Format("FFParameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), LogType.FileOnly);
                                break;
                            }

                            int y = 0;

                            // With a zero Bitmask, y stays 0 and ProcessItemValue is reset to 0.
                            // Otherwise the masked bits are kept and the value is ORed in after
                            // ShiftLeft, e.g. PI 0xF3, mask 0xF0, value 2, shift 2 gives 0xF8.
                            if (_Bitmask != 0)
                            {
                                int z = (byteValPI & _Bitmask);
                                y = (z | (byteValue << (ShiftLeft)));
                            }

                            _ProcessItemValue = y;
                        }
                        else

                            packArray[0] = byteValue;

                        break;

                    #endregion

                    #region Int8

                    case "Int8":
                        sbyte sbyteValue = 0;
                        if (!sbyte.TryParse(_Value.ToString(), out sbyteValue))
                        {
                            _Log.Error(string.Format("FFParameter::Pack:Failed to convert value from {0} to Int8 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        // Widening to short and reversing puts the low byte at index 1, so
                        // packArray[0] gets the two's-complement byte, e.g. -1 gives 0xFF.
                        var int8Buffer = BitConverter.GetBytes((short)sbyteValue);
                        Array.Reverse(int8Buffer);
                        packArray[0] = int8Buffer[1];
                        break;

                    #endregion

                    #region Float

                    case "Float":
                        float floatVal = -1;
                        if (!float.TryParse(_Value.ToString(), out floatVal))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Single type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] floatBuffer = BitConverter.GetBytes(floatVal);
                        // BitConverter gives host order; reversing assumes a little-endian host
                        // and yields big-endian IEEE bytes. Length must not exceed 4 or Array.Copy
                        // throws.
                        Array.Reverse(floatBuffer);
                        Array.Copy(floatBuffer, 0, packArray, 0, _Length);
                        break;
                    #endregion

                    #region Int24

                    case "Int24":
                        int intV = -1;
                        if (!int.TryParse(_Value.ToString(), out intV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] i24Buffer = BitConverter.GetBytes(intV);
                        Array.Reverse(i24Buffer);
                        // Skips the high byte of the reversed int so the low three bytes go out
                        // big-endian, e.g. 0x00123456 gives 12 34 56; Length is expected to be 3.
                        Array.Copy(i24Buffer, 1, packArray, 0, _Length);
                        break;
                    #endregion

                    #region UInt24

                    case "UInt24":
                        uint uintVal = 0;
                        if (!uint.TryParse(_Value.ToString(), out uintVal))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] ui24Buffer = BitConverter.GetBytes(uintVal);
                        Array.Reverse(ui24Buffer);
                        Array.Copy(ui24Buffer, 1, packArray, 0, _Length);
                        break;

                    #endregion

                    #region Int32

                    case "Int32":
                        int intValV = -1;
                        if (!int.TryParse(_Value.ToString(), out intValV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] intBuffer = BitConverter.GetBytes(intValV);
                        Array.Reverse(intBuffer);
                        // Length above 4 throws inside the try and is logged; below 4 keeps only
                        // the leading high bytes.
                        Array.Copy(intBuffer, 0, packArray, 0, _Length);
                        break;
                    #endregion

                    #region UInt32

                    case "UInt32":
                        uint uintValV = 0;
                        if (!uint.TryParse(_Value.ToString(), out uintValV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] uintBuffer = BitConverter.GetBytes(uintValV);
                        Array.Reverse(uintBuffer);
                        Array.Copy(uintBuffer, 0, packArray, 0, _Length);
                        break;

                    #endregion

                    #region Int16

                    case "Int16":
                        short intVi16 = -1;
                        if (!short.TryParse(_Value.ToString(), out intVi16))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int16 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] int16Buffer = BitConverter.GetBytes(intVi16);
                        Array.Reverse(int16Buffer);
                        Array.Copy(int16Buffer, 0, packArray, 0, _Length);
                        break;

                    #endregion

                    #region Packed

                    case "Packed":
                        string temp = _Value != null ? _Value.ToString() : string.Empty;
                        temp = temp.ToUpper();
                        // Each 3 bytes hold four 6-bit characters, so bits counts characters, e.g.
                        // Length 6 gives 8 characters in two 3-byte groups.
                        int bits = (_Length * 8) / 6;
                        byte[] chars = new byte[temp.Length];
                        char[] message = temp.ToCharArray();
                        int result = 0;

                        for (int i = 0; i < temp.Length; i++)
                            chars[i] = (i < temp.Length) ? (byte)message[i] : (byte)(' ');

                        int p = 0;
                        while (bits > 0)
                        {
                            uint word = 0;

                            for (int i = 0; i < 4; i++)
                            {
                                word <<= 6;

                                // Only the low 6 bits of each upper-cased character are kept;
                                // positions past the text are padded with 0x20.
                                if (p < temp.Length)
                                    word |= (uint)(chars[p] & 0x3F);
                                else
                                    word |= (uint)(0x20);

                                p++;
                            }
                            var packedData = BitConverter.GetBytes(word);
                            // Writes bytes 2, 1, 0 of the 24-bit word, i.e. big-endian on a
                            // little-endian host. Length must be a multiple of 3 or the last group
                            // overruns packArray.
                            for (int i = 2; i >= 0; i--)
                            {
                                packArray[result] = packedData[i];
                                result++;
                            }

                            bits -= 4;
                        }
                        break;

                    #endregion

                    #region String

                    case "String":
                        char[] charValues = System.Convert.ToString(_Value).ToCharArray();
                        packArray = new byte[this._Length];
                        // Each char is truncated to its low byte; text longer than Length throws
                        // an index error that the catch logs.
                        for (int i = 0; i < charValues.Length; i++)
                        {
                            packArray[i] = (byte)charValues[i];
                        }
                        break;

                    #endregion

                    #region Date

                    case "Date":
                        if (Value == null)
                        {
                            _Log.Error("FFParameter:: Pack :Failed to pack the data value", LogType.FileOnly);
                            return packArray;
                        }
                        DateTime dateValue;
                        if (!DateTime.TryParse(_Value.ToString(), out dateValue))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }

                        DateTime date = dateValue;
                        byte byteDay;
                        if (!byte.TryParse(date.Day.ToString(), out byteDay))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }

                        int byteWeekDay = (int)date.DayOfWeek;
                        // Day of week goes in the top three bits and the day of month in the low
                        // five, e.g. Tuesday the 14th gives (2<<5)|14 = 0x4E.
                        packArray[4] = (byte)((byteWeekDay << 5) | byteDay);
                        byte byteMonth;
                        if (!byte.TryParse(date.Month.ToString(), out byteMonth))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[5] = byteMonth;
                        int byteYear = 0;
                        if (!int.TryParse(date.Year.ToString(), out byteYear))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", date.Year, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        int year = byteYear;
                        // The year is stored as an offset from 1900 and must fit a byte, so years
                        // 1900 to 2155 only.
                        int yearVal = year - 1900;
                        byte byteYearVal;
                        if (!byte.TryParse(yearVal.ToString(), out  byteYearVal))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", yearVal, _Name), LogType.FileOnly);
                            return null;
                        }
                        packArray[6] = byteYearVal;
                        byte byteHour;
                        if (!byte.TryParse(date.Hour.ToString(), out byteHour))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[3] = byteHour;
                        byte byteMinute;
                        if (!byte.TryParse(date.Minute.ToString(), out byteMinute))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[2] = byteMinute;
                        byte byteSecond = 0;
                        if (!byte.TryParse(date.Second.ToString(), out byteSecond))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", date.Year, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        // Milliseconds within the minute go big-endian in bytes 0 and 1, e.g. 45 s
                        // gives 45000 = 0xAFC8, so byte 0 is 0xAF and byte 1 is 0xC8. Sub-second
                        // parts are dropped.
                        packArray[1] = (byte)((byteSecond * 1000) & 0xFF);
                        int timeInMS = (byteSecond * 1000);
                        timeInMS = (timeInMS >> 8) & 0xFF;
                        timeInMS = (timeInMS & 0xFF);
                        packArray[0] = (byte)timeInMS;
                        break;

                    #endregion

                    #region UInt16

                    case "UInt16":
                        UInt16 uin16Value = 0;
                        if (!UInt16.TryParse(_Value.ToString(), out uin16Value))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to UInt16 type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        byte[] ui16Buffer = BitConverter.GetBytes(uin16Value);
                        Array.Reverse(ui16Buffer);
                        Array.Copy(ui16Buffer, 0, packArray, 0, _Length);
                        break;

                    #endregion

                    #region HexDecimal

                    case "HexDecimal":
                        string value = _Value.ToString();
                        // Always 4 bytes whatever Length is. Only the low 32 bits of the parsed
                        // value are kept, big-endian.
                        packArray = new byte[4];
                        long longValue;
                        if (!Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out longValue))
                            return null;
                        byte[] hex = BitConverter.GetBytes(longValue);
                        Array.Reverse(hex);
                        Array.Copy(hex, 4, packArray, 0, packArray.Length);
                        break;

                    #endregion

                    #region Time

                    // Same layout as bytes 0 to 3 of Date; the date part is ignored.
                    case "Time":
                        if (Value == null)
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to pack the data value of the parameter {0}", Name), LogType.FileOnly);
                            return packArray;
                        }
                        DateTime dtValue;
                        if (!DateTime.TryParse(_Value.ToString(), out dtValue))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), LogType.FileOnly);
                            return null;
                        }
                        DateTime time = dtValue;
                        byte byteHourV;
                        if (!byte.TryParse(time.Hour.ToString(), out byteHourV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", time.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[3] = byteHourV;
                        byte byteMinuteV;
                        if (!byte.TryParse(time.Minute.ToString(), out byteMinuteV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", time.Day, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[2] = byteMinuteV;
                        byte byteSecondV = 0;
                        if (!byte.TryParse(time.Second.ToString(), out byteSecondV))
                        {
                            _Log.Error(string.Format("FFParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", time.Year, _Name), LogType.FileOnly);
                            return packArray;
                        }
                        packArray[1] = (byte)((byteSecondV * 1000) & 0xFF);
                        int timeInMsV = (byteSecondV * 1000);
                        timeInMsV = (timeInMsV >> 8) & 0xFF;
                        timeInMsV = timeInMsV & 0xFF;
                        packArray[0] = (byte)timeInMsV;
                        break;
                    #endregion

                    default:

                        throw new NotImplementedException("Data Type not implemented");
                };
            }
            catch (Exception e)
            {
                _Log.Exception("FFParameter :: Pack : Exception has occured", e, LogType.FileOnly);
                return null;
            }
            return packArray;
        }

        /// <summary>
        /// Sets Value from dataBuffer. The buffer is expected to be at least the size the type
        /// reads; Int16 and UInt16 reverse the caller's buffer in place.
        /// </summary>
        public void Unpack(byte[] dataBuffer)
        {
            switch (_DataType)
            {

                #region Bit

                case "Bit":
                    if (_Length == 1) // 8-bits
                    {
                        _Value = dataBuffer[0];
                    }
                    else if (_Length == 2) // 16-bits
                    {
                        if (dataBuffer.Length >= 2)
                        {
                            ushort shortVal = 0;
                            shortVal = (ushort)dataBuffer[0];
                            shortVal = (ushort)(shortVal << 8);
                            shortVal = (ushort)(shortVal | (ushort)dataBuffer[1]);
                            _Value = shortVal;
                        }
                        else
                        {
                            _Value = false;
                            break;
                        }
                    }
                    else if (_Length == 3) // 24-bit
                    {
                        if (dataBuffer.Length >= 3)
                        {
                            uint _sval = 0;
                            for (int i = 0; i < _Length; i++)
                            {
                                _sval = _sval << 8;
                                _sval = _sval | (uint)dataBuffer[i];
                                _Value = _sval;
                            }
                        }
                    }
                    else if (_Length == 4) // 32-bit
                    {
                        if (dataBuffer.Length >= 4)
                        {
                            uint longVal = 0;
                            for (int i = 0; i < _Length; i++)
                            {
                                longVal = longVal << 8;
                                longVal = longVal | (uint)dataBuffer[i];
                                _Value = longVal;
                            }
                        }
                    }

                    uint val;

                    // A value that does not parse as a word becomes false instead of testing the bit.
                    bool isParsed = uint.TryParse(_Value.ToString(), out val);
                    if (!isParsed)
                    {
                        _Value = false;
                        break;
                    }
                    // Tests bit BitPosition of the assembled value, e.g. 0x09 with BitPosition 3
                    // gives true.
                    if (((val >> _BitPosition) & 0x01) == 1)
                        _Value = true;
                    else
                        _Value = false;
                    break;

                #endregion

                #region Bool

                case "Bool":
                    _Value = ((dataBuffer[0] == 0x01) ? true : false);
                    break;

                #endregion

                #region Byte

                case "Byte":
                    byte byteValue = dataBuffer[0];
                    if (_Bitmask != 0)
                    {
                        // Mask first, then shift right and left, e.g. 0xB6, mask 0xF0, ShiftRight
                        // 4 gives 0x0B.
                        byteValue = (byte)(dataBuffer[0] & _Bitmask);
                        byteValue = (byte)(byteValue >> ShiftRight);
                        byteValue = (byte)(byteValue << ShiftLeft);
                    }
                    _Value = byteValue;
                    break;

                #endregion

                #region Int8

                case "Int8":
                    byte value = dataBuffer[0];
                    _Value = unchecked((sbyte)value);
                    break;

                #endregion

                #region Float

                case "Float":
                    byte[] floatBuffer = new byte[4];
                    floatBuffer[0] = dataBuffer[3];
                    floatBuffer[1] = dataBuffer[2];
                    floatBuffer[2] = dataBuffer[1];
                    floatBuffer[3] = dataBuffer[0];
                    _Value = BitConverter.ToSingle(floatBuffer, 0);
                    break;

                #endregion

                #region Int16

                case "Int16":
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToInt16(dataBuffer, 0);
                    break;

                #endregion

                #region UInt24

                case "UInt24":
                    uint uivalue = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        uivalue <<= 8;
                        uivalue |= (uint)dataBuffer[i];
                    }
                    _Value = uivalue;
                    break;

                #endregion

                #region Int24

                // Assembled into the top three bytes and shifted back down, which extends the
                // sign, so 0xFFFFFF gives -1, the int that Pack packs to it.
                case "Int24":
                    uint ivalue = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        ivalue <<= 8;
                        ivalue |= (uint)dataBuffer[i];
                    }
                    _Value = unchecked((int)(ivalue << 8)) >> 8;
                    break;

                #endregion

                #region UInt32

                case "UInt32":
                    uint ulvalue = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        ulvalue <<= 8;
                        ulvalue |= (uint)dataBuffer[i];
                    }
                    _Value = ulvalue;
                    break;

                #endregion

                #region Int32

                // Returned as int, the type Pack takes, so negative device values stay negative.
                case "Int32":
                    uint lvalue = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        lvalue <<= 8;
                        lvalue |= (uint)dataBuffer[i];
                    }
                    _Value = unchecked((int)lvalue);
                    break;

                #endregion

                #region Packed

                case "Packed":
                    byte[] packed = new byte[_Length];
                    // Four characters per 3 bytes, e.g. Length 6 gives 8 characters.
                    int charBits = (_Length * 4) / 3;
                    char[] outBuffer = new char[charBits];
                    Array.Copy(dataBuffer, 0, packed, 0, packed.Length);
                    int index = 0, i1;
                    for (i1 = 0; i1 < packed.Length; i1 += 3)
                    {
                        int j1 = i1 + 3, x = 0;
                        uint accum = 0;
                        for (; i1 < j1; i1++)
                        {
                            accum <<= 8;
                            accum |= packed[i1];
                        }

                        accum <<= 8;
                        for (int z = 0; z < 4; z++)
                        {
                            byte val1 = (byte)((accum & 0xFC000000) >> 26);
                            // A 6-bit code with bit 5 set maps to 0x20-0x3F; otherwise 0x40 is
                            // added to give 0x40-0x5F, reversing the upper-case packing.
                            val1 = (val1 & 0x20) == 0x20 ? val1 : (byte)(val1 | 0x40);
                            outBuffer[index] = (char)val1;
                            accum <<= 6;
                            index++;
                        }
                        // The inner loop has already advanced i1 by 3, so this undoes it before
                        // the outer step adds 3.
                        i1 -= 3;
                    }
                    _Value = new string(outBuffer).TrimEnd();
                    break;

                #endregion

                #region String

                case "String":
                    char[] charBuffer = new char[dataBuffer.Length];
                    for (int i = 0; i < dataBuffer.Length; i++)
                        charBuffer[i] = (char)dataBuffer[i];
                    string sValue = new string(charBuffer);
                    _Value = sValue.Trim(' ', '\0');
                    break;

                #endregion

                #region VisibleString

                case "VisibleString":
                    charBuffer = new char[dataBuffer.Length];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        // Stops at the first zero byte, so any text after a terminator is dropped.
                        if (dataBuffer[i] == 0)
                            break;
                        charBuffer[i] = (char)dataBuffer[i];
                    }
                    sValue = new string(charBuffer);
                    _Value = sValue.Trim(' ', '\0');
                    break;

                #endregion

                #region Date

                case "Date":
                    DateTime dateValue = DateTime.Now;
                    DeviceToHostDateTimeFormatter dtctor = new DeviceToHostDateTimeFormatter();

                    var day = dtctor.DayFormatter(dataBuffer[4]);
                    var month = dtctor.MonthFormatter(dataBuffer[5]);
                    var year = dtctor.YearFormatter(dataBuffer[6]);
                    var hour = dataBuffer[3];

                    // Only the low 5 bits of the hour and low 6 bits of the minute are used.
                    hour = (byte)(hour & 0x1F);
                    byte min = dataBuffer[2];
                    min = (byte)(min & 0x3F);
                    int secms = dataBuffer[0];
                    secms = secms << 8 | dataBuffer[1];

                    // Bytes 0 and 1 hold milliseconds within the minute, big-endian, e.g. 0xAF
                    // 0xC8 gives 45000, so 45 s.
                    int sec = secms / 1000;
                    _Value = new DateTime(year, month, day, hour, min, sec);
                    break;

                #endregion

                #region UInt16

                case "UInt16":
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToUInt16(dataBuffer, 0);
                    break;

                #endregion

                #region HexDecimal

                case "HexDecimal":
                    string stringValue = BitConverter.ToString(dataBuffer);
                    _Value = stringValue.Replace("-", string.Empty);
                    break;

                #endregion

                #region Time

                case "Time":
                    DateTime timeValue = DateTime.Now;

                    var hourV = dataBuffer[3];
                    hourV = (byte)(hourV & 0x1F);
                    byte minV = dataBuffer[2];
                    minV = (byte)(minV & 0x3F);
                    int secmsV = dataBuffer[0];
                    secmsV = secmsV << 8 | dataBuffer[1];
                    int secV = secmsV / 1000;
                                     
                    // Time carries no date, so the current local date is used; 60000 ms or more
                    // makes the constructor throw.
                    _Value = new DateTime(timeValue.Year, timeValue.Month, timeValue.Day,  hourV, minV, secV);
                    break;
                #endregion

                default:

                    throw new Exception("FFParameter::Unpack:Case not found Invalid or uncompleted data type " + DataType.ToString());
            };
         }
        #endregion
    }
}
