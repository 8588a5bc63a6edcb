/*
 * Holds the name, code and salt strings of one licensable product as public fields set together by
 * the constructor, and displays as family then name.
 */
namespace MireTra.Agnostic.Licensing
{
    public class FALicenceProduct
    {
        public string Name = "";
        public string Family = "";
        public string Code = "";
        public string CodeASCII = "";
        public string Salt = "";
        public string SaltASCII = "";
        public string SaltSHA256 = "";

        /// <summary>
        /// The family argument comes before name, matching the order ToString prints them.
        /// </summary>
        public FALicenceProduct(string family, string name, string prodcode, string codeascii, string salt, string saltascii, string saltsha)
        {
            Name = name;
            Family = family;
            Code = prodcode;
            CodeASCII = codeascii;
            Salt = salt;
            SaltASCII = saltascii;
            SaltSHA256 = saltsha;
        }


        public override string ToString()
        {
            return Family + " " + Name;
        }
    }
}
