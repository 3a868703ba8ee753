/*
 * Checks three things. A licence stays on the free tier unless its key is a signature made with
 * the private half of the embedded public key. The RSA helper round-trips encryption and checks
 * signatures. Settings returns values from the test configuration. The shared Sign helper makes
 * the base64 SHA-1 signatures that both the licence test and the RSA test feed back in.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using drabeZo.Helpers;
using obriLix.Business.Website;
using Xunit;

namespace obriLix.Tests
{
    public class LicenceAndSettingsTests
    {
        /// <summary>
        /// Loads an XML key pair and signs the ASCII bytes of the data. Any non-ASCII character is
        /// hashed as '?', so signed text must be plain ASCII to verify against the same string.
        /// </summary>
        private static string Sign(string privateKey, string data)
        {
            using (var provider = new RSACryptoServiceProvider())
            {
                provider.FromXmlString(privateKey);
                return Convert.ToBase64String(provider.SignData(Encoding.ASCII.GetBytes(data), new SHA1CryptoServiceProvider()));
            }
        }

        [Fact]
        public void The_licence_stays_free_unless_the_embedded_public_key_verifies_the_key()
        {
            // With no key, the licence reports the free tier, an empty licensee and a limit of 10
            // free users.
            var licence = new Licence();
            Assert.True(licence.IsFree);
            Assert.False(licence.IsStandard);
            Assert.Equal("", licence.LicensedTo);
            Assert.Equal(10, licence.FreeUsersLimit);

            // The freshly generated pair differs from the embedded key, so even a well-formed
            // signature over the same licensee name must leave the licence free.
            var otherKeys = new bravaNix.cyteVel.RSA().GenerateKeys();
            var signedByAnother = new Licence(Sign(otherKeys.PublicAndPrivate, "Test Company"), "Test Company");
            Assert.True(signedByAnother.IsFree);
            Assert.Equal("", signedByAnother.LicensedTo);
        }

        [Fact]
        public void RSA_encrypts_decrypts_and_verifies_signatures()
        {
            var keys = new bravaNix.cyteVel.RSA().GenerateKeys();
            string secret = new bravaNix.cyteVel.RSA().Encrypt(keys.Public, "the plan");
            Assert.NotEqual("the plan", secret);
            Assert.Equal("the plan", new bravaNix.cyteVel.RSA().Decrypt(keys.PublicAndPrivate, secret));

            string signature = Sign(keys.PublicAndPrivate, "Test Company");
            var rsa = new bravaNix.cyteVel.RSA();
            Assert.True(rsa.VerifyData(keys.Public, "Test Company", signature));
            Assert.False(rsa.VerifyData(keys.Public, "Other Company", signature));
            // A signature that is not base64 yields false here rather than an exception.
            Assert.False(rsa.VerifyData(keys.Public, "Test Company", "not base64!"));
        }

        [Fact]
        public void Settings_come_from_the_configuration()
        {
            // These values come from the test project's configuration. EditTicketUrl builds a path
            // by appending the ticket id.
            Assert.Equal("https://obrilix.example", Settings.WebsiteUrl);
            Assert.Equal("http://obrilix.example", Settings.WebsiteUrlHttp);
            Assert.Equal("/Ticket/Edit/42", Settings.EditTicketUrl(42));
            Assert.Equal("/Home/Index", Settings.OnLoginRedirectToUrl);
            Assert.Equal("Test Company", Settings.LicensedTo);
            Assert.Equal("dontreply@mail.example", Settings.EmailFrom);
        }
    }
}
