/*
 * Schemas and field values for user-defined string enumerations. StringEnumSchema loads its items
 * from the UDF definition store into a dictionary keyed by StringItemKey and builds each item's
 * sort value from its sort order and name. StringEnumField holds the selected keys, and its
 * display text is built by looking those keys up in the schema's Items. StringEnumSchema2 and
 * StringEnumField2 are built on the generic enum base types instead, with a wildcard item schema
 * in place of a loaded dictionary. Both schema classes turn definition records into name,
 * visibility, selection mode, access and aggregation settings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Valraria.Model
{
    public class StringEnumSchema : MxEnumSchema
    {
        public override string ValrariaType { get { return MxObjectClassType.UDFStringEnumType; } }

        private bool _yesNo;
        private System.Collections.Generic.Dictionary<StringItemKey, StringItem> _items;
        /// <summary>
        /// Matches runs of spaces and common punctuation, such as pipes, brackets, quotes, slashes
        /// and dashes, so GetSortValue can strip them from item names.
        /// </summary>
        static Regex _sortFilter = new Regex("[|\\~`!@#$%^&*\\-_+=\\\\(\\){}\\[\\]:,;'<>.?/' ]+", RegexOptions.Compiled);

        public bool YesNo
        {
            get
            {
                return _yesNo;
            }

            set
            {
                _yesNo = value;
            }
        }

        /// <summary>
        /// Without a definition record the schema allows multi-select and has no items until
        /// AddItem or LoadItems fills Items.
        /// </summary>
        public StringEnumSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            SingleSelect = false;
        }
        
        /// <summary>
        /// Formula fields are marked not assignable and keep the base access settings, because
        /// FullAccess and ReadAccess are copied only for non-formula definitions.
        /// </summary>
        public StringEnumSchema(IAccessContext ctx, FieldCode code, Valraria.Model.Access.UdfDefinitionRecord def)
            :
            base(ctx, code, def)
        {
            Name = def.Name;
            Path = def.Path;
            AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
            Nullable = true;
            Hidden = def.Inactive;
            if (def.Formula) Assignable = false;

            LoadItems(ctx, def);

            SingleSelect = def.SingleSelect;
            YesNo = def.YesNoStyle;

            Aggregatable = new string[] {Aggregation.Count};

            HasSecDescriptor = true;
            if (!def.Formula)
            {
                FullAccess = def.FullAccess;
                ReadAccess = def.ReadAccess;
            }
        }

        //Getting Query Operators
        public override string[] GetDefaultOperators()
        {
            // A new array is returned on each call, so callers may change it without affecting
            // other callers.
            return new[] {
                      MxQueryOperator.NotEqual,
                      MxQueryOperator.Equal,
                      MxQueryOperator.NotContain,
                      MxQueryOperator.Contain,
                      MxQueryOperator.NotEmpty
            };
        }

        public System.Collections.Generic.Dictionary<StringItemKey, StringItem> Items
        {
            get
            {
                return _items;
            }

            protected set
            {
                _items = value;
            }
        }

        /// <summary>
        /// Reuses and clears an existing dictionary, otherwise creates one, so a reload replaces
        /// the item set instead of adding to it.
        /// </summary>
        protected void LoadItems(IAccessContext ctx, Valraria.Model.Access.UdfDefinitionRecord def)
        {
            if (Items == null) Items = new System.Collections.Generic.Dictionary<StringItemKey, StringItem>(32);
            else Items.Clear();

            foreach (var item in ctx.UdfDefinitionAccess.ReadItemsById(def.ClientType, def.TypeId))
            {
                // The numeric CodeId becomes the key through its string form, and the
                // StringItemKey constructor throws InvalidKeyException if that string does not
                // parse.
                StringItemKey k = new StringItemKey(item.CodeId.ToString());

                StringItem si = new StringItem()
                {
                    Value = item.Name,
                    Inactive = item.Inactive,
                    SortValue = GetSortValue(item.SortOrder, item.Name),
                    RequestedBy = new UidKey(new UidKeySchema(AContext, new FieldCode(UIDStrings.ManagerUidType)), item.RequestedBy, false),
                    Creator = new UidKey(new UidKeySchema(AContext, new FieldCode(UIDStrings.UserUidType)), item.Creator, false)
                };
                // Dictionary.Add throws ArgumentException on a duplicate key, so two records with
                // the same CodeId stop the load.
                Items.Add(k, si);
            }
        }

        /// <summary>
        /// Builds a sort string from a zero-padded absolute sort order followed by the name with
        /// punctuation and spaces removed; for example, (-7, "A-b c") gives "000000000007Abc", and
        /// (0, "A-b c") gives just "Abc".
        /// </summary>
        public static string GetSortValue(int sortOrder, string description)
        {
            var value = "";
            if (sortOrder != 0)
            {
                if (sortOrder < 0)
                {
                    sortOrder = sortOrder * -1;
                }
                // Padding to 12 digits makes string order follow numeric order, for example
                // "000000000007" before "000000000042".
                value = sortOrder.ToString().PadLeft(12, '0');
            }
            value += _sortFilter.Replace(description, "");
            return value;
        }

        /// <summary>
        /// Items without a usable key cannot go into the dictionary, so they are collected in
        /// newItems instead; keyed items go to _items, which is created on first use.
        /// </summary>
        public void AddItem(StringItemKey key, StringItem item)
        {
            if (key == null || !key.HasValue)
            {
                newItems.Add(item);
                return;
            }
            if (_items == null) _items = new System.Collections.Generic.Dictionary<StringItemKey, StringItem>(32);
            // A key already present makes Dictionary.Add throw.
            _items.Add(key, item);
        }

        /// <summary>
        /// Stores the given dictionary itself rather than a copy, so later changes the caller makes
        /// to it are seen through Items.
        /// </summary>
        public void LoadItems(Dictionary<StringItemKey, StringItem> Items)
        {
            this.Items = Items;
        }

        /// <summary>
        /// Only the runtime type is checked: any StringEnumField passes, whatever keys it holds.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (!typeof(StringEnumField).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }

        /// <summary>
        /// Returns a new StringEnumField bound to this schema when T can hold one, otherwise null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(StringEnumField))) return (new StringEnumField(this) as T);
            return null;
        }
        /// <summary>
        /// Created on first access, so reading newItems never returns null.
        /// </summary>
        public List<StringItem> newItems
        {
            get
            {
                if (_newItems == null)
                    _newItems = new List<StringItem>();
                return _newItems;
            }
        }


        /// <summary>
        /// MultiSelect is reported as the inverse of SingleSelect.
        /// </summary>
        public override void GetAttributes(Attributes attrb)
        {
            attrb.SetValue("MultiSelect", !SingleSelect);
            attrb.SetValue("YesNo", YesNo);
        }


        /// <summary>
        /// Looks up each selected key in Items, skips keys the schema does not know, sorts the
        /// found items with MxCustomComparer and joins their display values with ", ", so keys for
        /// "Red" and "Blue" give the two names in sorted order; a field with no value gives "".
        /// </summary>
        public string GetDisplayValue(StringEnumField o)
        {

            if (ModelHelpers.HasValue(o))
            {
                var items = new List<StringItem>(o.Count);
                foreach (var k in o)
                {
                    StringItem v;
                    if (Items.TryGetValue(k, out v))
                        items.Add(v);
                }
                items.Sort(new MxCustomComparer<StringItem>());
                var sbuf = new System.Text.StringBuilder();
                foreach (var v in items)
                {
                    if (sbuf.Length > 0)
                        sbuf.Append(", ");
                    sbuf.Append(v.DisplayValue);
                }
                return sbuf.ToString();
            }
            return "";
        }
        protected List<StringItem> _newItems;
    }

    public class StringEnumField : MxListEnum<StringItemKey>, IListEnumField<StringEnumSchema, StringItemKey>
    {
        #region Type and name
        private StringEnumSchema _schema;
        public StringEnumSchema Schema
        {
            get
            {
                return _schema;
            }

            protected set
            {
                _schema = value;
            }
        }
        #endregion

        /// <summary>
        /// Display text depends on the schema's current Items, so it changes whenever those items
        /// are reloaded.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return Schema.GetDisplayValue(this);
            }
        }
        public StringEnumField(StringEnumSchema sch) { Schema = sch; }

        #region Metadata
        /// <summary>
        /// The metadata object is created on first access, using the schema's access context.
        /// </summary>
        public override IMetadataObject Metadata
        {
            get
            {
                if (_metadata == null)
                { _metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode(MetadataSchema.MxId))); }
                return _metadata;
            }
        }
        #endregion
    }

    /// <summary>
    /// Generic-base version of the string enumeration schema, where each item is described by one
    /// StringItemSchema2 instead of a loaded item dictionary.
    /// </summary>
    public class StringEnumSchema2 : MxEnum2Schema<StringItemSchema2>
    {
        public override string ValrariaType { get { return MxObjectClassType.UDFStringEnumType; } }

        private Boolean _yesNo;
        private static Regex _sortFilter = new Regex("[|\\~`!@#$%^&*\\-_+=\\\\(\\){}\\[\\]:,;'<>.?/' ]+", RegexOptions.Compiled);

        public Boolean YesNo
        {
            get { return _yesNo; }
            set { _yesNo = value; }
        }

        public StringEnumSchema2(IAccessContext ctx, FieldCode code)
            : base(MxObjectClassType.UDFStringEnumType, ctx, code)
        {
            // The item schema uses a wildcard child code under this field's code, which stands for
            // every item of the enumeration.
            Item = new StringItemSchema2(ctx, new FieldCode(code, FieldCode.Wildcard));
            SingleSelect = false;
        }

        public StringEnumSchema2(IAccessContext ctx, FieldCode code, Valraria.Model.Access.UdfDefinitionRecord def)
            : base(MxObjectClassType.UDFStringEnumType, ctx, code)
        {
            Name = def.Name;
            AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
            Nullable = true;
            Hidden = def.Inactive;
            if (def.Formula) Assignable = false;
            SingleSelect = def.SingleSelect;
            YesNo = def.YesNoStyle;
            Aggregatable = new string[] { Aggregation.Count };

            HasSecDescriptor = true;
            if (!def.Formula)
            {
                FullAccess = def.FullAccess;
                ReadAccess = def.ReadAccess;
            }
        }

        //Getting Query Operators
        public override string[] GetDefaultOperators()
        {
            return new[] {
                      MxQueryOperator.NotEqual,
                      MxQueryOperator.Equal,
                      MxQueryOperator.NotContain,
                      MxQueryOperator.Contain,
                      MxQueryOperator.NotEmpty
            };
        }

        /// <summary>
        /// Same sort-string rule as StringEnumSchema.GetSortValue: for example, (42, "x.y") gives
        /// "000000000042xy".
        /// </summary>
        public static string GetSortValue(int sortOrder, string description)
        {
            var value = "";
            if (sortOrder != 0)
            {
                if (sortOrder < 0)
                {
                    sortOrder = sortOrder * -1;
                }
                value = sortOrder.ToString().PadLeft(12, '0');
            }
            value += _sortFilter.Replace(description, "");
            return value;
        }

        /// <summary>
        /// Recovers a sort order from a sort string and returns it negated: a plain integer such as
        /// "15" gives -15, a built string such as "000000000042Abc" gives -42 through its first 12
        /// characters, and null or empty gives 0.
        /// </summary>
        public static int GetSortValue(string sortOrder)
        {
            int value = 0;
            if (!string.IsNullOrEmpty(sortOrder) && !int.TryParse(sortOrder, out value))
            {
                // Leading zeros are trimmed so that an all-zero prefix becomes an empty string and
                // maps to 0 rather than going to Convert.ToInt32.
                sortOrder = sortOrder.Substring(0, 12).TrimStart('0');
                value = (sortOrder == "" ? 0 : Convert.ToInt32(sortOrder));
            }
            return -1 * Convert.ToInt32(value);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (!typeof(StringEnumField2).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }

        /// <summary>
        /// Returns a new StringEnumField2 bound to this schema when T can hold one, otherwise null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(StringEnumField2))) return (new StringEnumField2(this) as T);
            return null;
        }

        public override void GetAttributes(Attributes attrb)
        {
            attrb.SetValue("MultiSelect", !SingleSelect);
            attrb.SetValue("YesNo", YesNo);
        }
    }

    /// <summary>
    /// All list behaviour comes from MxEnum2List; this class only fixes its schema and item types.
    /// </summary>
    public class StringEnumField2 : MxEnum2List<StringEnumSchema2, StringItemSchema2, StringItem2>
    {
        public StringEnumField2(StringEnumSchema2 sch) : base(sch) { }
    }
}
