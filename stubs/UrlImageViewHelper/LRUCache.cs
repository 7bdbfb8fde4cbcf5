// Stands in for the UrlImageViewHelper library's LRUCache, which telrizoFOMO's SoftReferenceHashTable
// keeps its entries in.
using System.Collections.Generic;

namespace UrlImageViewHelper
{
    /// <summary>
    /// A dictionary of at most capacity entries; adding past it drops the entry used least
    /// recently (reads and writes both count as use).
    /// </summary>
    public class LRUCache<TKey, TValue>
    {
        readonly int capacity;
        readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
        readonly LinkedList<KeyValuePair<TKey, TValue>> order = new LinkedList<KeyValuePair<TKey, TValue>>();

        public LRUCache(int capacity)
        {
            this.capacity = capacity;
        }

        public int Count => map.Count;

        public bool ContainsKey(TKey key)
        {
            return map.ContainsKey(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                var node = map[key];
                order.Remove(node);
                order.AddFirst(node);
                return node.Value.Value;
            }
            set
            {
                Remove(key);
                Add(key, value);
            }
        }

        public void Add(TKey key, TValue value)
        {
            map.Add(key, order.AddFirst(new KeyValuePair<TKey, TValue>(key, value)));
            if (map.Count > capacity)
            {
                map.Remove(order.Last.Value.Key);
                order.RemoveLast();
            }
        }

        public bool Remove(TKey key)
        {
            if (!map.TryGetValue(key, out var node))
                return false;
            order.Remove(node);
            return map.Remove(key);
        }
    }
}
