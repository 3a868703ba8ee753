/*
 * Wraps one RSACryptoServiceProvider per instance; encrypt, decrypt and verify each load a key
 * from XML first, replacing whatever key the provider held. Text is converted with ASCII and
 * ciphertext travels as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace obriLix.bravaNix.cyteVel
{
	public class RSA
	{
		RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

		public struct Keys
		{
			public string Public;
			public string PublicAndPrivate;
		}

		/// <summary>
		/// Exports the provider's current key pair, which is freshly generated unless a key was
		/// loaded; after a public-only key is loaded, the private export throws
		/// CryptographicException.
		/// </summary>
		public Keys GenerateKeys()
		{
			Keys t = new Keys();
			t.Public = rsa.ToXmlString(false);
			t.PublicAndPrivate = rsa.ToXmlString(true);
			return t;
		}

		public string Encrypt(string PublicKey, string s)
		{
			rsa.FromXmlString(PublicKey);
			// false selects PKCS#1 v1.5 padding, which Decrypt must match.
			byte[] plainTextBytes = rsa.Encrypt(ASCIIEncoding.ASCII.GetBytes(s), false);
			return System.Convert.ToBase64String(plainTextBytes);
		}

		public string Decrypt(string PrivateKey, string s)
		{
			rsa.FromXmlString(PrivateKey);
			byte[] plainTextBytes = rsa.Decrypt(System.Convert.FromBase64String(s), false);
			return ASCIIEncoding.ASCII.GetString(plainTextBytes);
		}

        /// <summary>
        /// Any failure, including bad Base64, returns false instead of throwing.
        /// </summary>
        public bool VerifyData(string publicKey, string data, string signature_base64string)
        {
            try
            {
                return VerifyData(publicKey, ASCIIEncoding.ASCII.GetBytes(data), System.Convert.FromBase64String(signature_base64string));
            }
            catch
            {
                return false;
            }
        }

        public bool VerifyData(string publicKey, byte[] data, byte[] signature)
        {
            rsa.FromXmlString(publicKey);
            // The signature must have been made over a SHA1 hash of the same bytes.
            bool toreturn = rsa.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
            return toreturn;
        }
    }


}
