using System;
using System.Threading;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// One download of the DTM's data set to the device; a derived class gives the order of
    /// the writes in Start. Progress goes to the log.
    /// </summary>
    public abstract class DownloadManager : IDisposable
    {
        protected ILogger _Log;
        protected DeviceDTMBase _Dtm;
        protected string _InvokeId;
        protected string _SystemTag;
        protected int _NoOfItems;
        protected ManualResetEvent _AllFeatureReadEvent = new ManualResetEvent(false);

        protected DownloadManager(ILogger log)
        {
            _Log = log;
        }

        public DeviceDTMBase Dtm
        {
            get { return _Dtm; }
            set { _Dtm = value; }
        }

        public string InvokeID
        {
            get { return _InvokeId; }
            set { _InvokeId = value; }
        }

        public string SystemTag
        {
            get { return _SystemTag; }
            set { _SystemTag = value; }
        }

        public abstract void Start(CancellationToken cancelToken);

        /// <summary>False when there is no DTM to download from or the download is already cancelled.</summary>
        protected bool Initialize(CancellationToken cancelToken)
        {
            return _Dtm != null && !cancelToken.IsCancellationRequested;
        }

        /// <summary>A download needs the device online.</summary>
        protected bool CanDownload()
        {
            return _Dtm.ConnectionStatus == CommunicationStatus.Online;
        }

        protected void InitializeStatusBar()
        {
            DisplayStatusBar(0, "Download started");
        }

        protected void DisplayStatusBar(short percentage, string text)
        {
            _Log.Info(string.Format("Download {0}%: {1}", percentage, text), LogType.FileOnly);
        }

        protected void CloseStatusBar()
        {
            DisplayStatusBar(100, "Download ended");
        }

        /// <summary>The text of a resource key; the package has no download texts, so the key itself.</summary>
        protected string GetLocalizedString(string key)
        {
            return key;
        }

        protected void FeatureManager_OnAllFeaturesReadComplete(object sender, EventArgs e)
        {
            _AllFeatureReadEvent.Set();
        }

        public void Dispose()
        {
            if (_Dtm != null && _Dtm.OnlineDevice != null && _Dtm.OnlineDevice.FeatureManager != null)
            {
                _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete -= FeatureManager_OnAllFeaturesReadComplete;
            }
        }
    }
}
