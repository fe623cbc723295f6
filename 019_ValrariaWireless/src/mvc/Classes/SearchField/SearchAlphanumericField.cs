using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Search criteria for normal text based fields.
    /// </summary>
    [Serializable]
    public class SearchAlphanumericField : SearchField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAlphanumericField" /> class.
        /// </summary>
        public SearchAlphanumericField()
        {
            this.Conditions = new List<SearchAlphanumericCondition>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchAlphanumericField" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="label">The label.</param>
        public SearchAlphanumericField(string id, string label)
            : base(id, label)
        {
            this.Conditions = new List<SearchAlphanumericCondition>();
        }

        /// <summary>
        /// This hides the base Conditions. Code that uses the base type sees the base list, not
        /// this one.
        /// </summary>
        public List<SearchAlphanumericCondition> Conditions { get; set; }

        /// <summary>
        /// Gets or sets the prompt value.
        /// </summary>
        /// <value>The prompt value.</value>
        public string PromptValue { get; set; }

        /// <summary>
        /// Loads the conditions by the extracting the list of items from the value set.
        /// </summary>
        /// <param name="vs">The value set from the search string.</param>
        internal void LoadConditions(ValueSet vs)
        {
            // Conditions is added to without being cleared. Loading twice into the same instance
            // would duplicate entries.
            SetConditionSign(vs.IsEqual);            
            foreach (ValueRange vr in vs.Values)
            {
                string valFrom = vr.NonQuotedFrom;
                string valTo = vr.NonQuotedTo;
                bool noValue = valFrom == MxSearchString.NoValueAssignedValue;
                if (noValue)
                {
                    // For "no value" both ends are blanked so the range is not displayed as text.
                    valFrom = "";
                    valTo = "";
                }
                Conditions.Add(new SearchAlphanumericCondition()
                {
                    IsSingleValue = !vr.IsToSet() || valFrom == valTo || valTo.Trim() == string.Empty
                        ? true : noValue,
                    ValueFrom = valFrom,
                    ValueTo = valTo,
                    IsNoValueSelected = noValue
                });
            }

            // The prompt is editable only for exactly one single-value condition. Anything else
            // shows a read-only summary.
            PromptEnabled = (Conditions.Count == 1 && Conditions[0].IsSingleValue);
            if (PromptEnabled)
            {
                PromptValue = Conditions[0].ValueFrom;
            }
            else
            {
                if (Conditions.Count > 0)
                {
                    PromptValue = "";
                    for (int i = 0; i < Conditions.Count; i++)
                    {
                        SearchAlphanumericCondition search_condition = Conditions[i];
                        if (search_condition.IsNoValueSelected)
                        {
                            PromptValue += MxSearchString.NoValueAssignedValue;
                        }
                        else
                        {
                            // For example, ranges a..c and x with match-any give "\"a\"...\"c\" or
                            // \"x\"".
                            PromptValue += ("\"" + search_condition.ValueFrom + "\"");
                            if (search_condition.ValueTo != string.Empty)
                            {
                                PromptValue += ("...\"" + search_condition.ValueTo + "\"");
                            }
                        }
                        if (i < Conditions.Count - 1)
                        {
                            PromptValue += vs.DoMatchAll ? " and " : " or ";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the values the default implementation can set basic values.
        /// </summary>
        /// <param name="vs">The value set.</param>        
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
            // When the prompt is disabled the value set is kept as loaded, so the read-only
            // summary text is never written back.
            if (this.PromptEnabled)
            {
                vs.Values = new ArrayList();
                if (Conditions != null && Conditions.Count > 0 && Conditions[0].IsNoValueSelected)
                {
                    // "No value" is written as the shared display/code pair rather than an empty
                    // range.
                    ValueRange vr = new ValueRange(MxSearchString.NoValueAssignedValue, MxSearchString.NoValueAssignedCode);
                    vs.Values.Add(vr);
                }
                else
                {
                    if (this.PromptValue != null)
                    {
                        ValueRange vr = new ValueRange(this.PromptValue, string.Empty);
                        vs.Values.Add(vr);
                    }
                    else if (Conditions.Count == 1)
                    {
                        ValueRange vr = new ValueRange(string.Empty, string.Empty);
                        vs.Values.Add(vr);
                    }
                }
            }
        }
    }
    
}
