/*
 * Static string helpers: reversing, dropping characters XML cannot hold, recovering a source line
 * from an exception message, spotting wildcard patterns, path-safe renaming, numbered suffixes,
 * and splitting or counting substrings. The only shared state is the counter, which
 * resetIncrementNumber sets back to 1 and incrementNumberAtEndOfString reads and advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace MireTra.Agnostic
{
	public class FAFormatter
	{
		#region String Formatting & Parsing

		/// <summary>
		/// isUsingRegEx answers true only when at least two different entries of this list appear
		/// in the text.
		/// </summary>
		static string[] sRegExSpecialCharacters =	{"\\", "*", ":", "?", "|"};

		public static string Reverse(string s)
		{
			char[] charArray = s.ToCharArray();
			Array.Reverse( charArray );
			return new string( charArray );
		}

		public static string sanitiseString(string s)
		{
			if(s == null)
				return "";
			string sTemp = "";
			char c;
			for(int iTemp = 0; iTemp < s.Length; iTemp++)
			{
				c = s[iTemp];
				if(XmlConvert.IsXmlChar(c))
					sTemp += c;
			}
			return sTemp;
		}

		public static string extractLineCharException(Exception ex, string[] sArray)
		{
			int iTemp;
			int iLine = -1;
			string sTemp = ex.Message.ToLower();
			sTemp = sTemp.Substring(0, sTemp.Length-1);
			if((iTemp = sTemp.IndexOf(", position")) > -1)
			{
				string sPos = sTemp.Substring(iTemp + 10);
				// The row is always Zero-Indexed
				if(!int.TryParse(sPos, out iTemp))
					iTemp = -1;
				else
					sTemp = sTemp.Substring(0, sTemp.IndexOf(", position"));
			}
			// row number (XML Files are 1-Indexed)
			iLine = -1;
			if((iLine = sTemp.ToLower().IndexOf("line")) > -1)
			{
				string sLineNum = sTemp.Substring(iLine+5);
				if(!int.TryParse(sLineNum, out iLine))
					iLine = -1;
			}
			string sFile = "";
			if(iLine > 0 && sArray.Length > 0)
			{
				try {sFile = sArray[iLine - 1];}
				catch
				{
					try {sFile = sanitiseString(sArray[iLine - 1]);}
					catch{}
				}
			}
			return sFile;
		}

		public static bool isUsingRegEx(string s)
		{
			if(s == null || s.Length == 0)
				return false;
			int iTemp = 0;
			foreach (string sRegExChar in sRegExSpecialCharacters)
			{
				if (s.Contains(sRegExChar))
					iTemp++;
			}
			return iTemp >= 2;
		}

		public static string makeFileSystemSafe(string s)
		{
			char c;
			char[] arrInvalid = System.IO.Path.GetInvalidPathChars();
			for (int i = 0; i < arrInvalid.Length; i++)
			{
				c = arrInvalid[i];
				s = s.Replace(c, '_');
			}
			return s.Replace(':', '_');
		}

		static int iGlobalCount = 1;
		public static void resetIncrementNumber()
		{
			iGlobalCount = 1;
		}
		/// <summary>
		/// One extra argument resets the shared counter first. The number is padded to three
		/// digits, so "Run" right after a reset gives "Run_001", then "Run_002".
		/// </summary>
		public static string incrementNumberAtEndOfString(string sOriginalName, params int[] iCountFrom)
		{
			if(iCountFrom != null && iCountFrom.Length == 1)
				iGlobalCount = iCountFrom[0];
			return sOriginalName + "_" + string.Format("{0:D3}",iGlobalCount++);
		}

		/// <summary>
		/// Cuts from the front at each separator: text before a separator is always kept, and the
		/// separator itself only when bPreserveSplitByInArray is set. "a,b" on "," gives {"a","b"},
		/// or {"a",",","b"} when preserving. Null, empty or separator-free input returns a
		/// one-element array.
		/// </summary>
		public static string[] stringSplit(string sToSplit, string sSplitBy, bool bPreserveSplitByInArray = false)
		{
			if(sToSplit == null ||
			   sToSplit == "" ||
			   string.IsNullOrEmpty(sSplitBy) ||
			   !sToSplit.Contains(sSplitBy))
				return new string[] {sToSplit};

			List<string> l = new List<string>();

			int iPos = 0;

			int iLen = sSplitBy.Length;
			while((iPos = sToSplit.IndexOf(sSplitBy)) > -1)
			{
				string sTemp = "";
				if(iPos == 0)
					sTemp = sToSplit.Substring(iPos, iLen);
				else
					sTemp = sToSplit.Substring(0, iPos);

				if(sTemp != "")
				{
					if((iPos == 0 && bPreserveSplitByInArray) || iPos > 0)
						l.Add(sTemp);
					
					if(sToSplit.Length > sTemp.Length)
						sToSplit = sToSplit.Substring(sTemp.Length);
					else
						sToSplit = "";
				}
			}
			if(sToSplit != "")
				l.Add(sToSplit);
			return l.ToArray();
		}
		/// <summary>
		/// Restarting one character past each hit counts overlapping matches, so "aaa" holds "aa"
		/// twice. Any exception, such as from null input, gives 0.
		/// </summary>
		public static int countInstancesOfStringInString(string sComplete, string sInstance)
		{
			int iCount = 0;
			int iPosition = 0;
			try
			{
				while ((iPosition = sComplete.IndexOf(sInstance, iPosition)) != -1)
				{
					iPosition++;
					iCount++;
				}
			}
			catch
			{
				iCount = 0;
			}
			return iCount;
		}

		#endregion
	}
}
