using System;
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
    /// Search criteria relatng to yes/no type flags.
    /// </summary>
    [Serializable]
    public class SearchBooleanField : SearchTableField
    {
        public SearchBooleanField() { }

        public SearchBooleanField(string id, string label) 
            : base (id, label)
        {
        }

        /// <summary>
        /// Sets the values the default implementation can set basic values.
        /// </summary>
        /// <param name="vs">The value set.</param>
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
            // The sign and the match mode come from the current state. The values are rebuilt from
            // the checked items only.
            SetConditionSign(vs.IsEqual);
            vs.Values = new ArrayList();
            vs.DoMatchAll = this.MatchAll;
            foreach (SearchTableItemCondition condition in Conditions)
            {
                if (condition.Selected == true)
                {
                    // Keys are HTML-decoded before saving because they may be HTML-encoded when
                    // held in the form.
                    vs.Values.Add(new ValueRange(condition.DisplayValue, HttpContext.Current.Server.HtmlDecode(condition.Key)));
                }
            }
        }

        /// <summary>
        /// Gets the table item comparison mechanism.
        /// </summary>
        /// <value>The table item comparison.</value>
        public override Comparison<SearchTableItemCondition> TableItemComparison
        {
            // Sorts by key instead of sort value, so the yes/no items appear in key order.
            get
            {
                return delegate(SearchTableItemCondition item1, SearchTableItemCondition item2)
                {
                    return String.Compare(item1.Key, item2.Key);
                };
            }
        }
    }    
}
