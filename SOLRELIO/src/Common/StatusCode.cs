/*
 * Wraps a 32-bit result code as a serializable value type in which only zero counts as good. Its
 * predicates, casts, equality and text output all work on the raw code.
 */
using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Result code of a device operation. Zero is good; any other code is an error.
    /// </summary>
    [Serializable]
    public struct StatusCode
    {
        public static readonly StatusCode Good = new StatusCode(0);
        public static readonly StatusCode Bad = new StatusCode(0x80000000);
        public static readonly StatusCode BadInternalServerFault = new StatusCode(0x80020000);
        public static readonly StatusCode Uncertain = new StatusCode(0x40000000);

        private uint _Code;

        public StatusCode(uint code)
        {
            _Code = code;
        }

        /// <summary>Settable so that the code survives XML serialization.</summary>
        public uint Code { get { return _Code; } set { _Code = value; } }

        /// <summary>
        /// Any nonzero code, Uncertain included, counts as an error, so IsError is exactly the
        /// negation of IsGood.
        /// </summary>
        public static bool IsGood(uint code) { return code == Good.Code; }
        public static bool IsGood(StatusCode status) { return IsGood(status.Code); }
        public static bool IsError(uint code) { return !IsGood(code); }
        public static bool IsError(StatusCode status) { return IsError(status.Code); }

        /// <summary>
        /// The unchecked cast keeps the bit pattern, so (StatusCode)(-1) gives code 0xFFFFFFFF
        /// instead of throwing.
        /// </summary>
        public static explicit operator StatusCode(int code) { return new StatusCode(unchecked((uint)code)); }
        public static explicit operator StatusCode(uint code) { return new StatusCode(code); }

        public static bool operator ==(StatusCode a, StatusCode b) { return a._Code == b._Code; }
        public static bool operator !=(StatusCode a, StatusCode b) { return a._Code != b._Code; }
        /// <summary>
        /// Objects that are not a StatusCode compare unequal, and GetHashCode agrees with equality
        /// because both use the raw code.
        /// </summary>
        public override bool Equals(object obj) { return obj is StatusCode && ((StatusCode)obj)._Code == _Code; }
        public override int GetHashCode() { return _Code.GetHashCode(); }
        /// <summary>
        /// Good prints as "Good" and every other code as eight uppercase hex digits; for example,
        /// code 255 prints as 0x000000FF.
        /// </summary>
        public override string ToString() { return IsGood(this) ? "Good" : "0x" + _Code.ToString("X8"); }
    }
}
