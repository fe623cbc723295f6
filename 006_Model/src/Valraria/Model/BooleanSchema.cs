/*
 * Describes a two-state field whose states are either plain true and false or a pair of items read
 * from a definition record. The record constructor loads exactly two items, lets ResolveTrueIndex
 * choose which one means true, and stores them as True and False; the other constructors leave
 * both null. GetAttributes and GetDisplayValue read those Items and fall back to fixed text when
 * the field is not table-backed.
 */
using System;
using System.Collections.Generic;
using Valraria.Model.Access;


namespace Valraria.Model
{
    public class BooleanSchema : MxFieldSchema, Valraria.Model.Security.ISecDescriptor2Lvl
    {
        public enum SchemaType
        {
            Boolean = 1,
            Integer = 2,
            Table,
            OneRadioButton,
        }
        public const string MxType = "BooleanField";
        /// <summary>
        /// One state of a table-backed field; Key holds CodeId as text.
        /// </summary>
        public class Item
        {
            public bool Default;
            public int CodeId;
            public string Key;
            public string DisplayValue;
        }
        public SchemaType Type = SchemaType.Boolean;
        public Item True = null, False = null;
        public override string ValrariaType
        {
            get { return MxType; }
        }

        public BooleanSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            True = null;
            False = null;

            // Without a definition record, the field is open to public read and full access.
            FullAccess = ReadAccess = UidKey.Public.Value;
        }

        public BooleanSchema(IAccessContext ctx, FieldCode code, string name) : base(ctx, code, name)
        {
            Version = Version_Current;
            True = null;
            False = null;

            FullAccess = ReadAccess = UidKey.Public.Value;
        }


        public BooleanSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def) : base(ctx, code, def)
        {
            Version = Version_Current;

            Name = def.Name;
            Path = def.Path;
            AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
            Hidden = def.Inactive;
            Assignable = !def.Formula;
            Type = SchemaType.Table;

            // The definition must yield one item per state, so any count other than two throws.
            List<UdfDefinitionRecord> r = ctx.UdfDefinitionAccess.ReadItemsById(def.ClientType, def.TypeId);
            if (r.Count == 2)
            {
                int c;
                // c indexes the true item and d the other; e.g. ResolveTrueIndex returning 1 makes
                // r[1] True and r[0] False.
                if (ResolveTrueIndex(r) == 0) c = 0;
                else c = 1;
                int d;
                if (c == 0) d = 1;
                else d = 0;
                var t = r[c].Mandatory;
                var f = r[d].Mandatory;
                // Only one side may be the default: if both Mandatory values are positive, only
                // True keeps it.
                if (t > 0 && f > 0)
                    f = 0;
                True = new Item() { Default = (t > 0), CodeId = r[c].CodeId, Key = r[c].CodeId.ToString(), DisplayValue = r[c].Name };
                False = new Item() { Default = (f > 0), CodeId = r[d].CodeId, Key = r[d].CodeId.ToString(), DisplayValue = r[d].Name };
                // The field can be left empty only when both Mandatory values are negative; e.g. t
                // = -1 and f = 0 gives a field that is not nullable.
                Nullable = (t < 0 && f < 0);
            }
            else
                throw new MxException("");

            // Queries can only count this field.
            Aggregatable = new string[] { Valraria.Model.Query.Aggregate.Count };
            HasSecDescriptor = true;

            FullAccess = def.FullAccess;
            ReadAccess = def.ReadAccess;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T) == typeof(IBooleanValue))
                return new BooleanFieldValue(this) as T;
            else
                return new BooleanFieldValue(this) as T;
        }

        public override void GetAttributes(Attributes attrb)
        {
            var tr = attrb.Schema.CreateObject<Attributes>();
            // Table-backed fields report item names and defaults; other types report placeholder
            // text and no default.
            tr.SetValue("DisplayValue", Type == SchemaType.Table ? True.DisplayValue : "[TRUE]");
            tr.SetValue("Default", Type == SchemaType.Table ? True.Default : false);

            var fa = attrb.Schema.CreateObject<Attributes>();
            fa.SetValue("DisplayValue", Type == SchemaType.Table ? False.DisplayValue : "[FALSE]");
            fa.SetValue("Default", Type == SchemaType.Table ? False.Default : false);

            attrb.SetValue("True", tr);
            attrb.SetValue("False", fa);
        }

        public override string[] GetDefaultOperators()
        {
            return new string[] { Valraria.Model.Query.MxOperator.EqualTo, Valraria.Model.Query.MxOperator.NotEqualTo };
        }


        #region object method override
        public override bool Equals(object obj)
        {
            if (this == (object)obj)
                return true;

            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion object method override

        #region IValue implementation

        static public readonly VersionInfo Version_Current = new VersionInfo(1, 0);

        public override bool Validate(IValue v, ref string msg)
        {
            // Only the runtime type is checked; msg is never set and the stored value is not
            // inspected.
            if (!typeof(IBooleanValue).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }

        #endregion

        #region public methods

        public string GetDisplayValue(IBooleanValue val)
        {
            // No value gives an empty string; with no True item, the bool prints as True or False.
            if (ModelHelpers.HasValue(val))
            {
                var t = True;
                if (t != null)
                {
                    if (val.Value)
                        return True.DisplayValue;
                    return False.DisplayValue;
                }
                return val.Value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Table-backed values sort by item name, not by bool order.
        /// </summary>
        public string GetSortValue(IBooleanValue val)
        {
            return GetDisplayValue(val);
        }

        #endregion public methods

        #region private/default

        /// <summary>
        /// The first item with bit 0 of StyleId set means true; otherwise the names are searched
        /// for "false", ignoring case. E.g. names "False" and "Yes" give 1, "Yes" and "False" give
        /// 0, and when both or neither contain "false" the result is 0.
        /// </summary>
        internal int ResolveTrueIndex(List<UdfDefinitionRecord> r)
        {
            if ((r[0].StyleId & 1u) != 0)
                return 0;
            if ((r[1].StyleId & 1u) != 0)
                return 1;

            int true_false = -1;
            if (r[0].Name.IndexOf("false", StringComparison.InvariantCultureIgnoreCase) >= 0)
                true_false = 0;

            int false_true = -1;
            if (r[1].Name.IndexOf("false", StringComparison.InvariantCultureIgnoreCase) >= 0)
                false_true = 1;

            if (true_false == 0 && false_true < 0)
                return 1;

            if (false_true == 1 && true_false < 0)
                return 0;
            if (true_false == 0)
                return 0;

            return 0;
        }

        #endregion
    }
}
