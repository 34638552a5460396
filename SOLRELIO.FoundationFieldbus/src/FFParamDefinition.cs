/*
 * Holds the settings of one parameter, each filled from the XML attribute named in its
 * ConfigXMLField. Every setting not given in the XML keeps its default: zero for the integers, an
 * empty string for the strings, and false for the flag.
 */
namespace SOLRELIO.FoundationFieldbus
{
    using System;
    using SOLRELIO.Configuration;

    /// <summary>
    /// Represents the standard FF parameter definition.
    /// </summary>
    [Serializable]
    public class FFParamDefinition : ConfigurationElement
    {
        #region Fields
        
        int _Length = 0;
        int _Bitmask = 0;
        int _ShiftLeft = 0;
        int _ShiftRight = 0;
        int _Position = 0;

        /// <summary>
        /// The bitwise read command compares a parameter's DataType with "Bool" to decide between a
        /// boolean and a numeric bit value.
        /// </summary>
        string _DataType = string.Empty;
        string _Group= string.Empty;
        /// <summary>
        /// An empty name, the default, is the case the bitwise commands treat as a whole process
        /// item; a non-empty one marks a bit parameter within the named item.
        /// </summary>
        string _ProcessItemName = string.Empty;
        /// <summary>
        /// This setting is kept as text, so any conversion to a number is left to the code that
        /// uses it.
        /// </summary>
        string _ScalingFactor = string.Empty;
        string _Operation = string.Empty;

        bool _IsConstantParam = false;
        /// <summary>
        /// BitPosition is stored separately from Position, and the two are set independently.
        /// </summary>
        int _BitPosition = 0;

        #endregion

        /// <summary>
        /// Gets or sets the <see cref=" DataType"/>.
        /// </summary>
        [ConfigXMLField("dataType")]
        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        /// <summary>
        /// Gets or sets the position of the parameter in the FFCommand.
        /// </summary>
        [ConfigXMLField("position")]
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        /// <summary>
        /// Gets or sets the length of the parameter 
        /// in the FFCommand.
        /// </summary>
        [ConfigXMLField("length")]
        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        [ConfigXMLField("group")]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        [ConfigXMLField("bitmask")]
        public int Bitmask
        {
            get { return _Bitmask; }
            set { _Bitmask = value; }
        }

        /// <summary>
        /// Gets or sets the shiftLeft 
        /// in the processData. 
        /// </summary>
        [ConfigXMLField("shiftLeft")]
        public int ShiftLeft
        {
            get { return _ShiftLeft; }
            set { _ShiftLeft = value; }
        }

        [ConfigXMLField("shiftRight")]
        public int ShiftRight
        {
            get { return _ShiftRight; }
            set { _ShiftRight = value; }
        }

        [ConfigXMLField("isConstantParam")]
        public bool IsConstantParam
        {
            get { return _IsConstantParam; }
            set { _IsConstantParam = value; }
        }

        [ConfigXMLField("bitPosition")]
        public int BitPosition
        {
            get { return _BitPosition; }
            set { _BitPosition = value; }
        }

        [ConfigXMLField("processItemName")]
        public string ProcessItemName
        {
            get { return _ProcessItemName; }
            set { _ProcessItemName = value; }
        }

        [ConfigXMLField("scalingFactor")]
        public string ScalingFactor
        {
            get { return _ScalingFactor; }
            set { _ScalingFactor = value; }
        }

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        [ConfigXMLField("operation")]
        public string Operation
        {
            get { return _Operation; }
            set { _Operation = value; }
        }
    }
}
