/*
 * Exposes application settings as static members that read the web.config appSettings section on
 * every access and fall back to a default when a key is absent, while the two storage paths are
 * fixed constants.
 */
using System;

namespace drabeZo.Helpers
{
    public class Settings
    {
        private static string GetValue(string key)
        {
            return GetValue(key, "");
        }
        
        /// <summary>
        /// A key that is present with an empty value returns that empty string, not the default,
        /// because only null triggers the fallback.
        /// </summary>
        private static string GetValue(string key, string defaultValue)
        {
            return System.Web.Configuration.WebConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        public static string EmailFrom { get { return GetValue("EmailFrom", "dontreply@mail.example"); } }
        public static string WebsiteUrlHttp { get { return WebsiteUrl.Replace("https", "http"); } }
        public static string WebsiteUrl { get { return GetValue("WebsiteUrl"); } }
        public static string LibraryPathRelative { get { return "~/App_Data/Library"; } }
        public static string AttachmentsPathRelative { get { return "~/App_Data/Attachments"; } }
        /// <summary>
        /// Appends the id straight onto the configured prefix, so a prefix of "/Ticket/Edit/" with
        /// id 42 gives "/Ticket/Edit/42".
        /// </summary>
        public static string EditTicketUrl(int TicketId) { return String.Format("{0}{1}", GetValue("EditTicketUrl"), TicketId.ToString()); }
        public static string OnLoginRedirectToUrl { get { return GetValue("OnLoginRedirectToUrl"); } }

        public static string LicenceKey { get { return GetValue("LicenceKey", ""); } }
        public static string LicensedTo { get { return GetValue("LicensedTo", ""); } }
    }
}
