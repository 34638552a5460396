/*
 * Builds a lookup from feature names to feature objects out of the featureSection of a device
 * configuration, then reads those features and answers whether a named one is enabled. Each class
 * is loaded and created once through reflection with (name, value, device, logger), and every
 * definition naming that class maps to the same instance. ReadAll subscribes to every distinct
 * instance, starts each read, and raises AllFeaturesReadComplete when the last of them reports
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// The device's features by name, created from the featureSection of the device configuration:
    /// each entry maps a feature name onto the class that answers it, and the names of one class
    /// share one instance.
    /// </summary>
    public class FeatureManager
    {
        private readonly Dictionary<string, IFeature> _Features = new Dictionary<string, IFeature>();
        private readonly ILogger _Log;

        public FeatureManager(IDeviceBase device, DeviceConfiguration configuration, ITypeLoader typeLoader, ILogger logger)
        {
            _Log = logger;
            // A null configuration or a missing section leaves the map empty, so lookups return
            // null and IsFeatureEnabled returns false.
            Section section = configuration == null ? null : configuration.GetSection("featureSection");
            if (section == null)
            {
                return;
            }
            var byType = new Dictionary<string, IFeature>();
            foreach (FeatureDefinition definition in section.Children.OfType<FeatureDefinition>())
            {
                IFeature feature;
                // Keyed by class name: if "A" and "B" both name class X, one X is built with A's
                // name and value, and "B" maps to that same object.
                if (!byType.TryGetValue(definition.Type, out feature))
                {
                    Type type = typeLoader.LoadType(definition.Type);
                    if (type == null)
                    {
                        _Log.Error(string.Format("FeatureManager: no class {0} for the feature {1}", definition.Type, definition.Name), LogType.FileOnly);
                        // A class that fails to load skips only this name and is not cached, so a
                        // later definition naming it tries the load again and logs again.
                        continue;
                    }
                    feature = (IFeature)Activator.CreateInstance(type, definition.Name, definition.Value, device, logger);
                    byType[definition.Type] = feature;
                }
                // A repeated feature name overwrites the earlier mapping.
                _Features[definition.Name] = feature;
            }
        }

        /// <summary>Raised when every feature that ReadAll started has been read.</summary>
        public event EventHandler AllFeaturesReadComplete;

        /// <summary>The feature that answers this name, or null.</summary>
        public IFeature GetFeature(string name)
        {
            IFeature feature;
            _Features.TryGetValue(name, out feature);
            return feature;
        }

        public void ReadFeature(string name)
        {
            IFeature feature = GetFeature(name);
            if (feature != null)
            {
                feature.Read();
            }
        }

        /// <summary>Reads every feature; AllFeaturesReadComplete follows the last reply.</summary>
        public void ReadAll()
        {
            // The set removes duplicate instances, so three names over two classes give two reads
            // and two pending entries.
            var pending = new HashSet<IFeature>(_Features.Values);
            if (pending.Count == 0)
            {
                // With nothing to read, completion is raised at once, before ReadAll returns.
                OnAllFeaturesRead();
                return;
            }
            EventHandler<FeatureChangedEventArgs> read = null;
            read = (sender, args) =>
            {
                bool last;
                // Replies may arrive on other threads; the handler unsubscribes itself so that
                // later reads of that feature do not run it again.
                lock (pending)
                {
                    ((IFeature)sender).OnFeatureRead -= read;
                    // Remove is false for a repeated event from the same feature, so only the
                    // reply that empties the set raises completion.
                    last = pending.Remove((IFeature)sender) && pending.Count == 0;
                }
                if (last)
                {
                    OnAllFeaturesRead();
                }
            };
            // Iterates a copy because a read that completes synchronously removes from pending
            // during the loop.
            foreach (IFeature feature in pending.ToList())
            {
                feature.OnFeatureRead += read;
                feature.Read();
            }
        }

        private void OnAllFeaturesRead()
        {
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
            if (feature == null)
            {
                _Log.Error(string.Format("FeatureManager::IsFeatureEnabled: no feature answers {0}", name), LogType.FileOnly);
                return false;
            }
            return feature.IsFeatureEnabled(name);
        }

        /// <summary>Whether the feature an IncludeIf condition names is enabled.</summary>
        public bool IsFeatureSetMatch(string includeIf)
        {
            // The condition is taken as one feature name, with no operators parsed.
            return IsFeatureEnabled(includeIf);
        }
    }
}
