using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>GetFlow's answer: the name of the method's first page.</summary>
    public delegate void GenericCallback(string pageName);

    /// <summary>A page's OnNext is done: the pages it queued follow.</summary>
    public delegate void LoadNextCallback();

    /// <summary>The registered abort pages have run.</summary>
    public delegate void AbortMethodCallback(bool result);

    /// <summary>The buttons a method page offers. One member per meaning.</summary>
    public enum MethodPageButtonState
    {
        /// <summary>Next and Cancel, waiting for the user.</summary>
        Next,
        /// <summary>All off while a device operation runs.</summary>
        Disabled,
        /// <summary>Only Cancel, which ends the method.</summary>
        Cancel,
        /// <summary>Only Finish: the method has ended.</summary>
        Finish,
        /// <summary>Only Back.</summary>
        Back,
        NextDisabled,
        CancelDisabled,
        BackDisabled,
        /// <summary>Next, captioned Finish.</summary>
        NextAsFinish,
        /// <summary>The abort pages are running.</summary>
        AbortMethod,
        BlockCancel,
        BlockNextAndHidePrevious,
        BlockPreviousAndEnableNext,
        HideNextAndNotEnablePrevious,
        /// <summary>Back and Cancel, Next hidden.</summary>
        BackCancel
    }

    /// <summary>What a method page reaches the wizard that runs it through.</summary>
    public interface IMethodWizard
    {
        /// <summary>Whether the page's controls take input.</summary>
        bool IsWidgetEnabled { get; set; }

        /// <summary>Queues the page of this name; queued pages follow the current one in order.</summary>
        void AddMethodPage(string pageName);
        void RemovePage(string pageName);
        void RemoveAllPages();
        void NavigateBack();
        void SetActionButtonState(MethodPageButtonState state);

        /// <summary>Registers a page that Cancel runs to undo what the method did (e.g. return a block to Auto).</summary>
        void AddAbortMethod(string pageName, bool isSkipPostMethodHandling);
        void RemoveAbortMethod(string pageName);

        /// <summary>Runs the registered abort pages, then calls back.</summary>
        void ProcessAbortMethods(AbortMethodCallback callback);
    }
}

namespace SOLRELIO.UI
{
    using SOLRELIO.Device;

    /// <summary>
    /// Runs a method: the navigation of its pages, in a plain class so that it runs without WPF;
    /// the method widget only shows the current page and passes on the buttons. Callbacks that
    /// pages make from other threads are handed to the invoker (the UI thread in the widget).
    /// </summary>
    public class MethodWizard : IMethodWizard
    {
        private readonly MethodWidgetDefinition _Definition;
        private readonly WidgetController _Controller;
        private readonly ILogger _Log;
        private readonly Action<Action> _Invoke;
        private readonly Dictionary<string, MethodPage> _Pages = new Dictionary<string, MethodPage>();
        private readonly List<string> _Queue = new List<string>();
        private readonly Stack<MethodPage> _History = new Stack<MethodPage>();
        private readonly List<string> _AbortPages = new List<string>();
        private readonly Dictionary<MethodPage, List<IControl>> _PageControls = new Dictionary<MethodPage, List<IControl>>();
        private readonly object _Lock = new object();
        private int _FirstPageShown;

        public MethodWizard(MethodWidgetDefinition definition, WidgetController controller, ILogger logger, Action<Action> invoke = null)
        {
            _Definition = definition;
            _Controller = controller;
            _Log = logger;
            _Invoke = invoke ?? (action => action());
        }

        /// <summary>
        /// The wizard of the method widget of this name in the device's UI configuration, with a
        /// controller of its own named after the method; null when there is none.
        /// </summary>
        public static MethodWizard Create(IClientDevice device, string methodName, ILogger logger, Action<Action> invoke = null)
        {
            var definition = device.UIConfiguration.GetWidgetDefinition(methodName) as MethodWidgetDefinition;
            return definition == null ? null : new MethodWizard(definition, new WidgetController(device, logger) { Name = methodName }, logger, invoke);
        }

        public IWidgetController Controller { get { return _Controller; } }
        public MethodPage CurrentPage { get; private set; }
        public MethodPageButtonState ButtonState { get; private set; }
        public bool IsWidgetEnabled { get; set; }
        public bool IsFinished { get; private set; }

        /// <summary>Raised on the invoker's thread when a page is shown.</summary>
        public event Action<MethodPage> PageChanged;

        /// <summary>Raised when the method has ended (Finish, Cancel, or no page left).</summary>
        public event Action Finished;

        /// <summary>
        /// Creates the flow page and shows the page its GetFlow names. Only the first answer counts:
        /// a flow that waits on several reads may call back more than once.
        /// </summary>
        public void Start()
        {
            MethodPage flow = CreatePage(_Definition.FlowPage, _Definition.FlowPage);
            flow.GetFlow(name =>
            {
                if (Interlocked.Exchange(ref _FirstPageShown, 1) == 0)
                {
                    _Invoke(() => Show(name));
                }
                else
                {
                    _Log.Error(string.Format("MethodWizard::Start: {0} answered GetFlow again ({1}); ignored", _Definition.FlowPage, name), LogType.FileOnly);
                }
            });
        }

        /// <summary>The Next button: the page's OnNext, then the pages it queued, else the end.</summary>
        public void Next()
        {
            MethodPage page = CurrentPage;
            if (page == null)
            {
                return;
            }
            page.OnNext(() => _Invoke(LoadNext));
        }

        /// <summary>The Back button.</summary>
        public void Back()
        {
            if (CurrentPage != null)
            {
                CurrentPage.OnBack();
            }
            NavigateBack();
        }

        /// <summary>The Cancel button: runs the registered abort pages, else ends the method.</summary>
        public void Cancel()
        {
            bool abort;
            lock (_Lock)
            {
                abort = _AbortPages.Count > 0;
            }
            if (abort)
            {
                ProcessAbortMethods(result => { });
            }
            else
            {
                Finish();
            }
        }

        /// <summary>Ends the method; pages that still call back find no controller or wizard.</summary>
        public void Finish()
        {
            lock (_Lock)
            {
                if (IsFinished)
                {
                    return;
                }
                IsFinished = true;
                foreach (MethodPage page in _Pages.Values)
                {
                    page.Controller = null;
                    page.Wizard = null;
                }
            }
            _Controller.Deactivate();
            Action handler = Finished;
            if (handler != null)
            {
                handler();
            }
        }

        public void AddMethodPage(string pageName)
        {
            lock (_Lock)
            {
                _Queue.Add(pageName);
            }
        }

        public void RemovePage(string pageName)
        {
            lock (_Lock)
            {
                _Queue.Remove(pageName);
            }
        }

        public void RemoveAllPages()
        {
            lock (_Lock)
            {
                _Queue.Clear();
            }
        }

        /// <summary>Shows the previous page again.</summary>
        public void NavigateBack()
        {
            MethodPage previous;
            lock (_Lock)
            {
                if (_History.Count == 0)
                {
                    return;
                }
                previous = _History.Pop();
            }
            Display(previous, true);
        }

        public void SetActionButtonState(MethodPageButtonState state)
        {
            ButtonState = state;
            Action<MethodPageButtonState> handler = ButtonStateChanged;
            if (handler != null)
            {
                _Invoke(() => handler(state));
            }
        }

        /// <summary>Raised on the invoker's thread when a page sets the buttons.</summary>
        public event Action<MethodPageButtonState> ButtonStateChanged;

        public void AddAbortMethod(string pageName, bool isSkipPostMethodHandling)
        {
            lock (_Lock)
            {
                if (!_AbortPages.Contains(pageName))
                {
                    _AbortPages.Add(pageName);
                }
            }
        }

        public void RemoveAbortMethod(string pageName)
        {
            lock (_Lock)
            {
                _AbortPages.Remove(pageName);
            }
        }

        /// <summary>Shows the registered abort pages in place of the pages still queued.</summary>
        public void ProcessAbortMethods(AbortMethodCallback callback)
        {
            lock (_Lock)
            {
                _Queue.Clear();
                _Queue.AddRange(_AbortPages);
                _AbortPages.Clear();
            }
            ButtonState = MethodPageButtonState.AbortMethod;
            _Invoke(LoadNext);
            callback(true);
        }

        private void LoadNext()
        {
            string next;
            lock (_Lock)
            {
                if (IsFinished)
                {
                    return;
                }
                next = _Queue.FirstOrDefault();
                if (next != null)
                {
                    _Queue.RemoveAt(0);
                }
                else if (CurrentPage != null && CurrentPage.PageDefinition is MethodPageDefinition)
                {
                    next = ((MethodPageDefinition)CurrentPage.PageDefinition).NextPage;
                }
            }
            if (string.IsNullOrEmpty(next))
            {
                Finish();
                return;
            }
            Show(next);
        }

        private void Show(string pageName)
        {
            MethodPage page;
            bool revisit;
            lock (_Lock)
            {
                if (IsFinished)
                {
                    return;
                }
                if (!_Pages.TryGetValue(pageName, out page))
                {
                    MethodPageDefinition definition = _Definition.GetPageDefinition(pageName);
                    page = CreatePage(definition == null ? null : definition.Type, pageName);
                }
                // Shown before (the flow page itself may be the first page shown).
                revisit = _PageControls.ContainsKey(page);
                if (CurrentPage != null)
                {
                    _History.Push(CurrentPage);
                }
            }
            Display(page, revisit);
        }

        private void Display(MethodPage page, bool revisit)
        {
            ButtonState = MethodPageButtonState.Next;
            // A page's controls are made on its first display and keep what the page set on them;
            // each display registers them again, as pages may share control names.
            List<IControl> controls;
            lock (_Lock)
            {
                if (!_PageControls.TryGetValue(page, out controls))
                {
                    controls = page.PageDefinition == null ? new List<IControl>() : CreateControls(page.PageDefinition).ToList();
                    _PageControls[page] = controls;
                    CreateItems(page.PageDefinition);
                }
            }
            foreach (IControl control in controls)
            {
                _Controller.AddControl(control);
            }
            try
            {
                if (revisit)
                {
                    page.ReEnter();
                }
                else
                {
                    page.Enter();
                }
            }
            finally
            {
                // The page is current once it has entered: its controls are found and its buttons set.
                CurrentPage = page;
            }
            Action<MethodPage> handler = PageChanged;
            if (handler != null)
            {
                handler(page);
            }
        }

        /// <summary>The page of this class (a plain MethodPage when none is named), one per page name.</summary>
        private MethodPage CreatePage(string typeName, string pageName)
        {
            Type type = string.IsNullOrEmpty(typeName) ? typeof(MethodPage) : _Controller.Device.FDADeviceConfiguration.TypeLoader.LoadType(typeName);
            if (type == null)
            {
                _Log.Error(string.Format("MethodWizard::CreatePage: no page class {0} for the page {1}", typeName, pageName), LogType.FileOnly);
                type = typeof(MethodPage);
            }
            var page = (MethodPage)Activator.CreateInstance(type, _Log);
            page.Name = pageName;
            page.PageDefinition = _Definition.GetPageDefinition(pageName);
            page.Controller = _Controller;
            page.Wizard = this;
            _Pages[pageName] = page;
            return page;
        }

        /// <summary>A control class that is no WPF element (those the view creates).</summary>
        private static bool IsPlainControl(Type type)
        {
            try
            {
                return type != null && type.BaseType == typeof(object) && typeof(IControl).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>The items of the page's controls, which the view binds after Enter (Enter may set them).</summary>
        private void CreateItems(ControlDefinition definition)
        {
            foreach (ControlDefinition child in definition == null ? new ControlDefinition[0] : definition.Children.OfType<ControlDefinition>())
            {
                if (!string.IsNullOrEmpty(child.DataItem))
                {
                    _Controller.GetOrCreateBindableDataItem(child.DataItem);
                }
                CreateItems(child);
            }
        }

        /// <summary>The page's controls that are plain classes (texts); the view shows them.</summary>
        private IEnumerable<IControl> CreateControls(ControlDefinition pageDefinition)
        {
            foreach (ControlDefinition definition in pageDefinition.Children.OfType<ControlDefinition>())
            {
                Type type = string.IsNullOrEmpty(definition.Type) ? null : _Controller.Device.FDADeviceConfiguration.TypeLoader.LoadType(definition.Type);
                if (!IsPlainControl(type))
                {
                    continue;
                }
                var control = (IControl)Activator.CreateInstance(type);
                control.Definition = definition;
                control.Controller = _Controller;
                control.Device = _Controller.Device;
                control.Logger = _Log;
                control.Initialize();
                yield return control;
            }
        }
    }
}
