using System;
using System.Windows.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Contains constants naming font weights
    /// </summary>
    public struct FontWeights
    {
        /// <summary>
        /// These are plain strings rather than System.Windows.FontWeight values. This struct has
        /// the same name as System.Windows.FontWeights, so a file that imports both namespaces must
        /// qualify one of them or the name is ambiguous.
        /// </summary>
        public const string Normal = "Normal";
        /// <summary>
        /// The text must be spelled exactly as it appears here. When these strings are given to a
        /// WPF font weight converter, a value with a different spelling will not convert to a
        /// weight.
        /// </summary>
        public const string SemiBold = "SemiBold";
        /// <summary>
        /// All three members are const, so their values are copied into any assembly that uses them
        /// when that assembly is compiled. If a value is changed here, every assembly that uses it
        /// has to be rebuilt before it sees the new value.
        /// </summary>
        public const string Bold = "Bold";
    }

    /// <summary>
    /// Contains constants specifying orientation
    /// </summary>
    public struct OrientationType
    {
        /// <summary>
        /// Specifies vertical orientation
        /// </summary>
        public const string Vertical = "Vertical";

        /// <summary>
        /// Specifies horizontal orientation
        /// </summary>
        public const string Horizontal = "Horizontal";
    }

    /// <summary>
    /// Contains constants related to image states
    /// </summary>
    public struct ImageStateConstants
    {
        /// <summary>
        /// Applied to good data
        /// </summary>
        public const string Good = "Good";

        /// <summary>
        /// Applied to polled data
        /// </summary>
        public const string Polled = "Polled";

        /// <summary>
        /// Applied to burst
        /// </summary>
        public const string Burst = "Burst";

        /// <summary>
        /// Applied to methods
        /// </summary>
        public const string Method = "method";
    }

    /// <summary>
    /// Contains image file names
    /// </summary>
    public struct Images
    {
        /// <summary>
        /// Applied to bad data
        /// </summary>
        public const string Bad = "Bad.gif";

        /// <summary>
        /// Applied to degraded data
        /// </summary>
        public const string Degraded = "Degraded.gif";

        /// <summary>
        /// Applied to simulated data
        /// </summary>
        public const string Simulated = "Simulated.gif";

        /// <summary>
        /// Applied to good data
        /// </summary>
        public const string Good = "Good.gif";
    }

    /// <summary>
    /// Specifies the storage types of data.
    /// </summary>
    public struct StorageType
    {
        /// <summary>
        /// Static data can only be changed and written to a device when the transmitter is
        /// in a particular configuration state such as configuration mode.
        /// </summary>
        public const string Static = "Static";

        /// <summary>
        /// Dynamic data is frequently reported from the transmitter to the host. Host devices
        /// and viewable graphs can be updated with new dynamic data.
        /// </summary>
        public const string Dynamic = "Dynamic";
    }

    /// <summary>
    /// Specifies the variable limits types
    /// </summary>
    public struct VariableLimitsType
    {
        /// <summary>
        /// Limits that are dynamically computed based on an algorithm
        /// </summary>
        public const string Dynamic = "Dynamic";

        /// <summary>
        /// Limits that are defined and remain static until changed
        /// </summary>
        public const string Static = "Static";
    }

    /// <summary>
    /// Specifies the text alignment types
    /// </summary>
    public struct TextAlignments
    {
        /// <summary>
        /// Left alignment
        /// </summary>
        public const string Left = "Left";
        /// <summary>
        /// Right alignment
        /// </summary>
        public const string Right = "Right";
    }

    /// <summary>
    /// Specifies the direction of spin
    /// </summary>
    public enum SpinDirection
    {
        /// <summary>
        /// Each member here names one direction of a spin. ValidSpinDirections describes a set of
        /// allowed directions instead, and its bit values do not line up with these: Decrease is 1
        /// here but 2 there. Converting a value from one enum to the other by casting the number
        /// gives the wrong member, so map the two by name or with an explicit switch.
        /// </summary>
        Increase = 0,
        /// <summary>
        /// A SpinDirection holds exactly one direction. It cannot say that both directions, or
        /// neither, are permitted. That information belongs in ValidSpinDirections.
        /// </summary>
        Decrease = 1,
    }

    /// <summary>
    /// Represents a bit-coded combination of SpinDirection types.
    /// </summary>
    [Flags()]
    public enum ValidSpinDirections
    {
        /// <summary>
        /// Zero means no direction is valid. Because this is a Flags enum, testing HasFlag(None) is
        /// always true, since every value contains zero bits. To find out whether no direction is
        /// allowed, compare the value to None with ==.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each direction needs its own bit so the two can be combined. Increase | Decrease gives
        /// 3, which means both directions are valid. Any new member must use the next unused power
        /// of two, 4, so it does not overlap an existing combination.
        /// </summary>
        Increase = 1,
        /// <summary>
        /// A value of 2 means only Decrease is valid, and a value of 3 means both are valid. To
        /// test for Decrease, use (value &amp; Decrease) != 0 rather than comparing the whole value
        /// to 2, because that comparison fails once Increase is also set.
        /// </summary>
        Decrease = 2,
    }

    /// <summary>
    /// Represents the date time formats
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// Custom format
        /// </summary>
        Custom = 0,

        /// <summary>
        /// Complete date and time format
        /// </summary>
        FullDateTime = 1,

        /// <summary>
        /// Long date format
        /// </summary>
        LongDate = 2,

        /// <summary>
        /// Long time format
        /// </summary>
        LongTime = 3,

        /// <summary>
        /// Month and day format
        /// </summary>
        MonthDay = 4,

        /// <summary>
        /// RFC 1123 format
        /// </summary>
        RFC1123 = 5,

        /// <summary>
        /// Short date format
        /// </summary>
        ShortDate = 6,

        /// <summary>
        /// Short time format
        /// </summary>
        ShortTime = 7,

        /// <summary>
        /// Sortable date and time format
        /// </summary>
        SortableDateTime = 8,

        /// <summary>
        /// Universal sortable date and time format
        /// </summary>
        UniversalSortableDateTime = 9,

        /// <summary>
        /// Year and month format
        /// </summary>
        YearMonth = 10,
    }

    /// <summary>
    /// Specifies the Date Time part to be extracted
    /// </summary>
    public enum DateTimePart
    {
        /// <summary>
        /// Day of the Month
        /// </summary>
        Day,
        /// <summary>
        /// Name of the Day
        /// </summary>
        DayName,
        /// <summary>
        /// AM, PM designator
        /// </summary>
        AmPmDesignator,
        /// <summary>
        /// MilliSecond in the day
        /// </summary>
        Millisecond,
        /// <summary>
        /// Hour in 12 format
        /// </summary>
        Hour12,
        /// <summary>
        /// Hour in 24 format
        /// </summary>
        Hour24,
        /// <summary>
        /// Minute in the day
        /// </summary>
        Minute,
        /// <summary>
        /// Month of the year
        /// </summary>
        Month,
        /// <summary>
        /// Month name 
        /// </summary>
        MonthName,
        /// <summary>
        /// Other part not specified 
        /// </summary>
        Other,
        /// <summary>
        /// Period in minutes
        /// </summary>
        Period,
        /// <summary>
        /// Time zone of the date
        /// </summary>
        TimeZone,
        /// <summary>
        /// Second of the day
        /// </summary>
        Second,
        /// <summary>
        /// Year of the date
        /// </summary>
        Year
    }

    /// <summary>
    /// Defines the method to be called when the next
    /// method page is requested in an overlay container.
    /// </summary>
    /// <param name="sender">
    /// The object calling the delegated method
    /// </param>
    /// <param name="currentPage">
    /// The current method page in the overlay.
    /// </param>
    public delegate void OverlayNexthMethodEventHandler(Object sender, IMethodPage currentPage);

    /// <summary>
    /// Defines the method to be called when a method
    /// is finished in an overlay container.
    /// </summary>
    /// <param name="sender">
    /// The object calling the delegated method
    /// </param>
    /// <param name="currentPage">
    /// The current method page in the overlay.
    /// </param>
    public delegate void OverlayFinishMethodEventHandler(Object sender, IMethodPage currentPage);

    /// <summary>
    /// Defines the method to be called when a selection has changed.
    /// </summary>
    /// <param name="sender">
    /// The UserControl calling the delegated method
    /// </param>
    /// <param name="e">
    /// Selection changed event arguments
    /// </param>
    public delegate void SelectionChangedDelegate(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Provides common methods for an ActiveX view.
    /// </summary>
    public interface IActiveXView : IDisposable
    {
        /// <summary>
        /// Called when the view will become active.
        /// </summary>
        /// <remarks>
        /// All view components are present and wired.
        /// </remarks>
        /// <returns>
        /// True to load the view, false to keep the current view.
        /// </returns>
        bool Initialize(string menuName);

        /// <summary>
        /// Called when the online state has changed.
        /// </summary>
        /// <param name="state">
        /// The new online state.
        /// </param>
        void OnOnlineStateChanged(bool state);

        /// <summary>
        /// Refresh the display of the view.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Provides the view a reference to the cancel method to call
        /// when the active view tries to close itself.
        /// </summary>
        event CloseEventDelegate Close;

        /// <summary>
        /// Called when the view will become released from the wizard.
        /// </summary>
        /// <returns>
        /// True to release the view, false to keep the view open.
        /// </returns>
        bool PrepareToRelease();
    }

    /// <summary>
    /// Provides common methods for a Widget Launcher.
    /// </summary>
    public interface IWidgetLauncher : IDisposable
    {
        /// <summary>
        /// Gets or sets the device held by the ActiveXModuleHost object.
        /// </summary>
        /// <remarks>
        /// This property value is set by the Framework.
        /// </remarks>
        IClientDevice Device
        { get; set; }

        /// <summary>
        /// Launches the specified widget.
        /// </summary>
        /// <param name="widgetName">
        /// The name of the widget to launch.
        /// </param>
        void Launch(string widgetName);

        /// <summary>
        /// Removes the specified widget.
        /// </summary>
        /// <param name="widgetName">
        /// The name of the widget to remove.
        /// </param>
        void Remove(string widgetName);

        /// <summary>
        /// Removes all widgets.
        /// </summary>
        void RemoveAll();
    }
}
