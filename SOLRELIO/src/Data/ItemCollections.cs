using System;
using System.Collections.Generic;

namespace SOLRELIO.Data
{
    /// <summary>
    /// A list of items that can also be looked up by name; the first item of a name wins.
    /// </summary>
    [Serializable]
    public class NamedItemCollection<T> : List<T> where T : ItemIdentifier
    {
        public NamedItemCollection()
        {
        }

        public NamedItemCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>The first item of this name, or null.</summary>
        public T this[string name]
        {
            get { return Find(item => item != null && item.Name == name); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }

    [Serializable]
    public class ItemCollection : NamedItemCollection<Item>
    {
        public ItemCollection()
        {
        }

        public ItemCollection(IEnumerable<Item> items) : base(items)
        {
        }

        public void AddItems(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                Add(new Item(name));
            }
        }
    }

    [Serializable]
    public class ItemValueCollection : NamedItemCollection<ItemValue>
    {
        public ItemValueCollection()
        {
        }

        public ItemValueCollection(IEnumerable<ItemValue> items) : base(items)
        {
        }
    }

    [Serializable]
    public class ItemValueResultCollection : NamedItemCollection<ItemValueResult>
    {
        /// <summary>The results as the pages iterate them.</summary>
        public static explicit operator System.Collections.ObjectModel.Collection<ItemValueResult>(ItemValueResultCollection results)
        {
            return new System.Collections.ObjectModel.Collection<ItemValueResult>(results);
        }
    }

    [Serializable]
    public class ItemResultCollection : NamedItemCollection<ItemResult>
    {
    }
}
