/*
 * Wraps an FAFingerPrint so its pattern text can be exported and imported encrypted with the
 * inherited salt, and compared against an encrypted print. The two constructors differ only in how
 * the fingerprint object is built.
 */
using MireTra.Agnostic.Security;
using System.Security;


#pragma warning disable CS1591 

namespace MireTra.Agnostic.Licensing{
	internal class FAReadableLicence : FAEncryptionSalter{
		
		FAFingerPrint fPrint;
		public FAReadableLicence(SecureString sSharedSalt) : base(sSharedSalt){
			fPrint = new FAFingerPrint(new FAPatternOrigin[]{ });
		}

		public FAReadableLicence(SecureString sSharedSalt, bool bNoPrints) : base(sSharedSalt)
		{
			fPrint = new FAFingerPrint(false);
		}

		public string exportDetails(){
			string s = getPrints();
			s = FASecurityFunctions.encryptStringWithPassword(s, getSalt());
			return s;
		}
		public void importDetails(string s){
			s = FASecurityFunctions.decryptStringWithPassword(s, getSalt());
			fPrint.import(s);
		}
        /// <summary>
        /// Refreshes the local fingerprint first so the comparison uses current values. It then
        /// decrypts the incoming print with the salt and returns patternDiff's integer unchanged.
        /// </summary>
        public int isMatch(string sPrint){
			refresh();
			sPrint = FASecurityFunctions.decryptStringWithPassword(sPrint, getSalt());
			return fPrint.patternDiff(sPrint);
		}
		public string[] getPrintsAsArray(){
			return fPrint.exportDetailsArray();
		}
		public string getPrints(){
			return fPrint.exportDetails();
		}
		public void refresh(){
			fPrint.refresh(new FAPatternOrigin[]{});
		}

	}
}
