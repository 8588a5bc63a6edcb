/*
 * Base for licence classes that keep a shared salt and offer static helpers for sizing and
 * generating hashes.
 */
using MireTra.Agnostic.Security;
using System.Security;


#pragma warning disable CS1591 

namespace MireTra.Agnostic.Licensing
{
	//Extend encryption with initial known salt
	public class FAEncryptionSalter{
		private SecureString sSalt;
		public FAEncryptionSalter(SecureString sSharedSalt){
			setSalt(sSharedSalt);
		}
		public void setSalt(SecureString s){
			sSalt = s;
		}
		public SecureString getSalt(){
			return sSalt;
		}
		/// <summary>
		/// Counts the iMagicSize blocks needed to cover iStringSize, with at least one, adds
		/// iPaddingMult blocks and returns the length. Example with (10, 4, 1): the size drops to 6
		/// (count 2), then 2 (count 3), then -2 and stops, giving 4 * (3 + 1) = 16.
		/// </summary>
		public static int getHashPadding(int iStringSize, int iMagicSize, int iPaddingMult){
			int iPaddingSize = 1;
			while((iStringSize = iStringSize - iMagicSize) > 0){
				iPaddingSize ++;
			}
			return iMagicSize * (iPaddingSize + iPaddingMult);
		}
		public static string getHash(int iSize, int iSeed = -1){
			return FASecurityFunctions.getSemiRandomHash(iSize, iSeed);
		}
	}
}
