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
using System.Text.RegularExpressions;
using System.ComponentModel.DataAnnotations;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Search criteria for fields with a fixed table of values.
    /// </summary>
    [Serializable]
    public class SearchTableField : SearchField, ISearchFieldNoValue<SearchTableItemCondition>
    {
        public SearchTableField(string id, string label)
            : base(id, label)
        {
            this.Conditions = new List<SearchTableItemCondition>();
            this.CurrentSelection = "";
            this.SelectionList = new MultipleSelectList();
        }

        public SearchTableField()
        {
            this.Conditions = new List<SearchTableItemCondition>();
            this.CurrentSelection = "";
            this.SelectionList = new MultipleSelectList();
        }

        /// <summary>
        /// Gets or sets the conditions.
        /// </summary>
        /// <value>The conditions.</value>
        public List<SearchTableItemCondition> Conditions { get; set; }

        /// <summary>
        /// Gets or sets the no value.
        /// </summary>
        /// <value>The no value.</value>
        public bool NoValue { get; set; }
        public string CurrentSelection { get; set; }
        public MultipleSelectList SelectionList { get; set; }

        public string LabelMustMatchAll { get; set; }
        public string LabelMatchAny { get; set; }
        
        [AllowHtml]
        public string SelectedConditions { get; set; } 

        /// <summary>
        /// Loads the conditions by the extracting the list of items from the value set.
        /// </summary>
        /// <param name="vs">The value set from the search string.</param>
        /// <param name="CurrentField">The field whose items can be selected.</param>        
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        /// <param name="mda">The data access used to read the email type setup.</param>
        internal void LoadConditions(ValueSet vs, MaxField CurrentField, StrResourceMgr strResMgr, ValrariaDataAccess mda)
        {
            // Without a definition there are no items to list, so nothing is loaded at all, not
            // even the labels.
            if (CurrentField == null || CurrentField.Definition == null)
            {
                return;
            }

            LabelMustMatchAll = strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ALL_MOBILE", true);
            LabelMatchAny = strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ANY_MOBILE", true);            

            // This must run before the items are added. It also adds the "no value" entry first in
            // the list.
            HashSet<string> selected = LoadSelectionsFromValueSet(vs);

            OptionList tableItemOptions = CurrentField.Definition.Items;

            // email type table in UDF wont contain ItemFlag1, where as normal static list will contain all items...
            if (CurrentField.Definition.TypeId == 60057)
            {
                // Only email-type items whose setup flag is set are kept.
                tableItemOptions = this.FilterEmailTypeOptions(tableItemOptions, mda);
            }

            foreach (Option item in tableItemOptions)
            {
                Conditions.Add(new SearchTableItemCondition
                {
                    Key = item.FieldValue,
                    DisplayValue = item.DisplayValue,
                    Selected = selected.Contains(item.FieldValue),
                    SortValue = item.AlternateSortValue,
                    Hidden = item.Inactive
                });
            }
            SortTableConditions();
            SetSelection();
        }

        // filter all active items: ItemFlag1 always == activeValue
        private OptionList FilterEmailTypeOptions(OptionList tableItemOptions, ValrariaDataAccess mda)
        {
            HashSet<string> hs = new HashSet<string>();
            // A failed setup read leaves the set empty, so no email types are offered.
            try
            {
                UdfSetupTable table = (UdfSetupTable)mda.UdfAccess.ReadEmailTypeUdfSetup();
                foreach (UdfSetupTableItem item in table.Items)
                {
                    if (item.ItemFlag1.Value)
                    {
                        if (!hs.Contains(item.CodeIdValue.ToString()))
                        {
                            hs.Add(item.CodeIdValue.ToString());
                        }
                    }
                }
            }
            catch { }

            OptionList list = new OptionList();
            foreach (Option option in tableItemOptions)
            {
                if (hs.Contains(option.FieldValue))
                {
                    list.Add(option);
                }
            }
            return list;
        }

        /// <summary>
        /// Loads the user defined table items.
        /// </summary>
        /// <param name="vs">The value set to parse.</param>
        /// <param name="availableItems">The available items.</param>
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        /// <param name="skipSort">if set to <c>true</c> [skip sort].</param>
        internal void LoadConditions(ValueSet vs, List<SearchTableItemCondition> availableItems, StrResourceMgr strResMgr, bool skipSort = false)
        {
            HashSet<string> selected = LoadSelectionsFromValueSet(vs);

            foreach (SearchTableItemCondition test in availableItems)
            {
                // The caller's item objects are changed and added directly, not copied.
                test.Selected = selected.Contains(test.Key);
                test.SortValue = test.DisplayValue;
                Conditions.Add(test);
            }
            if (!skipSort)
            {
                SortTableConditions();
            }
            SetSelection();
            
            LabelMustMatchAll = strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ALL_MOBILE", true);
            LabelMatchAny = strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_MATCH_ANY_MOBILE", true);
                        
        }

        protected HashSet<string> LoadSelectionsFromValueSet(ValueSet vs)
        {
            
            SetConditionSign(vs.IsEqual);
            
            this.MatchAll = vs.DoMatchAll;
            HashSet<string> hashSelected = new HashSet<string>();

            
            SelectedConditions = "";
            bool hasNoValue = false;
            foreach (ValueRange range in vs.Values)
            {
                // The "|" inside a key becomes ":" so that "|" can separate keys in
                // SelectedConditions. SetValues turns it back for Rating.
                string from = range.NonQuotedTo.Replace("|", ":");

                hashSelected.Add(from);
                // Trailing "|" is expected. SetValues drops empty parts when splitting.
                SelectedConditions += from + "|";

                if (range.NonQuotedTo == MxSearchString.NoValueAssignedCode)
                {
                    hasNoValue = true;
                }
            }
            // "No value" is always offered and has an empty sort value, so it sorts first under
            // the default comparison.
            Conditions.Add(new SearchTableItemCondition
            {
                Key = MxSearchString.NoValueAssignedCode,
                DisplayValue = MxSearchString.NoValueAssignedValue,
                Selected = hasNoValue,
                SortValue = "",
                Hidden = false
            });
            return hashSelected;
        }

        protected void SortTableConditions()
        {
            
            Conditions.Sort(TableItemComparison);
        }

        protected void SetSelection()
        {
            String strSelectedName = "";
            String strCurrentSelection = "<none>";
            SelectionList = new MultipleSelectList();
            SelectionList.fieldID = EscapedId; // used to set id values in dom
            SelectionList.Items = new List<MultiSelectItem>();
            foreach (SearchTableItemCondition condition in Conditions)
            {
                if (condition.Selected)
                {
                    strCurrentSelection = "";
                    strSelectedName += condition.DisplayValue + ", ";
                }

                SelectionList.Items.Add(new MultiSelectItem{Value= condition.Key, DisplayName=condition.DisplayValue, Selected=condition.Selected, Hidden=condition.Hidden });
            } 
            // Trimming leaves a trailing ",", which the regex then removes.
            CurrentSelection = strCurrentSelection + Regex.Replace(strSelectedName.Trim(), ",$", "");
            
        }

        /// <summary>
        /// Sets the values the default implementation can set basic values.
        /// </summary>
        /// <param name="vs">The value set.</param>        
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
         
            // SelectedConditions is populated as client side javascript via hidden dom element #hidden_conditionText
            // parsed back into list of string
            List<string> selected_values = (SelectedConditions ?? "").Split('|').ToList();

            // HACK HACK HACK - value is intentionalled encoded, there is some conversion that occurs when passed to javascript or something
            // remedying here
            List<string> value_list = new List<string>();
            foreach (String selected_value in selected_values)
            {
                if (selected_value.Length > 0)
                {
                    // "&amp;" is replaced first and then the text is fully HTML-decoded, so doubly
                    // encoded ampersands also match.
                    string decoded_value = HttpContext.Current.Server.HtmlDecode(selected_value.Replace("&amp;","&"));
                   
                    value_list.Add(decoded_value);
                }
            }
            // END HACK HACK HACK

            vs.Values = new ArrayList();
            vs.DoMatchAll = this.MatchAll;

            foreach (SearchTableItemCondition condition in Conditions)
            {
                // Keys are decoded the same way as the submitted values, so the two compare equal.
                string cond = HttpContext.Current.Server.HtmlDecode(condition.Key.Replace("&amp;", "&"));
                if (value_list.Contains(cond))                
                {
                    if (condition.Key.Replace("&amp;","&") == MxSearchString.NoValueAssignedCode)
                    {
                        vs.Values.Add(new ValueRange(MxSearchString.NoValueAssignedValue, MxSearchString.NoValueAssignedCode));
                    }
                    else
                    {
                        if (vs.FieldCode == "Rating")
                        {
                            // Rating keys are stored with "|", which was swapped for ":" when
                            // loading.
                            cond = cond.Replace(":", "|");
                        }

                        vs.Values.Add(new ValueRange(condition.DisplayValue, cond));
                    }
                }
            }

            // An empty selection is rejected. At least one item, possibly "no value", must be
            // chosen.
            if (vs.Values.Count == 0)
                ValidationError(strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_ERROR_AT_LEAST_ONE", true));
        }

        /// <summary>
        /// Gets the table item comparison mechanism.
        /// </summary>
        /// <value>The table item comparison.</value>
        public virtual Comparison<SearchTableItemCondition> TableItemComparison
        {
            get
            {
                return delegate(SearchTableItemCondition item1, SearchTableItemCondition item2)
                {
                    return String.Compare(item1.SortValue, item2.SortValue);
                };
            }
        }
    }    
}
