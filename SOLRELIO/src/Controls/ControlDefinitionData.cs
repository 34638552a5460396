/*
 * Holds one menu or command entry as a bindable object. Each public property setter stores its
 * field and then raises PropertyChanged with the property name, with no equality check, so
 * assigning the same value still notifies listeners. Entries nest through the Children list, which
 * each instance starts with empty. The event is backed by a protected delegate field that
 * OnPropertyChanged invokes, so a subclass may raise notifications through either one. Disposal
 * uses the Dispose and Dispose(bool) pair, with an empty virtual hook for subclasses.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
    public class ControlDefinitionData : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The string fields start as String.Empty rather than null, so bindings and string checks
        /// on a new entry see an empty value until a setter runs; a setter may still store null.
        /// </summary>
        private String _Name = String.Empty;
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        private String _Label = String.Empty;
        public String Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }

        private String _CanPrint = String.Empty;
        public String CanPrint
        {
            get
            {
                return _CanPrint;
            }
            set
            {
                _CanPrint = value;
                OnPropertyChanged("CanPrint");
            }
        }

        private String _CommandName = String.Empty;

        /// <summary>
        /// Starts false, so a new entry reports disabled until Enabled is assigned.
        /// </summary>
        private Boolean _Enabled = false;
        public Boolean Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        private String _LicensedIf = String.Empty;

        private String _IncludeIf = String.Empty;

        private String _LaunchModeIf = String.Empty;

        private String _PrivilegeIf = String.Empty;

        private String _Source = String.Empty;

        private String _SmallIconPath = String.Empty;

        private String _ShortCutKey = String.Empty;

        private List<ControlDefinitionData> _Children;

        private ICommand _Command;

        private bool _Action;

        /// <summary>
        /// Starts as a boxed false, not null. A fresh entry's ObjectInfo therefore returns a bool,
        /// and a caller that tests for null to detect an unset value sees a non-null object.
        /// </summary>
        private object _ObjectInfo = false;

        /// <summary>
        /// Unlike Enabled, this flag starts true.
        /// </summary>
        private bool _IsLauncher = true;

        private ImageSource _ImageSource;

        /// <summary>
        /// IsMenuItem is set through its auto-property, which raises no notification. The Children
        /// list is created here, so it is non-null until a caller assigns null through the setter.
        /// </summary>
        public ControlDefinitionData()
        {
            IsMenuItem = false;
            _Children = new List<ControlDefinitionData>();
        }

        /// <summary>
        /// Protected so subclasses can invoke the handlers directly; the event accessors below only
        /// add to and remove from this delegate.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }

            remove
            {
                _PropertyChanged -= value;
            }
        }

        // required to raise the property change event
        protected void OnPropertyChanged(String info)
        {
            // With no subscribers the delegate field is null, so this check turns the notification
            // into a no-op instead of a NullReferenceException.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public String CommandName
        {
            get
            {
                return _CommandName;
            }
            set
            {
                _CommandName = value;
                OnPropertyChanged("CommandName");
            }
        }

        public String LicensedIf
        {
            get
            {
                return _LicensedIf;
            }
            set
            {
                _LicensedIf = value;
                OnPropertyChanged("LicensedIf");
            }
        }

        public String IncludeIf
        {
            get
            {
                return _IncludeIf;
            }
            set
            {
                _IncludeIf = value;
                OnPropertyChanged("IncludeIf");
            }
        }

        public String LaunchModeIf
        {
            get
            {
                return _LaunchModeIf;
            }
            set
            {
                _LaunchModeIf = value;
                OnPropertyChanged("LaunchModeIf");
            }
        }

        public String PrivilegeIf
        {
            get
            {
                return _PrivilegeIf;
            }
            set
            {
                _PrivilegeIf = value;
                OnPropertyChanged("PrivilegeIf");
            }
        }

        public String Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                OnPropertyChanged("Source");
            }
        }

        public String SmallIconPath
        {
            get
            {
                return _SmallIconPath;
            }
            set
            {
                _SmallIconPath = value;
                OnPropertyChanged("SmallIconPath");
            }
        }

        public String ShortCutKey
        {
            get
            {
                return _ShortCutKey;
            }
            set
            {
                _ShortCutKey = value;
                OnPropertyChanged("ShortCutKey");
            }
        }

        /// <summary>
        /// Only replacing the whole list raises a notification. Add or Remove on the returned List
        /// does not, so a bound view is not told of those edits until the property is assigned
        /// again.
        /// </summary>
        public List<ControlDefinitionData> Children
        {
            get
            {
                return _Children;
            }
            set
            {
                _Children = value;
                OnPropertyChanged("Children");
            }
        }

        public ICommand Command
        {
            get
            {
                return _Command;
            }
            set
            {
                _Command = value;
                OnPropertyChanged("Command");
            }
        }

        public bool Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
                OnPropertyChanged("Action");
            }
        }

        public object ObjectInfo
        {
            get
            {
                return _ObjectInfo;
            }
            set
            {
                _ObjectInfo = value;
                OnPropertyChanged("ObjectInfo");
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                return _ImageSource;
            }
            set
            {
                _ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public bool IsLauncher
        {
            get
            {
                return _IsLauncher;
            }
            set
            {
                _IsLauncher = value;
                OnPropertyChanged("IsLauncher");
            }
        }

        /// <summary>
        /// An auto-property with no change notification, unlike the other properties, so bindings
        /// are not told of later assignments.
        /// </summary>
        public bool IsMenuItem { get; set; }

        public List<ControlDefinitionData> SelfList
        {
            get
            {
                // Each read allocates a new one-element list holding this entry, so callers never
                // share it and changes to it affect nothing here. For example, two reads give two
                // distinct lists, each with Count 1.
                return new List<ControlDefinitionData>( new[] { this } );
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Subclasses override Dispose(bool) to release their resources. This entry point routes to
        /// it with true and then tells the GC that no finalizer run is needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here; an override receives true from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
