namespace SOLRELIO.Core
{
    /// <summary>
    /// A parameter of a device command: where it lies in the command's data and how its value
    /// is packed into bytes and unpacked from them.
    /// </summary>
    public interface IParameter
    {
        string Name { get; }
        string DataType { get; }
        int Length { get; }
        int Position { get; }
        object Value { get; set; }

        /// <summary>The process item holding this parameter as a single bit; empty when none.</summary>
        string ProcessItemName { get; }

        string ScalingFactor { get; }
        string Operation { get; }

        byte[] Pack();
        void Unpack(byte[] dataBuffer);
    }
}
