/*
 * Keeps message headers as JSON values in a dictionary whose keys ignore case, and exposes them
 * through both the generic and non-generic dictionary interfaces. The generic indexer is lenient:
 * reading a missing key gives null, and assigning null removes the key. Because of this, the typed
 * helpers in MessageHeadersExtension can treat null and absent the same. The non-generic members
 * pass straight through to the inner dictionary and do not have that null handling.
 */
using System;
using System.Collections.Generic;
using WELTERIA.Core.Text.Json;

namespace WELTERIA.Core
{
    public class MessageHeaders : IDictionary<string, IJsonValue>, System.Collections.IDictionary
    {
        /// <summary>
        /// Reading never throws for a missing key. Writing null removes the entry, so headers set
        /// through this indexer never hold a null value.
        /// </summary>
        public IJsonValue this[string key]
        {
            get => _headers.TryGetValue(key, out var value) ? value : null;
            set
            {
                if (value != null)
                {
                    _headers[key] = value;
                }
                else
                {
                    _headers.Remove(key);
                }
            }
        }

        public ICollection<string> Keys => _headers.Keys;

        public ICollection<IJsonValue> Values => _headers.Values;

        public int Count => _headers.Count;

        /// <summary>
        /// Unlike the indexer, Add throws ArgumentException on a duplicate key, and keys are
        /// compared without case: Add("Type", a) followed by Add("type", b) throws. Add also stores
        /// a null value as given.
        /// </summary>
        public void Add(string key, IJsonValue value)
        {
            _headers.Add(key, value);
        }

        public void Add(KeyValuePair<string, IJsonValue> item)
        {
            _headers.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _headers.Clear();
        }

        /// <summary>
        /// Only the key is compared; a pair with the same key but a different value still counts as
        /// contained.
        /// </summary>
        public bool Contains(KeyValuePair<string, IJsonValue> item)
        {
            return _headers.ContainsKey(item.Key);
        }

        public bool ContainsKey(string key)
        {
            return _headers.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<string, IJsonValue>[] array, int arrayIndex)
        {
            ( _headers as ICollection<KeyValuePair<string, IJsonValue>> ).CopyTo(array, arrayIndex);
        }

        public bool Remove(string key)
        {
            return _headers.Remove(key);
        }

        /// <summary>
        /// Removes by key alone, whatever value the pair carries.
        /// </summary>
        public bool Remove(KeyValuePair<string, IJsonValue> item)
        {
            return _headers.Remove(item.Key);
        }

        public bool TryGetValue(string key, out IJsonValue value)
        {
            return _headers.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<string, IJsonValue>> GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        bool ICollection<KeyValuePair<string, IJsonValue>>.IsReadOnly
        {
            get
            {
                return ( _headers as ICollection<KeyValuePair<string, IJsonValue>> ).IsReadOnly;
            }
        }

        bool System.Collections.IDictionary.IsFixedSize
        {
            get
            {
                return ( _headers as System.Collections.IDictionary ).IsFixedSize;
            }
        }

        System.Collections.ICollection System.Collections.IDictionary.Keys
        {
            get
            {
                return ( _headers as System.Collections.IDictionary ).Keys;
            }
        }

        System.Collections.ICollection System.Collections.IDictionary.Values
        {
            get
            {
                return ( _headers as System.Collections.IDictionary ).Values;
            }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return ( _headers as System.Collections.ICollection ).IsSynchronized;
            }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return ( _headers as System.Collections.ICollection ).SyncRoot;
            }
        }

        bool System.Collections.IDictionary.IsReadOnly
        {
            get
            {
                return ( _headers as System.Collections.IDictionary ).IsReadOnly;
            }
        }

        /// <summary>
        /// Goes straight to the inner dictionary, so assigning null here stores a null value rather
        /// than removing the key. A value that is not an IJsonValue is rejected by the dictionary.
        /// </summary>
        object System.Collections.IDictionary.this[object key]
        {
            get
            {
                return ( _headers as System.Collections.IDictionary )[key];
            }
            set
            {
                ( _headers as System.Collections.IDictionary )[key] = value;
            }
        }

        void System.Collections.IDictionary.Add(object key, object value)
        {
            ( _headers as System.Collections.IDictionary ).Add(key, value);
        }

        bool System.Collections.IDictionary.Contains(object key)
        {
            return ( _headers as System.Collections.IDictionary ).Contains(key);
        }

        System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
        {
            return ( _headers as System.Collections.IDictionary ).GetEnumerator();
        }

        void System.Collections.IDictionary.Remove(object key)
        {
            ( _headers as System.Collections.IDictionary ).Remove(key);
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ( _headers as System.Collections.ICollection ).CopyTo(array, index);
        }

        /// <summary>
        /// OrdinalIgnoreCase makes "Type", "TYPE" and "type" the same header.
        /// </summary>
        private readonly Dictionary<string, IJsonValue> _headers = new Dictionary<string, IJsonValue>(StringComparer.OrdinalIgnoreCase);
    }
}
