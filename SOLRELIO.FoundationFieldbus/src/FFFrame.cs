using System;

namespace SOLRELIO.FoundationFieldbus
{
    /// <summary>
    /// A helper object used to encapsulate the packed frame information
    /// </summary>
    public class FFFrame
    {
        private byte _SubIndex = 0;
        private ushort _Index = 0;
        private byte[] _Data = null;

        /// <summary>
        /// The sub index of the data
        /// </summary>
        public int SubIndex
        {
            get { return _SubIndex; }
        }

        /// <summary>
        /// The index of the data
        /// </summary>
        public int Index
        {
            get { return _Index; }
        }

        /// <summary>
        /// The byte array containing the read values
        /// </summary>
        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Constructor accepting the two index parameters
        /// </summary>
        /// <param name="index"></param>
        /// <param name="subIndex"></param>
        public FFFrame(int index, int subIndex)
        {
            _Index = (ushort)index;
            _SubIndex = (byte)subIndex;
        }

        /// <summary>
        /// Converts the object to a usable array for device frame communications
        /// </summary>
        /// <returns></returns>
        public byte[] Pack()
        {
            // Fixed 8-byte header: SubIndex widened to ushort at bytes 0-1, Index at 2-3, and
            // bytes 4-7 left zero. Data follows from byte 8.
            int ofs = 8;
            byte[] rBytes = null;

            if (Data == null)
                return rBytes;

            ofs += Data.Length;
            rBytes = new byte[ofs];

            // BitConverter uses host byte order, so the header is little-endian on usual hosts,
            // unlike the big-endian parameter data.
            byte[] buffer = BitConverter.GetBytes((ushort)this.SubIndex);
            Array.Copy(buffer, 0, rBytes, 0, sizeof(ushort));
            buffer = BitConverter.GetBytes((ushort)Index);
            Array.Copy(buffer, 0, rBytes, 2, sizeof(ushort));
            Array.Copy(Data, 0, rBytes, 8, Data.Length);

            return rBytes;
        }

        /// <summary>
        /// Creates a frame object using a byte array containing the frame object's byte
        /// values.  This should be 8 bytes long plus any additional data that is associated
        /// with the frame.
        /// </summary>
        /// <param name="frameArray">
        /// A byte array of frame bytes that should be parsed
        /// </param>
        /// <returns>
        /// A FFFrame object
        /// </returns>
        public static FFFrame Unpack(byte[] frameArray)
        {
            FFFrame rFrame = null;

            if(frameArray == null)
                return rFrame;

            // Expects at least 4 bytes or BitConverter throws; only the low byte of the SubIndex
            // field is kept.
            byte subIndex = (byte)BitConverter.ToUInt16(frameArray, 0);
            ushort index = BitConverter.ToUInt16(frameArray, 2);
            rFrame = new FFFrame(index, subIndex);

            // A frame of 8 bytes or fewer yields null Data, and bytes 4-7 are ignored.
            if (frameArray.Length > 8)
            {
                rFrame.Data = new byte[frameArray.Length - 8];
                Array.Copy(frameArray, 8, rFrame.Data, 0, frameArray.Length - 8);
            }

            return rFrame;
        }
    }
}
