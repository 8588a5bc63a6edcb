/*
 * Exposes one static licence call, which returns an empty string whatever is passed.
 */
namespace MireTra.Agnostic.Licensing
{
	public class FALicenceRadio
	{
		public static string renewLicence(string lic)
		{
			return "";
		}
	}
}
