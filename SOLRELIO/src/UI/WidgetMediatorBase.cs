using System;
using SOLRELIO.Client;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>A mediator by its name.</summary>
    public interface IWidgetMediator
    {
        string Name { get; }
    }
}

namespace SOLRELIO.DeviceUI.Mediators
{
    /// <summary>A read of the widget's items has come back.</summary>
    public class ResultValueItemsEventArgs : EventArgs
    {
        public ResultValueItemsEventArgs(ReadResponse response)
        {
            Response = response;
        }

        public ReadResponse Response { get; private set; }
    }

    /// <summary>The values about to be written.</summary>
    public class WriteItemsEventArgs : EventArgs
    {
        public WriteItemsEventArgs(ItemValueCollection itemValueCollection)
        {
            ItemValueCollection = itemValueCollection;
        }

        public ItemValueCollection ItemValueCollection { get; private set; }
    }

    /// <summary>A data item whose value changed.</summary>
    public class DataItemEventArgs : EventArgs
    {
        public DataItemEventArgs(DataItem item)
        {
            Item = item;
        }

        public DataItem Item { get; private set; }
    }

    /// <summary>A widget's mediator as the UI configuration names it.</summary>
    [Serializable]
    public class MediatorDefinition : TypeDefinition
    {
    }

    /// <summary>
    /// Logic a widget's controller calls at its steps: created with the controller, before and
    /// after its subscription reads, after reads, before writes, when a value changes and when the
    /// widget is shown. Each hook does nothing here.
    /// </summary>
    public abstract class WidgetMediatorBase : IWidgetMediator, IDisposable
    {
        protected IWidgetController _WidgetController;
        protected IClientDevice _Device;
        protected ILogger _Log;

        protected WidgetMediatorBase(string name, IWidgetController widgetController, ILogger logger)
        {
            Name = name;
            _WidgetController = widgetController;
            _Device = widgetController.Device;
            _Log = logger;
        }

        public string Name { get; private set; }

        public virtual void Initialize()
        {
        }

        public virtual void InitializeSubscription()
        {
        }

        public virtual void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
        }

        public virtual void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
        }

        public virtual void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
        }

        public virtual void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }

        public virtual void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }

        public virtual void OnWidgetActivate()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            _WidgetController = null;
            _Device = null;
        }
    }
}
