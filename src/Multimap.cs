/*
 * Maps each key to a list of values, backed by one Dictionary whose lists are created on first
 * access through the indexer. Add goes through the indexer, so adding to a new key creates its
 * list. Removing a key's last value leaves an empty list; only RemoveAll drops the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Multimap<K, V> : IEnumerable, IEnumerable<KeyValuePair<K, ICollection<V>>>
{
    private readonly Dictionary<K, ICollection<V>> _items = new Dictionary<K, ICollection<V>>();

    public ICollection<V> this[K key]
    {
        get
        {
            // Reading a missing key inserts an empty list, so ContainsKey returns true afterwards.
            if (!_items.ContainsKey(key))
            {
                _items[key] = new List<V>();
            }
            return _items[key];
        }
    }

    public ICollection<K> Keys
    {
        get { return _items.Keys; }
    }

    public ICollection<ICollection<V>> Values
    {
        get { return _items.Values; }
    }

    public void Add(K key, V value)
    {
        this[key].Add(value);
    }

    public bool Remove(K key, V value)
    {
        return (_items.ContainsKey(key) && _items[key].Remove(value));
    }

    public bool RemoveAll(K key)
    {
        return _items.Remove(key);
    }

    public void Clear()
    {
        _items.Clear();
    }

    public bool ContainsKey(K key)
    {
        return _items.ContainsKey(key);
    }

    public bool ContainsValue(K key, V value)
    {
        return (_items.ContainsKey(key) && _items[key].Contains(value));
    }

    public IEnumerator GetEnumerator()
    {
        // Both enumerators yield the dictionary's pairs of key and value list.
        return _items.GetEnumerator();
    }

    #region IEnumerable<KeyValuePair<K,ICollection<V>>> Members

    System.Collections.Generic.IEnumerator<KeyValuePair<K, ICollection<V>>> System.Collections.Generic.IEnumerable<KeyValuePair<K, ICollection<V>>>.GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    #endregion
}
