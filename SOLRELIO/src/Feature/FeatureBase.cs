using System;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// A fact about the connected device (a licence bit, an enabled application, a block mode...)
    /// that a feature class reads from it and then answers by name.
    /// </summary>
    public interface IFeature
    {
        string Name { get; }
        bool IsInitialized { get; }
        event EventHandler<FeatureChangedEventArgs> OnFeatureRead;
        void Read();
        bool IsFeatureEnabled(string name);
    }

    public class FeatureChangedEventArgs : EventArgs
    {
        public FeatureChangedEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A feature name of the device configuration and the class that answers it (featureSection).
    /// </summary>
    [Serializable]
    public class FeatureDefinition : TypeDefinition
    {
    }

    public abstract class FeatureBase : IFeature
    {
        protected string _Name;
        protected IDeviceBase _Device;
        protected ILogger _Log;
        protected bool _IsInitialized;

        protected FeatureBase(string name, IDeviceBase device, ILogger logger)
        {
            _Name = name;
            _Device = device;
            _Log = logger;
        }

        public string Name { get { return _Name; } }
        public bool IsInitialized { get { return _IsInitialized; } }

        /// <summary>Raised each time a read of the feature has completed.</summary>
        public event EventHandler<FeatureChangedEventArgs> OnFeatureRead;

        public abstract void Read();

        public abstract bool IsFeatureEnabled(string name);

        protected virtual void OnFeatureInitialized(string name)
        {
            EventHandler<FeatureChangedEventArgs> handler = OnFeatureRead;
            if (handler != null)
            {
                handler(this, new FeatureChangedEventArgs(name));
            }
        }
    }
}
