/*
 * Holds a numeric search prompt with from and to bounds. LoadConditions turns each stored
 * ValueRange into a condition of doubles. It enables the editable prompt only when there is
 * exactly one condition; otherwise it packs a text summary of all conditions, joined by and/or
 * labels, into PromptValueFrom. SetValues acts only when the prompt is enabled: it rebuilds
 * vs.Values from the no-value flag or the prompt text, then checks that both bounds parse and that
 * from is not above to.
 */
using RenvaZa;
using Valraria.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Doubles parsed from the stored text; missing bounds and the no-value marker are stored as
    /// zero.
    /// </summary>
    [Serializable]
    public class SearchNumericCondition : SearchRangeCondition
    {
        public double ValueFrom { get; set; }
        public double ValueTo { get; set; }
    }
    
    [Serializable]
    public class SearchNumericField : SearchField
    {
		public SearchNumericField()
		{
			Conditions = new List<SearchNumericCondition>();
		}
		
        public SearchNumericField(string id, string label): base(id, label)
        {
            Conditions = new List<SearchNumericCondition>();
        }

        public List<SearchNumericCondition> Conditions { get; set; }

        //values for search fields
        public string PromptValueFrom { get; set; }
        public string PromptValueTo { get; set; }
        public string LabelFrom { get; set; }
        public string LabelTo { get; set; }

        internal void LoadConditions(ValueSet vs, StrResourceMgr strResMgr)
        {
            SetConditionSign(vs.IsEqual);
    
            foreach (ValueRange vr in vs.Values)
            {
                // Empty bound text becomes "0" so that it converts; for example, from "5" and to
                // "" give 5 and 0.
                string valueFrom = vr.NonQuotedFrom.Length > 0 ? vr.NonQuotedFrom : "0";
                string valueTo = vr.NonQuotedTo.Length > 0 ? vr.NonQuotedTo : "0";
                bool isNoValueSelected = false;
                if (valueFrom == MxSearchString.NoValueAssignedValue)
                {
                    valueFrom = "0";
                    valueTo = "0";
                    isNoValueSelected = true;
                }
                
                // This compares text, so "5" and "5.0" count as different values.
                bool flagSingleValue = !vr.IsToSet() || valueFrom == valueTo;

                SearchNumericCondition condition = new SearchNumericCondition()
                {
                    IsSingleValue = flagSingleValue,
                    ValueFrom = Convert.ToDouble(valueFrom),
                    ValueTo = Convert.ToDouble(valueTo),
                    IsNoValueSelected = isNoValueSelected
                };
                Conditions.Add(condition);
            }

            PromptEnabled = Conditions.Count == 1;

            PromptValueFrom = Conditions[0].ValueFrom.ToString();
            PromptValueTo = Conditions[0].ValueTo.ToString(); 

            LabelFrom = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_FROM", true);
            LabelTo = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_TO", true);

            // Example: conditions 1..5 and 10 with DoMatchAll false give "1...5 <or label> 10";
            // "..." appears only when ValueTo differs from ValueFrom.
            if (!PromptEnabled && Conditions.Count > 0)
            {
               // create on list from conditions
               PromptValueFrom = "";
               for (int i = 0; i < Conditions.Count; i++)
               {
                   SearchNumericCondition c = Conditions[i];
                   if (c.IsNoValueSelected)
                   {
                       PromptValueFrom += MxSearchString.NoValueAssignedValue;
                   }
                   else
                   {
                       PromptValueFrom += c.ValueFrom;
                       if (c.ValueTo != c.ValueFrom)
                       {
                           PromptValueFrom += "..." + c.ValueTo;
                       }
                   }
                   if (i < Conditions.Count - 1)
                   {
                       PromptValueFrom += " ";
                       PromptValueFrom += (vs.DoMatchAll ? strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_CONDITION_AND", true) : strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_CONDITION_OR", true));
                       PromptValueFrom += " ";
                   }
               }
           }
        }

		/// <summary>
		/// When the prompt is disabled, vs is left unchanged.
		/// </summary>
		public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
		{
			if (PromptEnabled) 
			{
				vs.Values = new ArrayList();
				// A no-value condition takes precedence over any prompt text and stores the marker
				// value and code pair.
				if (Conditions != null && Conditions.Count > 0 && Conditions[0].IsNoValueSelected)
				{
					ValueRange vrLocal = new ValueRange(MxSearchString.NoValueAssignedValue, MxSearchString.NoValueAssignedCode);
					vs.Values.Add(vrLocal);
				}
				else if (PromptValueFrom != null && PromptValueTo != null)
				{
					ValueRange vrLocal = new ValueRange(PromptValueFrom, PromptValueTo);
					vs.Values.Add(vrLocal);
				}
				else if ((PromptValueFrom == null && PromptValueTo != null) ||
					(PromptValueFrom != null && PromptValueTo == null))
				{
					if (PromptValueFrom == null)
					{
						PromptValueFrom = PromptValueTo;
					}
					else
					{
						PromptValueTo = PromptValueFrom;
					}
					ValueRange vrLocal = new ValueRange(PromptValueFrom, PromptValueTo);
					vs.Values.Add(vrLocal);
				}
                else if (Conditions.Count == 1)
                {
                    // add empty condition
                    ValueRange vrLocal = new ValueRange("0", "0");
                    vs.Values.Add(vrLocal);     
                }

                // Validation runs after the value is stored and only when both texts exist; the
                // copy above means one-sided input is checked too.
                if (PromptValueFrom != null && PromptValueTo != null)
                {
                    double valueFrom = 0;
                    double valueTo = 0;

                    // Unparsable text is reported as an invalid numeric range.
                    try
                    {
                        // Double.Parse throws on empty or non-numeric text; the catch reports it
                        // and returns before the order check.
                        valueFrom = Double.Parse(PromptValueFrom);
                        valueTo = Double.Parse(PromptValueTo);
                    }
                    catch (Exception)
                    {
                        ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_NUMERIC_RANGE", true));
                        return;
                    }

                    // Equal bounds pass; for example, 10 and 5 raise the same range error.
                    if (valueFrom > valueTo)
                    {
                        ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_NUMERIC_RANGE", true));
                    }
                }                
			}
		}
    }   
}
