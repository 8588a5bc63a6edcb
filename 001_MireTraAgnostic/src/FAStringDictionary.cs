/*
 * A list-backed string map that allows duplicate keys and duplicate pairs. Lookups scan in
 * insertion order, so getVal returns the first matching entry's value and each remove method
 * deletes only the first match. Entries are compared by key and value text, not by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace MireTra.Agnostic
{
	public class FAStringDictionary
	{
		public void add(string key, string val)
		{
			this.addEntry(new FAStringDictionaryEntry(key, val));
		}
		/// <summary>
		/// Appends the entries as given, without checking for existing keys.
		/// </summary>
		public void addEntry(params FAStringDictionaryEntry[] e)
		{
			this.l.AddRange(e);
		}

		public bool contains(string key, string val)
		{
			return contains(new FAStringDictionaryEntry(key, val));
		}

		public bool contains(FAStringDictionaryEntry e)
		{
			foreach (FAStringDictionaryEntry temp in l.ToArray())
			{
				if(temp.getKey() == e.getKey() &&
					temp.getValue() == e.getValue())
					return true;
			}
			return false;
		}

		public bool containsKey(string key)
		{
			foreach (FAStringDictionaryEntry temp in l.ToArray())
			{
				if(temp.getKey() == key)
					return true;
			}
			return false;
		}

		public void remove(FAStringDictionaryEntry e)
		{
			for(int iTemp = 0; iTemp < l.Count; iTemp++)
			{
				if(l[iTemp].getKey() == e.getKey() &&
					l[iTemp].getValue() == e.getValue() )
				{
					l.RemoveAt(iTemp);
					return;
				}
			}
		}
		public void removeKey(string e)
		{
			for(int iTemp = 0; iTemp < l.Count; iTemp++)
			{
				if(l[iTemp].getKey() == e )
				{
					l.RemoveAt(iTemp);
					return;
				}
			}
		}

		public string getVal(string key)
		{
			for(int iTemp = 0; iTemp < l.Count; iTemp++)
			{
				if(l[iTemp].getKey() == key )
				{
					return l[iTemp].getValue();
				}
			}
			// An absent key and an empty stored value both return "", so use containsKey to tell
			// them apart.
			return "";
		}


		List<FAStringDictionaryEntry> l = new List<FAStringDictionaryEntry>();
	}

	public class FAStringDictionaryEntry
	{
		private string sKey = "";
		private string sValue = "";

		public FAStringDictionaryEntry(string key, string value)
		{
			setKey(key);
			setValue(value);
		}
		public void setKey(string key)
		{
			sKey = key;
		}
		public string getKey()
		{
			return sKey;
		}
		public void setValue(string value)
		{
			sValue = value;
		}
		public string getValue()
		{
			return sValue;
		}
	}
}
