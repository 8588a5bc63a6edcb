/*
 * Static string-to-int lookup tables shared across the process; each stays null until assigned.
 */
using System.Collections.Generic;

internal class SwitchLookupTablesPrimary
{
	internal static Dictionary<string, int> firstLookup;

	internal static Dictionary<string, int> secondLookup;

	internal static Dictionary<string, int> thirdLookup;
}
