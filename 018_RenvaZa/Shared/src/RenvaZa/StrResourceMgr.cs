using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Web;
using Valraria.Data;

namespace RenvaZa
{
    /// <summary>
    /// The user-interface strings of a portal site, kept in the session: a string is looked up by its key among the
    /// address book's customised strings for the site's module, then in the module's resources, then in the strings
    /// the portal sites share. The integer id callers pass names an entry of a string table that is not part of
    /// these sites; the key is what is looked up.
    /// </summary>
    public class StrResourceMgr
    {
        private readonly CustomizationModuleType module;
        private readonly ResourceManager portalShared;
        private readonly ResourceManager moduleResources;
        private Dictionary<string, string> customized = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public StrResourceMgr(CustomizationModuleType module, ResourceManager portalShared, ResourceManager moduleResources, HttpContext context)
        {
            this.module = module;
            this.portalShared = portalShared;
            this.moduleResources = moduleResources;
        }

        public string GetString(string key)
        {
            return GetString(-1, key, false);
        }

        public string GetString(string key, bool htmlEncode)
        {
            return GetString(-1, key, htmlEncode);
        }

        public string GetString(int id, string key)
        {
            return GetString(id, key, false);
        }

        /// <summary>The string of <paramref name="key"/>, HTML-encoded when <paramref name="htmlEncode"/> is set;
        /// the key itself when no resource holds it.</summary>
        public string GetString(int id, string key, bool htmlEncode)
        {
            string text = Lookup(key) ?? key;
            return htmlEncode ? HttpUtility.HtmlEncode(text) : text;
        }

        /// <summary>The string as the label of a field: encoded and followed by a colon.</summary>
        public string GetFieldLabel(int id, string key)
        {
            return GetString(id, key, true) + ":";
        }

        /// <summary>Loads the address book's customised strings of this site's module (the customisation linked
        /// to the signed-in user, or the shared one).</summary>
        public void InitAddressBookCustomizedStrings(AddressBookMaster abMaster, string loginString)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            CustomizationAccess access = abMaster.CreateCustomizationAccess(loginString);
            foreach (Customization customization in access.ReadCustomizationList())
            {
                foreach (CustomizationString s in access.ReadCustomizationStrList(customization.CustomizationId, module.ToString()))
                {
                    if (!string.IsNullOrEmpty(s.ResourceId) && !string.IsNullOrEmpty(s.Value))
                        strings[s.ResourceId] = s.Value;
                }
            }
            customized = strings;
        }

        private string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            string text;
            if (customized.TryGetValue(key, out text))
                return text;
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            text = moduleResources == null ? null : moduleResources.GetString(key, culture);
            if (text == null && portalShared != null)
                text = portalShared.GetString(key, culture);
            return text;
        }
    }
}
