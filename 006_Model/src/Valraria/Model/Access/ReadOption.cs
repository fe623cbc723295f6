/*
 * Carries the settings for a read: record limit, distinct, paging, sort order, grouping, explicit
 * fields and favorite lists. Each collection is created on first access through its property,
 * while the Has checks read the backing field so they do not allocate. The copy constructor fills
 * new collections with the source's entries. FieldOption adds search and edit flags; the remaining
 * classes are plain flag holders for other access operations.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model.Access
{
    public class ReadOption
    {
        public int Top { get; set; }
        public bool Distinct { get; set; }
        public bool DefaultMode { get; set; }
        public string DefaultEntry { get; set; }

        protected List<FavoriteListKey> favListKeys;

        /// <summary>
        /// Checking the backing field keeps this from allocating; the getter below creates a list
        /// with capacity 4 on first use.
        /// </summary>
        public bool HasFavoriteList => favListKeys != null && favListKeys.Count > 0;
        public List<FavoriteListKey> FavoriteListKeys => favListKeys ?? (favListKeys = new List<FavoriteListKey>(4));

        /// <summary>
        /// Paging is on only for a positive PageSize; zero or negative turns it off.
        /// </summary>
        public bool HasPaging => PageSize > 0;
        public int PageSize { get; set; }
        public string PageKey { get; set; }

        public class FieldSortOrder
        {
            /// <summary>
            /// Only "DESC", compared caselessly, means descending: "desc" gives false, while "ASC"
            /// or "up" gives true.
            /// </summary>
            public bool IsAscending => !ModelHelpers.CaselessSysEqual(Direction, "DESC");

            public string Field;
            public string Direction;

            public FieldSortOrder(string field, string direction)
            {
                Field = field;
                Direction = direction;
            }
        }
        protected List<FieldSortOrder> sortOrder;

        public bool HasSortOrder => sortOrder != null && sortOrder.Count > 0;
        public bool HasSortOrderField(string field)
        {
            // Without a sort list no field can match, so the list is not created just to answer.
            return sortOrder != null ? sortOrder.Any(x => ModelHelpers.SysString.Equal(x.Field, field)) : false;
        }

        public List<FieldSortOrder> SortOrder => sortOrder ?? (sortOrder = new List<FieldSortOrder>());

        public void AddFieldOrder(string name, string direction = "ASC")
        {
            SortOrder.Add(new FieldSortOrder(name, direction));
        }

        public void RemoveFieldOrder(params string[] names)
        {
            // Each entry's field is matched against the whole names array; calling this creates
            // the sort list if none exists.
            SortOrder.RemoveAll(x => ModelHelpers.SysString.Equal(x.Field, names));
        }

        protected List<string> groupBy;

        /// <summary>
        /// Unlike HasSortOrder, this is true as soon as GroupBy has been read once, even when the
        /// list is still empty.
        /// </summary>
        public bool HasGroupBy => groupBy != null;
        public List<string> GroupBy => groupBy ?? (groupBy = new List<string>(4));

        public bool Metadata { get; set; }

        protected HashSet<string> details;
        public bool HasExplicitDetails => details != null;
        /// <summary>
        /// Membership follows SysString.Comparer; as with GroupBy, reading this property makes
        /// HasExplicitDetails true.
        /// </summary>
        public HashSet<string> ExplicitFields => details ?? (details = new HashSet<string>(ModelHelpers.SysString.Comparer));

        public string Intent { get; set; }

        public ReadOption(int top = 0)
        {
            Top = top;
        }

        /// <summary>A read with no options set; each call gives a new instance.</summary>
        public static ReadOption None => new ReadOption();

        /// <summary>Record limits by display mode: a limited display reads one record.</summary>
        public static class DisplayModes
        {
            public const int Limited = 1;
        }

        /// <summary>
        /// New collections are made, but FieldSortOrder entries are references, so both options
        /// share the same sort objects.
        /// </summary>
        public ReadOption(ReadOption opt)
        {
            Top = opt.Top;
            Distinct = opt.Distinct;
            // DefaultMode is reset to false and DefaultEntry is not carried over.
            DefaultMode = false;
            if(opt.HasFavoriteList) FavoriteListKeys.AddRange(opt.FavoriteListKeys);

            PageSize = opt.PageSize;
            PageKey = opt.PageKey;

            if(opt.HasSortOrder) SortOrder.AddRange(opt.SortOrder);
            if(opt.HasGroupBy) GroupBy.AddRange(opt.GroupBy);
            Metadata = opt.Metadata;
            if(opt.HasExplicitDetails) foreach (var dtl in opt.ExplicitFields) ExplicitFields.Add(dtl);
            ExplicitManadatory = opt.ExplicitManadatory;
            ExplicitAll = opt.ExplicitAll;
            Intent = opt.Intent;
        }

        public bool ExplicitManadatory { get; set; }
        public bool ExplicitAll { get; set; }
    }

    public class FieldOption : ReadOption
    {
        public FieldOption(int top = 0) : base(top) { }

        /// <summary>
        /// Indicates we are planning to update the returned records
        /// </summary>
        public bool GlobalEdit { get; set; } = false;

        /// <summary>
        /// Indicates we are generating a search result list
        /// </summary>
        public bool Search { get; set; } = false;

        /// <summary>
        /// Indicates we want values that are otherwise not available
        /// </summary>
        public bool IncludeDisabled { get; set; } = false;
    }

    public class OpportunityAccessOptions
    {
        public bool CreateWithKey { get; set; }
        public bool ReadAfterSave { get; set; }
        public bool IgnoreDefault { get; set; }
    }

    public class CampaignAccessOptions
    {
        public bool CreateWithKey { get; set; }
        public bool ReadAfterSave { get; set; }
        public bool IgnoreDefault { get; set; }
    }

    public class AddOnDetailAccessOptions
    {
        public bool ReadAfterSave { get; set; }
    }

    public class DocumentAccessOptions
    {
        public bool ReadAfterSave { get; set; }
        public bool BinaryFileCleanup { get; set; }
    }

    public class UdfDefinitionAccessOptions
    {
        public bool AppendToList { get; set; }
        public bool RemoveFromList { get; set; }
        public bool ModifyList { get; set; }
    }
}
