/*
 * Turns a dashboard metric into a result string and a grouped table. GetSearchMetricValue calls
 * GetSearchMetricTable, which calls Search; Search hands the saved search to the module's access
 * class (through the address book master), and that class returns one row per record with the
 * requested columns. The rows are then bucketed by group in the order each group first appears,
 * and Apply reduces each bucket to one number. The grouped table is optionally sorted and cut, and
 * it is also wrapped into the QueryDataSet returned through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Valraria.Data.Dashboard
{
    /// <summary>
    /// The search metrics of the dashboards: runs a metric's saved search over its module's records (through the
    /// module's access class), groups the rows by the metric's group-by field and applies its function to the
    /// primary field in each group. A value comes back as "metricID=value;", grouped values as
    /// "metricID=group[s|e|p]value[s|e|p]group[s|e|p]value;"; the QueryDataSet holds one row per group, in that order.
    /// </summary>
    public class DashboardAccess
    {
        /// <summary>
        /// Placed between a group and its value and between consecutive pairs, so a reader splits
        /// on it and takes the items two at a time.
        /// </summary>
        internal const string ResultSeparator = "[s|e|p]";
        private const string GroupColumn = "Group";
        private const string ValueColumn = "Value";

        private readonly AddressBookMaster m_abMaster;
        private readonly string m_sLoginString;

        public DashboardAccess(AddressBookMaster abMaster, string loginString)
        {
            m_abMaster = abMaster;
            m_sLoginString = loginString;
        }

        public string GetSearchMetricValue(string metricID, TargetModule module, SelectQueryCondition condition, string function, string primaryField, string groupBy, GroupByUdfBehavior groupByBehavior, string sortBy, SortOrder sortOrder, ref QueryDataSet result)
        {
            // A limit of 0 keeps every group, so the result string lists them all.
            DataTable groups = GetSearchMetricTable(module, condition, function, primaryField, groupBy, groupByBehavior, sortBy, sortOrder, 0, ref result);
            if (string.IsNullOrEmpty(groupBy))
            {
                // Without a group-by field every record falls into the one "" group, so the table
                // has at most one row; no records gives "0". Example: SUM over values 3 and 4
                // gives "m1=7;" for metric m1.
                return metricID + "=" + (groups.Rows.Count > 0 ? Convert.ToString(groups.Rows[0][ValueColumn], CultureInfo.InvariantCulture) : "0") + ";";
            }
            List<string> parts = new List<string>();
            foreach (DataRow row in groups.Rows)
            {
                // The group text follows the current culture, but values always use the invariant
                // culture, so 2.5 is written "2.5" on any server.
                parts.Add(Convert.ToString(row[GroupColumn], CultureInfo.CurrentCulture));
                parts.Add(Convert.ToString(row[ValueColumn], CultureInfo.InvariantCulture));
            }
            return metricID + "=" + string.Join(ResultSeparator, parts.ToArray()) + ";";
        }

        /// <summary>The metric's groups (columns Group and Value), at most numberOfRows of them when it is above 0.</summary>
        public DataTable GetSearchMetricTable(TargetModule module, SelectQueryCondition condition, string function, string primaryField, string groupBy, GroupByUdfBehavior groupByBehavior, string sortBy, SortOrder sortOrder, int numberOfRows, ref QueryDataSet result)
        {
            DataTable rows = Search(module, condition.SavedSearch, function, primaryField, groupBy, sortBy, sortOrder);
            SelectQueryBuilder builder = new SelectQueryBuilder(condition, primaryField);
            if (!string.IsNullOrEmpty(groupBy))
            {
                // The query description is given the Group column as its group-by field, so it
                // matches the grouped table handed over with it.
                builder.GroupByFields.Add(new QueryField(GroupColumn));
            }

            DataTable groups = new DataTable();
            groups.Columns.Add(GroupColumn, typeof(object));
            groups.Columns.Add(ValueColumn, typeof(double));
            // Buckets are keyed by the group's invariant text, while order keeps the first-seen
            // group objects, so output rows follow record order and two groups with the same text
            // share one bucket.
            Dictionary<string, List<double>> values = new Dictionary<string, List<double>>();
            List<object> order = new List<object>();
            DataColumn groupColumn = string.IsNullOrEmpty(groupBy) ? null : Column(rows, groupBy);
            DataColumn valueColumn = string.IsNullOrEmpty(primaryField) ? null : Column(rows, primaryField);
            foreach (DataRow row in rows.Rows)
            {
                object group = groupColumn == null ? "" : QueryField.GroupOf(row[groupColumn], groupByBehavior);
                string key = Convert.ToString(group, CultureInfo.InvariantCulture);
                if (!values.ContainsKey(key))
                {
                    values[key] = new List<double>();
                    order.Add(group);
                }
                double value;
                // Only values that parse as numbers enter a bucket, so a record with an empty or
                // non-numeric primary value still creates its group but adds nothing to it.
                if (valueColumn != null && row[valueColumn] != DBNull.Value
                    && double.TryParse(Convert.ToString(row[valueColumn], CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    values[key].Add(value);
                }
                else if (valueColumn == null)
                {
                    // With no primary field (or one the rows lack) each record adds a 0, so a
                    // count function counts every record.
                    values[key].Add(0);
                }
            }
            foreach (object group in order)
            {
                groups.Rows.Add(group, Apply(function, values[Convert.ToString(group, CultureInfo.InvariantCulture)]));
            }
            if (!string.IsNullOrEmpty(groupBy) && !string.IsNullOrEmpty(sortBy))
            {
                // Sorting by the group-by field's own name orders by group; any other sortBy
                // orders by the computed value. Without a group-by field the single row is left as
                // it is.
                groups.DefaultView.Sort = (sortBy == groupBy ? GroupColumn : ValueColumn) + (sortOrder == SortOrder.Descending ? " DESC" : " ASC");
                groups = groups.DefaultView.ToTable();
            }
            // The cut runs after sorting, so the first numberOfRows groups in sorted order are
            // kept.
            while (numberOfRows > 0 && groups.Rows.Count > numberOfRows)
            {
                groups.Rows.RemoveAt(groups.Rows.Count - 1);
            }
            result = new QueryDataSet(builder, groups);
            return groups;
        }

        /// <summary>A metric function over a group's values; a record count counts the rows.</summary>
        private static double Apply(string function, List<double> values)
        {
            // A null or unrecognised function falls to the count. Example over 2, 5 and 9: SUM 16,
            // AVERAGE 5.33, MINIMUM 2, MAXIMUM 9, RANGE 7, otherwise 3. An empty bucket gives 0
            // for each.
            switch ((function ?? "").ToUpperInvariant())
            {
                case "SUM": return Sum(values);
                case "AVERAGE": return values.Count == 0 ? 0 : Sum(values) / values.Count;
                case "MINIMUM": return values.Count == 0 ? 0 : Min(values);
                case "MAXIMUM": return values.Count == 0 ? 0 : Max(values);
                case "RANGE": return values.Count == 0 ? 0 : Max(values) - Min(values);
                default: return values.Count;
            }
        }

        private static double Sum(List<double> values)
        {
            double sum = 0;
            values.ForEach(v => sum += v);
            return sum;
        }

        private static double Min(List<double> values)
        {
            // Starting at MaxValue lets the first value replace it; Apply never calls this on an
            // empty list.
            double min = double.MaxValue;
            values.ForEach(v => min = Math.Min(min, v));
            return min;
        }

        private static double Max(List<double> values)
        {
            double max = double.MinValue;
            values.ForEach(v => max = Math.Max(max, v));
            return max;
        }

        private static DataColumn Column(DataTable table, string field)
        {
            foreach (DataColumn column in table.Columns)
            {
                // The match ignores case; returning null makes the caller treat the field as
                // absent.
                if (string.Equals(column.ColumnName, field, StringComparison.OrdinalIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>The records the saved search finds, with the primary and group-by fields, from the module's access class.</summary>
        private DataTable Search(TargetModule module, string savedSearch, string function, string primaryField, string groupBy, string sortBy, SortOrder sortOrder)
        {
            // Only the primary and group-by columns are requested from the module.
            string fields = string.IsNullOrEmpty(groupBy) ? primaryField : primaryField + "," + groupBy;
            string sort = string.IsNullOrEmpty(sortBy) ? primaryField : sortBy;
            // Maps the enum to the 0 ascending and 1 descending that the access classes take.
            int order = sortOrder == SortOrder.Descending ? 1 : 0;
            switch (module)
            {
                case TargetModule.ModuleAbEntry:
                    return m_abMaster.CreateAbEntryAccess(m_sLoginString).GetSearchMetricValueForListControl(savedSearch, function, primaryField, groupBy, 0, fields, sort, order);
                case TargetModule.ModuleCampaign:
                    return m_abMaster.CreateCampaignAccess(m_sLoginString).GetSearchMetricValueForListControl(savedSearch, function, primaryField, groupBy, 0, fields, sort, order);
                case TargetModule.ModuleCsCase:
                    return m_abMaster.CreateCSCaseAccess(m_sLoginString).GetSearchMetricValueForListControl(savedSearch, function, primaryField, groupBy, 0, fields, sort, order);
                // Any module other than these three is read as opportunities.
                default:
                    return m_abMaster.CreateOpportunityAccess(m_sLoginString).GetSearchMetricValueForListControl(savedSearch, function, primaryField, groupBy, 0, fields, sort, order);
            }
        }
    }
}
