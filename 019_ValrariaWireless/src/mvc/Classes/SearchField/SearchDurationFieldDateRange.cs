/*
 * Holds a date range search prompt that works either as a rolling date chosen from a predefined
 * list or as a specified from/to date pair. LoadConditions fetches the labels and unit flags,
 * builds both drop-down dictionaries, and reads the first stored ValueRangeAge to choose the mode
 * and fill one condition. SetValues reads the posted mode and the first condition back into a
 * single ValueRangeAge. It raises validation errors for an empty duration, for dates left at their
 * default and for a reversed range. The keys "0" (rolling) and "1" (specified) in
 * RollingOrSpecificSelectionList are the values that both methods compare against.
 */
using RenvaZa;
using Valraria.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public class SearchDurationFieldDateRange : SearchField
    {
        /// <summary>
        /// LoadConditions sets this to true when the stored from value matches a predefined date,
        /// and SetValues recomputes it from RollingOrSpecificSelection.
        /// </summary>
        public bool IsRolling { get; set; }
        public string RollingDateRangeLabel { get; set; }
        public string SpecifiedDateRangeLabel { get; set; }

        public string YearsLabel { get; set; }
        public string MonthsLabel { get; set; }
        public string DaysLabel { get; set; }

        public bool ShowYears { get; set; }
        public bool ShowMonths { get; set; }
        public bool ShowDays { get; set; }

        // Drop down list of predefined dates
        [AllowHtmlAttribute]
        public string RollingDateSelection { get; set; }
        
        //Drop down list to select bewtween rolling date or specify date range
        public string RollingOrSpecificSelection { get; set; }

        public Dictionary<string, string> RollingDateList { get; set; }
        public Dictionary<string, string> RollingOrSpecificSelectionList { get; set; }

        /// <summary>
        /// LoadConditions adds at most one condition, and SetValues reads Conditions[0].
        /// </summary>
        public List<SearchDurationCondition> Conditions { get; set; }

        public SearchDurationFieldDateRange()
        {
            Conditions = new List<SearchDurationCondition>();
            RollingDateList = new Dictionary<string, string>();
            RollingOrSpecificSelectionList = new Dictionary<string, string>();
        }

        public SearchDurationFieldDateRange(string id, string label) : base(id, label)
        {
            Conditions = new List<SearchDurationCondition>();
            RollingDateList = new Dictionary<string, string>();
            RollingOrSpecificSelectionList = new Dictionary<string, string>();
        }

        internal void LoadConditions(ValueSet vs, MaxField CurrentField, StrResourceMgr strResMgr)
        {            
            RollingDateRangeLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "FLD_VAL_SET_ROLLING_DATE", true);
            SpecifiedDateRangeLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "FLD_VAL_SET_SPECIFIED_DATE", true);
            
            YearsLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_YEARS", true);
            MonthsLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_MONTHS", true);
            DaysLabel = strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_DAYS", true);

            ShowYears = CurrentField.Definition.AgeShowYear;
            ShowMonths = CurrentField.Definition.AgeShowMonth;
            ShowDays = CurrentField.Definition.AgeShowDay;

            SetConditionSign(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_VAL_SET_AGE_SEARCH_TYPE_WILL_BE", true));
    
            // Fetched before the try, and used only after it, so the rolling list is built even
            // when reading the stored value throws.
            NameValueCollection showPredefinedDate = SearchStringParser.GetPredefinedDateList(strResMgr);

            // Reset Drop down list of predefined dates
            RollingDateList = new Dictionary<string, string>();

            // Reset selector between rolling dates and specific date 
            RollingOrSpecificSelectionList = new Dictionary<string, string>();
            RollingOrSpecificSelectionList.Add("0", RollingDateRangeLabel);
            RollingOrSpecificSelectionList.Add("1", SpecifiedDateRangeLabel);

            // Any exception while reading the stored value is swallowed; the field then keeps no
            // condition and leaves the selection unset.
            try
            {
                if (vs.Values.Count > 0)
                {
                    // The 'as' cast yields null for other value types, and the member access that
                    // follows then throws into the empty catch.
                    ValueRangeAge vr = vs.Values[0] as ValueRangeAge;

                    string age = vr.AgeFrom;
                    string[] iAge = age.Split(new char[] { '|' });

                    // This is used to determine if that value is a predefined date
                    string textPreDefinedValue = SearchStringParser.GetPredefinedDateText(vr.NonQuotedFrom);
                    if (textPreDefinedValue != null)
                    {
                        IsRolling = true;
                    }

                    if (IsRolling)
                    {
                        RollingDateSelection = vr.NonQuotedFrom;

                        // In rolling mode, From and To get the current time; SetValues stores the
                        // rolling key, not these dates.
                        Conditions.Add(new SearchDurationCondition()
                        {
                            From = DateTime.Now,
                            To = DateTime.Now,
                            IsNoValueSelected = false,
                            
                            ValueFromYear = iAge.Length == 3 ? iAge[0] : "",
                            ValueFromMonth = iAge.Length == 3 ? iAge[1] : "",
                            ValueFromDay = iAge.Length == 3 ? iAge[2] : ""
                        });

                        RollingOrSpecificSelection = "0";
                    }
                    else
                    {
                        // In specified mode, the dates come from the stored range.
                        Conditions.Add(new SearchDurationCondition()
                        {
                            From = vr.FromDate,
                            To = vr.ToDate,
                            IsNoValueSelected = false,
                            
                            ValueFromYear = iAge.Length == 3 ? iAge[0] : "",
                            ValueFromMonth = iAge.Length == 3 ? iAge[1] : "",
                            ValueFromDay = iAge.Length == 3 ? iAge[2] : ""

                        });

                        RollingOrSpecificSelection = "1";
                    }
                }
            }
            catch { };

            // Iterating a NameValueCollection yields its keys; any key containing "/Ignore Year"
            // is left out of the drop-down.
            foreach (string key in showPredefinedDate)
            {
                if (!key.Contains("/Ignore Year"))
                {
                    RollingDateList.Add(key, showPredefinedDate[key]);
                }
            }
        }

        /// <summary>
        /// Reads Conditions[0] before anything else, so at least one condition must be loaded or
        /// bound; the to duration is always empty.
        /// </summary>
        public override void SetValues(ValueSet vs, StrResourceMgr strResMgr)
        {
            vs.Values = new ArrayList();
            ValueRangeAge vrLocal;

            DurationValue dvLocalFrom = new DurationValue() { years = Conditions[0].ValueFromYear, months = Conditions[0].ValueFromMonth, days = Conditions[0].ValueFromDay };
            DurationValue dvLocalTo = new DurationValue();

            // The error is reported, but processing continues, so a value is still stored.
            if (dvLocalFrom.IsEmpty)
            {
                ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_DURATION_EMPTY", true));
            }
            
            IsRolling = false;
            // Only "0" means rolling; null or any other value falls through to the specified-date
            // path.
            if (RollingOrSpecificSelection == "0") IsRolling = true;
       
            if (IsRolling)
            {
                // The rolling path stores the chosen key as the from value and leaves the to value
                // empty; no dates are checked here.
                vrLocal = new ValueRangeAge(RollingDateSelection, "", dvLocalFrom, dvLocalTo, true);
                vs.Values.Add(vrLocal);
            }
            else if (Conditions.Count > 0)
            {
                SearchDurationCondition currentCondition = Conditions[0];
                     
                if (IsInvalidDate(currentCondition.From))
                {
                    ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_FROM", true));
                }

                if (IsInvalidDate(currentCondition.To))
                {
                    ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_TO", true));
                }

                // Negative ticks mean To is earlier than From; for example, From on the 5th and To
                // on the 1st of the same month fail, while equal dates pass.
                if (currentCondition.To.Subtract(currentCondition.From).Ticks < 0)
                {
                    ValidationError(strResMgr.GetString(ErrWinCodeValue.code32800, "GEN_SEARCH_PROMPT_INVALID_RANGE", true));
                }
                
                // The range is stored after the checks even when one of them raised an error.
                string strDateFrom = MaxData.ParseDateTimeToMxDate(currentCondition.From);
                string strDateTo = MaxData.ParseDateTimeToMxDate(currentCondition.To);

                vrLocal = new ValueRangeAge(strDateFrom, strDateTo, dvLocalFrom, dvLocalTo, true);
                vs.Values.Add(vrLocal);
            }          
        }

        /// <summary>
        /// True only for year 1, month 1, day 1, the date of DateTime.MinValue, which is the
        /// default of a DateTime that was never assigned; the time of day is ignored.
        /// </summary>
        private bool IsInvalidDate(DateTime dateTime)
        {
            return (dateTime.Year == dateTime.Month && dateTime.Month == dateTime.Day && dateTime.Day == 1); 
        }
    }
}
