/*
 * Gives bindable objects a logger, a PropertyChanged event raised through OnPropertyChanged, and a
 * Dispose that calls the virtual Dispose(true) for derived classes to override.
 */
using System;
using System.ComponentModel;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>An object the views bind to: it reports its property changes and is disposed with them.</summary>
    public abstract class SOLRELIOBase : INotifyPropertyChanged, IDisposable
    {
        protected ILogger _Log;

        protected SOLRELIOBase(ILogger logger)
        {
            _Log = logger;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps the null check and the call on the same delegate, even if
            // another thread unsubscribes between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
