using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Defines the Bindable Process Variable Data Item.
    /// </summary>
    public class BindablePVDataItem : EnumDataItem
    {
        /// <summary>
        /// A collection of data items used to bind.
        /// </summary>
        private DataItemCollection _BindableItemCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindablePVDataItem" /> class.
        /// </summary>
        /// <param name="dataItemDefinition">The data item id.</param>
        /// <param name="device">The device.</param>
        /// <param name="stringProvider">The string provider.</param>
        /// <param name="logger">The logger.</param>
        public BindablePVDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // The cache is created here, and GetOrCreateBindableDataItem also recreates it if
            // Dispose has set it to null.
            _BindableItemCollection = new DataItemCollection();
        }

        /// <summary>
        /// Gets the or creates the bindable data item.
        /// Use of this logic to store the data items locally.
        /// </summary>
        /// <param name="dataItemName">Name of the data item.</param>
        /// <returns></returns>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            // Stays null when there is no device, so callers must check the result for null.
            DataItem dataItem = null;

            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }

            // The lookup is by data item name, so each name is created once per instance and then
            // reused.
            if (_BindableItemCollection.Contains(dataItemName))
            {
                dataItem = _BindableItemCollection[dataItemName];
            }
            else
            {
                // Logged rather than thrown, so a missing device gives a null item instead of an
                // exception.
                if (_Device == null)
                {
                    _Log.Error("BindablePVDataItem :: GetOrCreateBindableDataItem : Device is Null.");
                    return dataItem;
                }

                // The result is added to the cache without a null check, so a failed creation puts
                // null into the collection.
                dataItem = _Device.CreateBindableDataItem(dataItemName);

                _BindableItemCollection.Add(dataItem);
            }

            return dataItem;
        }

        /// <summary>
        /// Sets the current value and the enumeration.  Notify that properties changed.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void SetValue(object value)
        {
            // Only forwards to the base class; this type adds no matching of its own.
            base.SetValue(value);
        }
        /// <summary>
        /// Dispose the Bindable PV Data Item.
        /// </summary>
        /// <param name="disposing">true means dispose in managed code.</param>
        protected override void Dispose(bool disposing)
        {
            // The cached items are released only on an explicit dispose, not from a finalizer.
            if (disposing)
            {
                if (_BindableItemCollection != null)
                {
                    _BindableItemCollection.Dispose();
                    // Setting the field to null lets a later GetOrCreateBindableDataItem build a
                    // fresh collection instead of using the disposed one.
                    _BindableItemCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
