using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Web;
using RenvaZa;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Search criteria relating to the Valraria address book.
    /// </summary>
    [Serializable]
    public class SearchAbEntryField : SearchField
    {
        /// <summary>
        /// Gets or sets the conditions.
        /// </summary>
        /// <value>The conditions.</value>
        public List<SearchAbEntryCondition> Conditions { get; set; }

        /// <summary>
        /// Gets or sets the ab entry server url.
        /// </summary>
        /// <value>The ab entry server url.</value>
        public string AbEntryPickerParameterString { get; set; }

        /// <summary>
        /// Gets or sets the ab entry picker button string.
        /// </summary>
        /// <value>The ab entry picker button string.</value>
        public string AbEntryPickerButtonString { get; set; }

        //localization strings        
        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LabelLastName { get; set; }
        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>The name of the company.</value>
        public string LabelCompanyName { get; set; }
        /// <summary>
        /// Gets or sets the ignore leads.
        /// </summary>
        /// <value>The ignore leads.</value>
        public string LabelIgnoreLeads { get; set; }
        /// <summary>
        /// Gets or sets the button search.
        /// </summary>
        /// <value>The button search.</value>
        public string ButtonSearch { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAbEntryField" /> class.
        /// </summary>
        public SearchAbEntryField()
        {
            this.Conditions = new List<SearchAbEntryCondition>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAbEntryField" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="label">The label.</param>
        public SearchAbEntryField(string id, string label)
            : base(id, label)
        {
            this.Conditions = new List<SearchAbEntryCondition>();
        }

        /// <summary>
        /// Loads the conditions by the extracting the list of items from the value set.
        /// </summary>
        /// <param name="vs">The value set from the search string.</param>
        /// <param name="field">The related field.</param>
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        internal void LoadConditions(ValueSet vs, MaxField field, StrResourceMgr strResMgr)
        {
            // The labels are loaded every time, even when the value set is empty, so the view can
            // still render the picker.
            AbEntryPickerButtonString = strResMgr.GetString(-1, "GEN_ABOOK_SEARCH_ABOOK", true);
            LabelLastName = strResMgr.GetString(-1, "GEN_ABOOK_LAST_NAME2", true);
            LabelCompanyName = strResMgr.GetString(-1, "GEN_TXT_COMPANY", true);
            LabelIgnoreLeads = strResMgr.GetString(-1, "GEN_TXT_IGNORE_LEADS", true);
            ButtonSearch = strResMgr.GetString(-1, "GEN_TXT_SEARCH", true);

            // The sign comes from the value set in both branches, including when there are no
            // values.
            SetConditionSign(vs.IsEqual);

            if (vs.Values.Count > 0)
            {
                // The picker parameters and the conditions are replaced only when the set has
                // values. Otherwise the previous state is kept.
                AbEntryPickerParameterString = field.EntryPickerParameterString;

                this.Conditions = new List<SearchAbEntryCondition>();
                // vs.Values only contains one valuerange
                ValueRange vr = (ValueRange)vs.Values[0];
                // In this range From holds the display name and To holds the entry key.
                string displayName = vr.NonQuotedFrom;
                string abEntryKey = vr.NonQuotedTo;
                // An empty display name is how "no value assigned" is stored.
                bool noValue = displayName == string.Empty;
                Conditions.Add(new SearchAbEntryCondition { DisplayName = displayName, AbEntryKey = abEntryKey, IsNoValueSelected = noValue });
            }
        }

        /// <summary>
        /// Sets the values the default implementation can set basic values.
        /// </summary>
        /// <param name="vs">The value set.</param>        
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
            // With no conditions the value set is left untouched, including its old values.
            if (this.Conditions != null && this.Conditions.Count > 0)
            {
                // Only the first condition is written back, so at most one range is produced.
                vs.Values = new ArrayList();
                SearchAbEntryCondition cond = this.Conditions[0];

                if (!cond.IsNoValueSelected)
                {
                    // The display name is looked up again from the key instead of using the one
                    // loaded earlier, so it reflects the current entry name.
                    string displayName = MaxData.getEntryName(new ValrariaDataAccess(), cond.AbEntryKey);

                    ValueRange vr = new ValueRange(displayName, cond.AbEntryKey);
                    vs.Values.Add(vr);
                }
                else
                {
                    // An empty From and To is written for "no value", which LoadConditions reads
                    // back as IsNoValueSelected.
                    ValueRange vr = new ValueRange(string.Empty, string.Empty);
                    vs.Values.Add(vr);
                }
            }
        }
    }
        
}
