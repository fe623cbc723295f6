/*
 * Holds a duration search prompt made of year, month and day parts for a from value and an
 * optional to value. LoadConditions turns each stored age range of a ValueSet into a condition by
 * splitting its text on '|', copies the first condition into the prompt properties, and fetches
 * the labels and the condition sign from resources. SetValues goes the other way: it replaces null
 * prompt parts with empty strings, replaces vs.Values with a single ValueRangeAge built from the
 * prompt parts, and reports an empty from value or mismatched units through ValidationError.
 * LoadConditions fills the properties the view shows, and SetValues reads whatever values those
 * properties hold when it is called.
 */
using RenvaZa;
using Valraria.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public class SearchDurationField : SearchField
    {
        /// <summary>
        /// Conditions starts as an empty list so that LoadConditions can append to it directly; the
        /// binder in SearchCatalogPromptValuesModel creates fields through
        /// Activator.CreateInstance, which needs this parameterless constructor.
        /// </summary>
        public SearchDurationField()
        {
            Conditions = new List<SearchDurationCondition>();
        }

        public SearchDurationField(string id, string label): base(id, label)
        {
            Conditions = new List<SearchDurationCondition>();
        }

		/// <summary>
		/// LoadConditions adds one entry per stored value, in order, but only the first entry feeds
		/// the prompt properties.
		/// </summary>
		public List<SearchDurationCondition> Conditions { get; set; }

        //values for search fields
        public string PromptValueYearFrom { get; set; }
        public string PromptValueMonthFrom { get; set; }
        public string PromptValueDayFrom { get; set; }
        public string PromptValueYearTo { get; set; }
        public string PromptValueMonthTo { get; set; }
        public string PromptValueDayTo { get; set; }

        /// <summary>
        /// True only when all three to parts are null or empty; for example, to parts "", "" and ""
        /// give true, and LoadConditions then picks the equals sign instead of the range sign.
        /// </summary>
        public bool toValueEmpty
        {
            get
            {
                return string.IsNullOrEmpty(PromptValueYearTo) && string.IsNullOrEmpty(PromptValueMonthTo) && string.IsNullOrEmpty(PromptValueDayTo);
            }
        }

        public string YearsLabel { get; set; }
        public string MonthsLabel { get; set; }
        public string DaysLabel { get; set; }
        public string FromLabel { get; set; }
        public string ToLabel { get; set; }
        public string AsOfTodayLabel { get; set; }

        public bool ShowYears { get; set; }
        public bool ShowMonths { get; set; }
        public bool ShowDays { get; set; }

        /// <summary>
        /// Expects vs.Values to hold ValueRangeAge items and at least one of them, because
        /// Conditions[0] is read after the loop; entries are appended, not cleared first.
        /// </summary>
        internal void LoadConditions(ValueSet vs, MaxField CurrentField, StrResourceMgr strResMgr)
        {
            foreach (ValueRangeAge vr in vs.Values)
            {
                string valueFrom = vr.AgeFrom;
                string valueTo = vr.AgeTo;
    
                // A stored value is expected as year|month|day; for example, "2|6|0" gives year
                // "2", month "6" and day "0", and any split that does not give exactly three parts
                // leaves all three parts empty.
                string[] iFrom = valueFrom.Split(new char[] { '|' });
                string[] iTo = valueTo.Split(new char[] { '|' });

                // A range counts as a single value when its to value is not set or its text equals
                // the from text.
                bool flagSingleValue = !vr.IsToSet() || valueFrom == valueTo;

                SearchDurationCondition condition = new SearchDurationCondition()
                {
                    IsSingleValue = flagSingleValue,
                    //duration value as it's stored
                    ValueFromYear = iFrom.Length == 3 ?  iFrom[0] : "",
                    ValueFromMonth = iFrom.Length == 3 ? iFrom[1] : "",
                    ValueFromDay = iFrom.Length == 3 ? iFrom[2] : "",
                    ValueToYear = iTo.Length == 3 ? iTo[0] : "",
                    ValueToMonth = iTo.Length == 3 ? iTo[1] : "",
                    ValueToDay = iTo.Length == 3 ? iTo[2] : "",
                };
                
                Conditions.Add(condition);
            }

            //store data in view
            SearchDurationCondition currentCondition = Conditions[0];
            PromptValueYearFrom = currentCondition.ValueFromYear;
            PromptValueMonthFrom = currentCondition.ValueFromMonth;
            PromptValueDayFrom = currentCondition.ValueFromDay;
            PromptValueYearTo = currentCondition.ValueToYear;
            PromptValueMonthTo = currentCondition.ValueToMonth;
            PromptValueDayTo = currentCondition.ValueToDay;

            // These definition flags decide which unit inputs the view offers.
            ShowYears = CurrentField.Definition.AgeShowYear;
            ShowMonths = CurrentField.Definition.AgeShowMonth;
            ShowDays = CurrentField.Definition.AgeShowDay;
            
            // The resource text comes back with apostrophes HTML-encoded as "&#39;", which is
            // turned back into a literal quote here.
            YearsLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_YEARS", true).Replace("&#39;", "'");
            MonthsLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_MONTHS", true).Replace("&#39;", "'");
            DaysLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_DAYS", true).Replace("&#39;", "'");
            FromLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "FLD_VAL_SET_FROM", true).Replace("&#39;", "'");
            ToLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "FLD_VAL_SET_TO", true).Replace("&#39;", "'");
            AsOfTodayLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_AS_OF_TODAY", true).Replace("&#39;", "'");
            
            // The sign depends on the to parts just copied from the first condition: empty means
            // equals, anything else means range.
            if (toValueEmpty)
            {
                SetConditionSign(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_AGE_SEARCH_TYPE_EQUALS", true));
            }
            else
            {
                SetConditionSign(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_AGE_SEARCH_TYPE_RANGE", true));
            }

        }       

        /// <summary>
        /// The value is added to vs before any check runs, so vs holds the posted duration even
        /// when ValidationError is raised.
        /// </summary>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
            //check for null and reset to empty
            if (PromptValueYearFrom == null)
            {
                PromptValueYearFrom = "";
            }
            if (PromptValueMonthFrom == null)
            {
                PromptValueMonthFrom = "";
            }
            if (PromptValueDayFrom == null)
            {
                PromptValueDayFrom = "";
            }
            if (PromptValueYearTo == null)
            {
                PromptValueYearTo = "";
            }
            if (PromptValueMonthTo == null)
            {
                PromptValueMonthTo = "";
            }
            if (PromptValueDayTo == null)
            {
                PromptValueDayTo = "";
            }
                
            ValueRangeAge vrLocal;

            vs.Values = new ArrayList();

            DurationValue dvLocalFrom = new DurationValue() { years = PromptValueYearFrom, months = PromptValueMonthFrom, days = PromptValueDayFrom };
            DurationValue dvLocalTo = new DurationValue() { years = PromptValueYearTo, months = PromptValueMonthTo, days = PromptValueDayTo };

            vrLocal = new ValueRangeAge("", "", dvLocalFrom, dvLocalTo, false);
            vs.Values.Add(vrLocal);

            if (dvLocalFrom.IsEmpty)
            {
                // display message
                ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_DURATION_EMPTY", true));
            }
            else if (!dvLocalFrom.IsEmpty && !dvLocalTo.IsEmpty)
            {
                // validate duration units
                int nFrom=0;
                int nTo=0;
                if (dvLocalFrom.days.Length > 0)
                {
                    nFrom = 1;
                }
                else if (dvLocalFrom.months.Length > 0 )
                {
                    nFrom = 2;
                }
                else if (dvLocalFrom.years.Length > 0 ) 
                {
                    nFrom = 3; 
                }

                if (dvLocalTo.days.Length > 0) 
                {
                    nTo = 1; 
                }
                else if (dvLocalTo.months.Length > 0) 
                {
                    nTo = 2;
                }
                else if (dvLocalTo.years.Length > 0) 
                {
                    nTo = 3; 
                }

                if (nTo != nFrom) 
                {
                    ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_DURATION_UNITS", true));
                }
            }
        }
    }
}
