/*
 * Owns the collection of alert groups that the alert widget binds to, created empty at
 * construction and filled by callers. On dispose it disposes every group it holds, then empties
 * and drops the collection.
 */
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class AlertWidgetViewModel : SOLRELIOBase
    {
        private AlertGroupCollection _GroupCollection;

        public AlertGroupCollection GroupCollection
        {
            get
            {
                return _GroupCollection;
            }
            set
            {
                _GroupCollection = value;
                OnPropertyChanged("GroupCollection");
            }

        }

        public AlertWidgetViewModel(ILogger logger):base(logger)
        {
            _Log = logger;
            _GroupCollection = new AlertGroupCollection(_Log);    
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_GroupCollection != null)
                {
                    // Null entries are skipped, so one empty slot does not stop the other groups
                    // from being disposed.
                    foreach (AlertGroup alertGroup in _GroupCollection)
                    {
                        if (alertGroup != null)
                        {
                            alertGroup.Dispose();
                        }
                    }

                    // Clearing happens only after each group has been disposed, so no group is
                    // removed while still holding its alerts.
                    _GroupCollection.Clear();
                    _GroupCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
