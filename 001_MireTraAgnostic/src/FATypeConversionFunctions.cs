using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

namespace MireTra.Agnostic
{
	/// <summary>
	/// Static helpers for converting between text, numbers, booleans and enum members.
	/// </summary>
	public class FATypeConversionFunctions
	{
		static string[] sSpecialCharacters = null;
		static string[] sSpecialReplacements = null;
		/// <summary>
		/// Both tables are filled once, on first use. Entry i of one table is replaced by entry i
		/// of the other, so the two arrays must stay the same length.
		/// </summary>
		private static void populateSpecialCharacter()
		{
			if(sSpecialCharacters == null)
			{
				sSpecialCharacters = 
					new string[]	{	"~~FS~~",
					};
				sSpecialReplacements = 
					new string[]	{"\\"
					};
			}
		}
		public static string[] getSpecialCharacters()
		{
			populateSpecialCharacter();
			return sSpecialCharacters;
		}
		/// <summary>
		/// An out-of-range index yields "" rather than throwing.
		/// </summary>
		public static string getSpecialReplacement(int i)
		{
			populateSpecialCharacter();
			if(i < sSpecialReplacements.Length && i > -1)
				return sSpecialReplacements[i];
			return "";
		}
		public static string replaceSpecialCharacters(string s)
		{
			int iPos = 0;

			// iPos advances for every token, matched or not, so it stays paired with the
			// replacement at the same index. A null s throws.
			foreach (string sChar in getSpecialCharacters())
			{
				if(s.Contains(sChar) || s == sChar)
					s = s.Replace(sChar, sSpecialReplacements[iPos]);
				iPos++;
			}
			return s;
		}
		/// <summary>
		/// Relies on getAllEnumValues returning values in ascending order. Returns -1 when nothing
		/// is found.
		/// </summary>
		public static int getMinEnumValue(Type e)
		{
			int[] iArr = getAllEnumValues(e);
			if(iArr.Length > 0)
				return iArr[0];
			return -1;
		}
		public static int getMaxEnumValue(Type e)
		{
			int[] iArr = getAllEnumValues(e);
			if(iArr.Length > 0)
				return iArr[iArr.Length - 1];
			return -1;
		}
		/// <summary>
		/// Probes integers upward from -1, so results come out ascending. The miss counter is
		/// reset on every hit, so the scan ends after three undefined values in a row.
		/// </summary>
		public static int[] getAllEnumValues(Type e)
		{
			// To deal with the non-sequential nature of enum values
			List<int> iListVals = new List<int>();
			// Primary values
			int iTemp = -1;
			// Fail safe
			int iConsecutiveFails = 0;

			while(iConsecutiveFails < 3)
			{
				if(Enum.IsDefined(e, iTemp))
				{
					iListVals.Add(iTemp);
					iConsecutiveFails = 0;
				}
				else
				{
					iConsecutiveFails++;
				}
				iTemp++;
			}
			return iListVals.ToArray();
		}

		public static string[] getAllEnumNames(Type e)
		{
			// To deal with the non-sequential nature of enum values
			List<string> iListVals = new List<string>();
			// Primary values
			int iTemp = -1;
			// Fail safe
			int iConsecutiveFails = 0;

			while(iConsecutiveFails < 3)
			{
				if(Enum.IsDefined(e, iTemp))
				{
					iListVals.Add(Enum.GetName(e, iTemp));
					iConsecutiveFails = 0;
				}
				else
				{
					iConsecutiveFails++;
				}
				iTemp++;
			}
			return iListVals.ToArray();
		}

		public static string[] convertIntArrayToStringArray(int[] a)
		{
			return Array.ConvertAll<int, string>(a, new Converter<int, string>(intToString));
		}

		private static string intToString(int v)
		{
			return v.ToString();
		}

		/// <summary>
		/// Returns member names, not numbers.
		/// </summary>
		public static string[] getAllEnumValues(Enum en)
		{
			return getAllEnumNames(en.GetType());
		}

		public static Stream stringToStream(string s)
		{
			// Encoding.Default is the machine's ANSI code page, so the bytes depend on system
			// settings.
			MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(s));
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}

		public static Stream stringToStreamASCII(string s)
		{
			MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(s));
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}

		public static bool typesMatch(Type a, Type b)
		{
			if(a == null && b == null)
				return true;
			if(a == null || b == null)
				return false;
			// Comparing FullName makes same-named types from different assemblies match.
			return a.FullName == b.FullName;
		}

		public static bool stringToBool(string s, bool bDefault)
		{
			// Only null falls back to bDefault. Any other unrecognised text, such as "no" or
			// "maybe", gives false.
			if(s != null)
			{
				s = s.ToLower().Trim();
				bDefault = (s == "true" || s == "t" || s == "yes" || s == "y" || s == "1");
			}
			return bDefault;
		}

		public static bool stringToBool(string s)
		{
			return stringToBool(s, false);
		}

		public static string boolToString(bool b)
		{
			return b.ToString();
		}

		public static string enumValueNameToString(Enum e)
		{
			return Enum.GetName(e.GetType(), e);
		}

		/// <summary>
		/// Converts the name of the enum value into the value itself.
		/// For example: "Priority" becomes UserNotificationType.Priority
		/// </summary>
		/// <param name="eString"></param>
		/// <param name="eType"></param>
		/// <returns></returns>
		public static Enum stringValueToEnum(string eString, Type eType)
		{
			// The match ignores case. An unknown name or a null eString throws.
			Enum e = (Enum)Enum.Parse(eType, eString, true);
			return e;
		}
	}

}
