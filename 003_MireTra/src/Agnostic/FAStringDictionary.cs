/*
 * Stores string key/value pairs in a plain list rather than a hash table. Duplicate keys and even
 * duplicate pairs are allowed, and every lookup is a linear scan in insertion order. Keys and
 * values are compared with string equality, which is ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace MireTra.Agnostic
{
    public class FAStringDictionary
    {
        /// <summary>
        /// Insertion order matters: getVal, remove and removeKey all act on the first matching
        /// entry only.
        /// </summary>
        private List<FAStringDictionaryEntry> l = new List<FAStringDictionaryEntry>();

        public void add(String key, String val)
        {
            this.addEntry(new FAStringDictionaryEntry(key, val));
        }

        /// <summary>
        /// params lets callers add several entries in one call. A null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void addEntry(params FAStringDictionaryEntry[] e)
        {
            l.AddRange(e);
        }

        public bool contains(String key, String val)
        {
            return this.contains(new FAStringDictionaryEntry(key, val));
        }

        public bool contains(FAStringDictionaryEntry e)
        {
            foreach (FAStringDictionaryEntry feX in l.ToArray())
            {
                if (feX.getKey() == e.getKey() && feX.getValue() == e.getValue())
                {
                    return true;
                }
            }
            return false;
        }

        public bool containsKey(String key)
        {
            foreach (FAStringDictionaryEntry eX in l.ToArray())
            {
                if (eX.getKey() == key)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// matches key and value
        /// </summary>
        /// <param name="e"></param>
        public void remove(FAStringDictionaryEntry e)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].getKey() == e.getKey() && l[i].getValue() == e.getValue())
                {
                    // Only the first matching pair is removed, so any duplicate copies stay in the
                    // list.
                    l.RemoveAt(i);
                    return;
                }
            }
        }

        public void removeKey(String e)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].getKey() == e)
                {
                    l.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// A missing key returns "", which looks the same as a key stored with an empty value.
        /// </summary>
        public String getVal(String key)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].getKey() == key)
                {
                    return l[i].getValue();
                }
            }

            return "";
        }
    }

    /// <summary>
    /// The entry is mutable, and the dictionary holds the entry object itself. Calling setKey or
    /// setValue after adding therefore changes what later lookups find.
    /// </summary>
    public class FAStringDictionaryEntry
    {
        private String sKey = "";
        private String sValue = "";

        public FAStringDictionaryEntry(String key, String value)
        {
            this.setKey(key);
            this.setValue(value);
        }

        public void setKey(String key)
        {
            sKey = key;
        }

        public String getKey()
        {
            return sKey;
        }

        public void setValue(String value)
        {
            sValue = value;
        }

        public String getValue()
        {
            return sValue;
        }
    }

}
