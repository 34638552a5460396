using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Feature;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Method to Read All the Features from the Device
    /// </summary>
    public class ReadFeatures
    {
        /// <summary>
        /// Reads the named features from the device and reports success once through the callback
        /// after all are initialized.
        /// </summary>
        private IWidgetController _Controller;
        private ILogger _Logger;        
        private List<IFeature> _Features;
        private int allFeaturesRead;
        private ResultCallback _Callback;
        
        /// <summary>
        /// ReadFeatures constructor
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="logger"></param>
        public ReadFeatures(IWidgetController controller, ILogger logger)
        {
            _Controller = controller;
            _Logger = logger;            
            _Features = new List<IFeature>();
        }
        /// <summary>
        /// Method to Read All the Features from the Device
        /// </summary>
        /// <param name="callback"> Gives the result calback to the caller of this method whether the feature read is passed or not</param>
        /// <param name="features">Name of the Features to be read</param>
        public void VerifyFeatureRead(ResultCallback callback,List<string> features)            
        {
            _Callback = callback;
            // A null list, a missing controller, device or feature manager, or any unknown feature
            // name reports false.
            if (features == null)
            {
                callback.Invoke(false);
                return;
            }          
            
            if (_Controller == null || _Controller.Device == null || _Controller.Device.FeatureManager == null)
            {
                callback.Invoke(false);
                return;
            }

            foreach (string feature in features)
            {
                IFeature _feature = _Controller.Device.FeatureManager.GetFeature(feature);
                    
                // An unknown name reports false at once, before any read is started.
                if (_feature == null)
                {
                    callback.Invoke(false);
                    return;
                }

                // Features already initialized are not read again; only pending ones are tracked
                // and subscribed.
                if (!_feature.IsInitialized)
                {
                    _Features.Add(_feature);
                    _feature.OnFeatureRead += Feature_OnFeatureRead;
                }
            }
            // The reads start once every pending feature is tracked, so a read that ends early
            // does not find the others missing and report success before they are read.
            foreach (IFeature pendingFeature in _Features.ToList())
            {
                pendingFeature.Read();
            }
            // With nothing pending no event will fire, so success is reported here; otherwise
            // Feature_OnFeatureRead reports it.
            if (_Features.Count == 0)
                callback.Invoke(true);
            }

        /// <summary>
        /// Device Read Feature Call Back event
        /// </summary>
        /// <param name="sender"> Object represented by the Feature read Event</param>
        /// <param name="args">Has FeatureChangedEvent Args</param>
        public void Feature_OnFeatureRead(object sender, FeatureChangedEventArgs args)
        {
            // Finished features are unsubscribed; a pending one raises its own event when its read
            // ends. The check below follows, so a feature that ends meanwhile is not missed.
            foreach (IFeature tempFeature in _Features.ToList())
            {
                if (tempFeature != null && tempFeature.IsInitialized)
                {
                    tempFeature.OnFeatureRead -= Feature_OnFeatureRead;
                    _Logger.Info("VerifyFeatureRead :: Feature_OnFeatureRead : UnSubscribing the event ",
                                LogType.FileOnly);
                }
            }

            // Success needs every tracked feature initialized, not only the one that raised the
            // event.
            bool isAllFeaturesRead = _Features.FirstOrDefault(F => F.IsInitialized == false) != null ? false : true;

            // allFeaturesRead keeps the callback from firing more than once if events arrive after
            // completion.
            if (isAllFeaturesRead && System.Threading.Interlocked.Exchange(ref allFeaturesRead, 1) == 0)
            {
                _Callback.Invoke(true);
            }
        }
    }
}
