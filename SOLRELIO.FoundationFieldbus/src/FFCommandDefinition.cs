/*
 * Configuration elements that are bound from XML attributes named in ConfigXMLField.
 * FFCommandDefinition adds index and subIndex, both zero by default, to a command definition.
 * ExprCommandDefinition holds the device-state definitions that DeviceStatusReadCommand finds in
 * the ExpressionSection.
 */
namespace SOLRELIO.FoundationFieldbus
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class FFCommandDefinition : CommandDefinition
    {
        #region Fields

        protected int _Index = 0;
        protected int _SubIndex = 0;

        #endregion

        [ConfigXMLField("index")]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        
        [ConfigXMLField("subIndex")]
        public int SubIndex
        {
            get { return _SubIndex; }
            set { _SubIndex = value; }
        }
    }

    [Serializable]
    public class ExprCommandDefinition : ConfigurationElement
    {

    }

    [Serializable]
    public class FFDeviceStateDefinition : ConfigurationElement
    {
        /// <summary>
        /// DeviceStatusReadCommand checks the states in ascending Priority, so the lowest number
        /// wins when several states are active.
        /// </summary>
        [ConfigXMLField("priority")]
        public int Priority
        {
            get;
            set;
        }
    }
}
