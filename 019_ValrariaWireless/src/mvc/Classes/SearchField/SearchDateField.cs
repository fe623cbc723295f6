using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using RenvaZa;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Search criteria for date/time based fields.
    /// </summary>
    [Serializable]
    public class SearchDateField : SearchField
    {
        private bool _IncludeYear;
        /// <summary>
        /// Gets /Sets true if the year should be included in the search, false otherwise.
        /// </summary>
        /// <value><c>true</c> if [include year]; otherwise, <c>false</c>.</value>
        public bool IncludeYear { 
            // Defaults to true in LoadConditions. It becomes false from the field definition or
            // from an "/Ignore Year" value.
            get
            {
                return _IncludeYear;
            }
            set{
                _IncludeYear = value;
            } 
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is rolling.
        /// </summary>
        /// <value><c>true</c> if this instance is rolling; otherwise, <c>false</c>.</value>
        private bool IsRolling { get; set; }
        /// <summary>
        /// Gets or sets the rolling date range label.
        /// </summary>
        /// <value>The rolling date range label.</value>
        private string RollingDateRangeLabel { get; set; }
        /// <summary>
        /// Gets or sets the specified date range label.
        /// </summary>
        /// <value>The specified date range label.</value>
        private string SpecifiedDateRangeLabel { get; set; }
        /// <summary>
        /// Gets or sets the ignore year label.
        /// </summary>
        /// <value>The ignore year label.</value>
        public string IgnoreYearLabel { get; set; }


        /// <summary>
        /// Gets or sets the selected value from the RollingList.
        /// </summary>
        /// <value>The rolling date selection.</value>
        [AllowHtml]
        public string RollingDateSelection{ get; set; }
        /// <summary>
        /// Gets or sets user select the rolling date or specific date
        ///  ("0" is rolling date, "1" is specific date)  /
        /// </summary>
        /// <value>The rolling date specific date selection.</value>
        public string RollingOrSpecificSelection { get; set; }
        /// <summary>
        /// Gets or sets the rolling date list.
        /// </summary>
        /// <value>The rolling date list.</value>
        public Dictionary<String, String> RollingDateList { get; set; }
        /// <summary>
        /// Gets or sets the rolling or specific date list.
        /// </summary>
        /// <value>The rolling or specific date list.</value>
        public Dictionary<String, String> RollingOrSpecificSelectionList { get; set; }
        
        /// <summary>
        /// Gets or sets the conditions.
        /// </summary>
        /// <value>The conditions.</value>
        public List<SearchDateCondition> Conditions { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchDateField" /> class.
        /// </summary>
        public SearchDateField()
        {
            this.Conditions = new List<SearchDateCondition>();
            this.RollingDateList = new Dictionary<string, string>();
            this.RollingOrSpecificSelectionList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchDateField" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="label">The label.</param>
        public SearchDateField(String id, String label)
            : base(id, label)
        {
            this.Conditions = new List<SearchDateCondition>();
            this.RollingDateList = new Dictionary<string, string>();
            this.RollingOrSpecificSelectionList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Loads the conditions by the extracting the list of items from the value set.
        /// </summary>
        /// <param name="vs">The value set from the search string.</param>
        /// <param name="CurrentField">The current field.</param>
        /// <param name="strResMgr">A resource that helps convert keys into real values.</param>
        internal void LoadConditions(ValueSet vs, MaxField CurrentField, StrResourceMgr strResMgr)
        {
            RollingDateRangeLabel = strResMgr.GetString(-1, "FLD_VAL_SET_ROLLING_DATE", true);
            SpecifiedDateRangeLabel = strResMgr.GetString(-1, "FLD_VAL_SET_SPECIFIED_DATE", true);
            IgnoreYearLabel = HttpUtility.HtmlDecode(strResMgr.GetString(-1, "FLD_VAL_SET_IGNORE_YEAR", true));

            SetConditionSign(vs.IsEqual);

            // The full list of predefined ranges. It is filtered into RollingDateList after the
            // current value is read.
            NameValueCollection rollingDates = SearchStringParser.GetPredefinedDateList(strResMgr);
            RollingDateList = new Dictionary<string, string>();
            this.IncludeYear = true;
            if (CurrentField.Definition != null)
            {

                // Fields defined as recurring annually without a year start with the year
                // excluded.
                this.IncludeYear = !CurrentField.Definition.AnnuallyRecurringNoYear;
                
            }

            RollingOrSpecificSelectionList = new Dictionary<string, string>();
            // The keys "0" and "1" must match the checks on RollingOrSpecificSelection in
            // SetValues.
            RollingOrSpecificSelectionList.Add("0", RollingDateRangeLabel);
            RollingOrSpecificSelectionList.Add("1", SpecifiedDateRangeLabel);

            // Any exception while reading the value is swallowed. The rolling list below is still
            // built in every case.
            try{
                if (vs.Values.Count > 0)
                {
                   
                    ValueRange vr = vs.Values[0] as ValueRange;
                    bool noValue = vr.NonQuotedFrom == MxSearchString.NoValueAssignedValue;

                    // A non-null text means From is a predefined rolling code and not a literal
                    // date.
                    string strTmp = SearchStringParser.GetPredefinedDateText(vr.NonQuotedFrom);

                    if (strTmp != null)
                    {
                        IsRolling = true;
                    }
                   
                    if (IsRolling)
                    {
                        // Rolling codes carry the no-year flag in their text. Fixed ranges use
                        // vr.IgnoreYear instead.
                        this.IncludeYear = !vr.NonQuotedFrom.Contains("/Ignore Year");
                        RollingDateSelection = vr.NonQuotedFrom;
                        
                        // A rolling range has no fixed dates, so both ends are set to the current
                        // time only as a placeholder for the form.
                        Conditions.Add(new SearchDateCondition() { From = DateTime.Now, To = DateTime.Now, IsNoValueSelected = noValue });
                        RollingOrSpecificSelection = "0";
                    }
                    else
                    {
                        Conditions.Add(new SearchDateCondition() { From = vr.FromDate, To = vr.ToDate, IsNoValueSelected = noValue });
                        this.IncludeYear = !vr.IgnoreYear;
                        RollingOrSpecificSelection = "1";
                    }
                }

            }catch{}
            {
                List<string> noYearExcludeKeys = new List<string>();
                // Without a year, ranges that span years or run relative to today are removed from
                // the choices.
                if (!this.IncludeYear)
                {
                   
                    noYearExcludeKeys.Add(MxSearchString.DateBeforeTodayCode);
                    noYearExcludeKeys.Add(MxSearchString.DateAfterTodayCode);
                    noYearExcludeKeys.Add(MxSearchString.DateNext365DaysCode);
                    noYearExcludeKeys.Add(MxSearchString.DateBeforeTomorrowCode);
                    noYearExcludeKeys.Add(MxSearchString.DateLast365DaysCode);
                    noYearExcludeKeys.Add(MxSearchString.DateNext12MonthsCode);
                    noYearExcludeKeys.Add(MxSearchString.DateLast12MonthsCode);

                    noYearExcludeKeys.Add(MxSearchString.DateNextFiscalYearCode);
                    noYearExcludeKeys.Add(MxSearchString.DateLastFiscalYearCode);
                    noYearExcludeKeys.Add(MxSearchString.DateFiscalYear2DateCode);

                    noYearExcludeKeys.Add(MxSearchString.DateCurrentCalendarYearCode);
                    noYearExcludeKeys.Add(MxSearchString.DateNextCalendarYearCode);
                    noYearExcludeKeys.Add(MxSearchString.DateLastCalendarYearCode);
                    noYearExcludeKeys.Add(MxSearchString.DateYear2DateCode);
                    noYearExcludeKeys.Add(MxSearchString.DateCurrentFiscalYearCode);
                  
                }
                foreach (String rollingDate in rollingDates.Keys)
                {
                    // The "/Ignore Year" variants are never listed. SetValues builds them from the
                    // plain code when needed.
                    if (!rollingDate.Contains("/Ignore Year"))
                    {
                        if (!this.IncludeYear)
                        {
                            if (!noYearExcludeKeys.Contains(rollingDate))
                            {
                                RollingDateList.Add(rollingDate, rollingDates[rollingDate]);
                            }
                        }
                        else
                        {
                            RollingDateList.Add(rollingDate, rollingDates[rollingDate]);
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
            // The ignore-year flag is read from the old value before vs.Values is replaced.
            // Changing this order would lose it.
            bool ignoreYear = false;

            if (vs.Values.Count > 0)
            {
                ValueRange vr = vs.Values[0] as ValueRange;
                if (vr.IgnoreYear)
                {
                    ignoreYear = vr.IgnoreYear;
                }

                string strTmp = SearchStringParser.GetPredefinedDateText(vr.NonQuotedFrom);

                if (strTmp != null)
                {
                    ignoreYear = vr.NonQuotedFrom.Contains("/Ignore Year");
                }
            }

            vs.Values = new ArrayList();
            IsRolling = false;
            // "0" means rolling and "1" means a fixed range, matching
            // RollingOrSpecificSelectionList.
            if (RollingOrSpecificSelection == "0")
            {
                IsRolling = true;
            }
           
            if (IsRolling)
            {
                ValueRange vr = new ValueRange(RollingDateSelection, "");
                 if (ignoreYear)
                {
                    // Converts the chosen plain code into its no-year variant.
                    vr.From = MxSearchString.GetNoYearCodeFromRegularCode(this.RollingDateSelection);
                                 
                }
                vs.Values.Add(vr);

            }
            else
            {
                if (Conditions.Count > 0)
                {
                    SearchDateCondition cond = Conditions[0];
                    if (Conditions != null && Conditions.Count > 0 && Conditions[0].IsNoValueSelected)
                    {
                        ValueRange vr = new ValueRange(MxSearchString.NoValueAssignedValue, MxSearchString.NoValueAssignedCode);
                        vs.Values.Add(vr);
                    }
                    else
                    {

                        // A date of 1/1/1 is treated as unset or unparsed input and rejected.
                        if (IsInvalidDate(cond.From))
                            ValidationError(strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_INVALID_FROM", true));
                        if (IsInvalidDate(cond.To))
                            ValidationError(strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_INVALID_TO", true));
                        // A negative tick difference means To is earlier than From. An equal From
                        // and To is allowed.
                        if (cond.To.Subtract(cond.From).Ticks < 0)
                            ValidationError(strResMgr.GetString(-1, "GEN_SEARCH_PROMPT_INVALID_RANGE", true));

                        string strFromDate = MaxData.ParseDateTimeToMxDate(cond.From);
                        string strToDate = MaxData.ParseDateTimeToMxDate(cond.To);

                        if (ignoreYear)
                        {
                            // Without a year, 2024-03-05 is written as "0-03-05".
                            strFromDate = noYearIncoude(cond.From);
                            strToDate = noYearIncoude(cond.To);

                        }
                        ValueRange vr = new ValueRange(strFromDate, strToDate);
                        vs.Values.Add(vr);
                    }
                }
            }
        }

        private static string noYearIncoude(DateTime date)
        {

            return date.ToString("0-MM-dd"); // standard Valraria hack to ignore year
        }

        /// <summary>
        /// True only for 1 January of year 1, which is DateTime's default value.
        /// </summary>
        private bool IsInvalidDate(DateTime dateTime)
        {
            return dateTime.Year == dateTime.Month && dateTime.Month == dateTime.Day && dateTime.Day == 1;
        }
    }
}
