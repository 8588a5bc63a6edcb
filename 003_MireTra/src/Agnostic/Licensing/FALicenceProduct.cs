namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Plain data holder for one product's identity; every field is public and mutable.
    /// </summary>
    public class FALicenceProduct
    {

        /// <summary>
        /// A human readable name for the product
        /// </summary>
        public string Name = "";

        /// <summary>
        /// A human readable name for the product family
        /// </summary>
        public string Family = "";

        /// <summary>
        /// Code for the product.  This parameter is not used and should be ignored now
        /// </summary>
        public string Code = "";

        /// <summary>
        /// A unicode code for the product.  This parameter is not used and should be ignored now
        /// </summary>
        public string CodeASCII = "";

        /// <summary>
        /// A salt for the product.  This parameter is not used and should be ignored now
        /// </summary>
        public string Salt = "";

        /// <summary>
        /// A unicode salt for the product.  This parameter is not used and should be ignored now
        /// </summary>
        public string SaltASCII = "";

        /// <summary>
        /// A unicode SHA256 hash of the code for the product.  This parameter is not used and should be ignored now
        /// </summary>
        public string SaltSHA256 = "";

        /// <summary>
        /// The argument order puts family before name, unlike the field order.
        /// </summary>
        public FALicenceProduct(string family, string name, string prodcode, string codeascii, string salt, string saltascii, string saltsha)
        {
            this.Name = name;
            this.Family = family;
            this.Code = prodcode;
            this.CodeASCII = codeascii;
            this.Salt = salt;
            this.SaltASCII = saltascii;
            this.SaltSHA256 = saltsha;
        }

        public override string ToString()
        {
            // Gives "Family Name" with a single space; an empty family leaves a leading space.
            return this.Family + " " + this.Name;
        }
    }
}
