using System;
using System.Collections.Generic;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// A fact about the connected device (a licence bit, an enabled application...) read from it.
    /// </summary>
    public interface IFeature
    {
        string Name { get; }
        bool IsEnabled { get; }
        void Read();
    }

    /// <summary>
    /// The device's features by name. None is configured yet, so every feature reads as not
    /// enabled.
    /// </summary>
    public class FeatureManager
    {
        private readonly Dictionary<string, IFeature> _Features = new Dictionary<string, IFeature>();

        /// <summary>Raised when ReadAll has read every feature.</summary>
        public event EventHandler AllFeaturesReadComplete;

        public IFeature GetFeature(string name)
        {
            IFeature feature;
            _Features.TryGetValue(name, out feature);
            return feature;
        }

        public void ReadAll()
        {
            foreach (IFeature feature in _Features.Values)
            {
                feature.Read();
            }
            EventHandler handler = AllFeaturesReadComplete;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>False for a feature that no class answers.</summary>
        public bool IsFeatureEnabled(string name)
        {
            IFeature feature = GetFeature(name);
            return feature != null && feature.IsEnabled;
        }

        /// <summary>Whether the feature an IncludeIf condition names is enabled.</summary>
        public bool IsFeatureSetMatch(string includeIf)
        {
            return IsFeatureEnabled(includeIf);
        }
    }
}
