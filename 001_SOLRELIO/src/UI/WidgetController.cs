using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>What a widget's pages, mediators and helpers reach the device through.</summary>
    public interface IWidgetController
    {
        IClientDevice Device { get; }

        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback);
    }

    /// <summary>
    /// The logic behind a widget, in a plain class so that it runs without WPF: reads and writes
    /// go to the device.
    /// </summary>
    public class WidgetController : IWidgetController
    {
        protected ILogger _Log;

        public WidgetController(IClientDevice device, ILogger logger)
        {
            Device = device;
            _Log = logger;
        }

        public IClientDevice Device { get; private set; }

        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            return Device.ReadAsync(context, items, callback);
        }

        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback)
        {
            return Device.WriteAsync(context, items, callback);
        }
    }
}
