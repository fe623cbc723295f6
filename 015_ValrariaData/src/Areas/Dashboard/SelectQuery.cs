using System;
using System.Collections.Generic;
using System.Data;

namespace Valraria.Data.Dashboard
{
    /// <summary>The records a search metric counts: those its saved search (by name) finds.</summary>
    public class SelectQueryCondition
    {
        public SelectQueryCondition(string savedSearch)
        {
            SavedSearch = savedSearch;
        }

        public string SavedSearch { get; private set; }
    }

    /// <summary>
    /// How a group-by field that is a date groups its values (a metric's GroupByBehavior, by name); anything else
    /// groups by the value itself.
    /// </summary>
    public enum GroupByUdfBehavior
    {
        Value,
        Day,
        Month,
        Year,
    }

    /// <summary>A column of a metric query's result.</summary>
    public class QueryField
    {
        public QueryField(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }

        public static GroupByUdfBehavior GetGroupByUdfBehvior(string groupByBehavior)
        {
            GroupByUdfBehavior behavior;
            return Enum.TryParse(groupByBehavior, true, out behavior) ? behavior : GroupByUdfBehavior.Value;
        }

        /// <summary>A value as its group: a date cut to its day, month or year; any other value as it is.</summary>
        internal static object GroupOf(object value, GroupByUdfBehavior behavior)
        {
            if (!(value is DateTime) || behavior == GroupByUdfBehavior.Value)
            {
                return value;
            }
            DateTime date = (DateTime)value;
            switch (behavior)
            {
                case GroupByUdfBehavior.Day: return date.ToString("yyyy-MM-dd");
                case GroupByUdfBehavior.Month: return date.ToString("yyyy-MM");
                default: return date.ToString("yyyy");
            }
        }
    }

    /// <summary>One value of a metric query's result: its column and row.</summary>
    public class QueryDataField
    {
        public QueryDataField(string id, object value)
        {
            ID = id;
            Value = value;
        }

        public string ID { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>What a metric query was built from: its saved search, value field and group-by fields.</summary>
    public class SelectQueryBuilder
    {
        public SelectQueryBuilder(SelectQueryCondition condition, string primaryField)
        {
            Condition = condition;
            PrimaryField = primaryField;
            GroupByFields = new List<QueryField>();
        }

        public SelectQueryCondition Condition { get; private set; }
        public string PrimaryField { get; private set; }
        public List<QueryField> GroupByFields { get; private set; }

        /// <summary>
        /// The search a click on one group of the metric opens: the same saved search, narrowed by the extra
        /// criterion that the group-by field has the group's value, written as the search strings write a field's
        /// value (FIELD("value")). Without a group the search and the criteria stay as they are.
        /// </summary>
        public string GetRefinedSearchString(string searchString, string groupBy, QueryDataField groupByValue, ref string extraCriteria)
        {
            if (!string.IsNullOrEmpty(groupBy) && groupByValue != null)
            {
                string criterion = groupBy + "(\"" + Convert.ToString(groupByValue.Value).Replace("\"", "\"\"") + "\")";
                extraCriteria = string.IsNullOrEmpty(extraCriteria) ? criterion : extraCriteria + " AND " + criterion;
            }
            return searchString;
        }
    }

    /// <summary>A metric query's result: one row per group, read by row and column.</summary>
    public class QueryDataSet
    {
        public QueryDataSet(SelectQueryBuilder queryBuilder, DataTable table)
        {
            QueryBuilder = queryBuilder;
            Table = table;
        }

        public SelectQueryBuilder QueryBuilder { get; private set; }
        public DataTable Table { get; private set; }

        public QueryDataField this[int row, string id]
        {
            get { return new QueryDataField(id, Table.Rows[row][id]); }
        }
    }
}
