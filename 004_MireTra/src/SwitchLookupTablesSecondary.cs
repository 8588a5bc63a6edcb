/*
 * Two more static string-to-int lookups, null until some code fills them.
 */
using System.Collections.Generic;

internal class SwitchLookupTablesSecondary
{
	internal static Dictionary<string, int> firstLookup;

	internal static Dictionary<string, int> secondLookup;
}
