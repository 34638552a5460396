using System;
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Names a device item (a parameter or variable).
    /// </summary>
    [Serializable]
    public class ItemIdentifier
    {
        public ItemIdentifier()
        {
        }

        public ItemIdentifier(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>An item to read.</summary>
    [Serializable]
    public class Item : ItemIdentifier
    {
        public Item()
        {
        }

        public Item(string name) : base(name)
        {
        }

        public Item(ItemIdentifier identifier) : base(identifier.Name)
        {
        }
    }

    /// <summary>An item with a value, to write or as read.</summary>
    [Serializable]
    public class ItemValue : ItemIdentifier
    {
        public ItemValue()
        {
        }

        public ItemValue(string name, object value) : base(name)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    /// <summary>A value read from the device, with the status of the read.</summary>
    [Serializable]
    public class ItemValueResult : ItemValue
    {
        public ItemValueResult()
        {
        }

        public ItemValueResult(ItemIdentifier identifier) : base(identifier.Name, null)
        {
        }

        public ItemValueResult(string name) : base(name, null)
        {
        }

        public StatusCode StatusCode { get; set; }
    }

    /// <summary>The status of a write of one item.</summary>
    [Serializable]
    public class ItemResult : ItemIdentifier
    {
        public ItemResult()
        {
        }

        public ItemResult(ItemIdentifier identifier) : base(identifier.Name)
        {
        }

        public StatusCode StatusCode { get; set; }
    }
}
