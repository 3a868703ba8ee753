/*
 * Decides whether the site runs under a free or a standard licence. The constructor checks the key
 * against the licensee name using the embedded public key. A passing check makes the licence
 * Standard and records the name; any other outcome leaves the enum at its default, Free, and
 * LicensedTo empty. The free user limit is fixed at 10.
 */
using drabeZo.Helpers;
using drabeZo;
using obriLix.bravaNix.cyteVel;

namespace obriLix.Business.Website
{
    public class Licence
    {
        private enum LicenceType
        {
            Free,
            Standard
        }

        private Licence.LicenceType _licenceType;
        private int _freeUsersLimit = 10;
        /// <summary>
        /// Takes the key and licensee name from the site settings.
        /// </summary>
        public Licence()
            : this(Settings.LicenceKey, Settings.LicensedTo)
        {
        }

        private string _licensedTo = "";
        private string _publicKey = "<RSAKeyValue><Modulus>tuRqGCw0Ttd8nyfa31Ov3i2A5NghLg9I2xitVtXmzylCmes+esDhsoglndDYJHEvDIJ6QgnKcKDjMY5m2mQDje0RQukNNuzKzM0prXEoHrFPRUaTaQAXzk69YI+CK8uZ+6F+hSQIUUzZlpWI87WCx1jM3iuLDWjtX+eihJ0og90=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Field initializers run before this body, so _publicKey is already set when Verify uses
        /// it.
        /// </summary>
        public Licence(string key, string licensedTo)
        {
            Verify(key, licensedTo);
        }

        private void Verify(string key, string licensedTo)
        {
            bravaNix.cyteVel.RSA rsa = new bravaNix.cyteVel.RSA();
            if (rsa.VerifyData(_publicKey, licensedTo, key))
            {
                _licenceType = LicenceType.Standard;
                _licensedTo = licensedTo;
            }
        }

        public int FreeUsersLimit
        {
            get 
            { 
                return _freeUsersLimit;
            }
        }

        public bool IsFree
        {
            get 
            { 
                return _licenceType == LicenceType.Free;
            }
        }

        public bool IsStandard
        {
            get 
            {
                return _licenceType == LicenceType.Standard;
            }
        }

        public string LicensedTo
        {
            get
            {
                return _licensedTo;
            }
        }
    }
}
