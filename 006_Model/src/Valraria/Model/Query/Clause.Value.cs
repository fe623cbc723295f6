/*
 * Defines query filter clauses that pair a field code and an operator string with a list of typed
 * values, plus one clause that links to related entity types. ValueClause<T> keeps the values in a
 * list that its Set methods leave either null or non-empty. From that list it derives HasValue,
 * Count, the bound items, and value-based equality and hashing. Each subclass passes its schema's
 * Code to the base constructor, keeps the schema for GetSchema, and mostly changes only ToString;
 * some add a flag (IdOnly, OrRelated) that their Equals also compares. LinkClause instead wraps an
 * MxEntityKeyClause together with a list of integer types and compares those types as sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Valraria.Authentication.User;

namespace Valraria.Model.Query
{
    /// <summary>
    /// Base for clauses whose operand is zero or more T values held in items; subclasses add the
    /// schema and their own text form.
    /// </summary>
    public abstract class ValueClause<T> : FieldClause where T : IValue
    {
        /// <summary>
        /// Extra flag carried with the clause; in this class it is used only by Equals and
        /// GetHashCode, so two clauses that differ only in OrNull are unequal.
        /// </summary>
        bool orNull = false;
        public bool OrNull
        {
            get
            {
                return orNull;
            }
            set
            {
                orNull = value;
            }
        }

        /// <summary>
        /// Null means no values. SetNull, SetValue(null) and SetValues with an empty sequence all
        /// leave it null, but AddValues with an empty sequence on a null list leaves an empty list,
        /// which Count still reports as 0.
        /// </summary>
        protected List<T> items;

        /// <summary>
        /// This property indicates that the clause has one or multiple
        /// values.
        /// </summary>
        public virtual bool HasValue
        {
            get
            {
                // Counts entries, not non-null ones: a list holding only a null added through
                // AddValue still reports true.
                return Count > 0;
            }
        }

        public bool HasOnlyValue
        {
            get
            {
                // With no list there is nothing to check, so this reports false, while an empty
                // list passes the loop and reports true.
                if (null == items)
                    return false;
                // Every entry must satisfy ModelHelpers.HasValue; a single failing entry makes the
                // result false.
                foreach (var v in items)
                    if (!ModelHelpers.HasValue(v))
                        return false;
                return true;
            }
        }

        public bool HasOnlyNullValue
        {
            get
            {
                // Mirror of HasOnlyValue: a missing list counts as all-null, and any entry that
                // ModelHelpers.HasValue accepts makes it false; an empty list also gives true.
                if (null == items)
                    return true;
                foreach (var v in items)
                    if (ModelHelpers.HasValue(v))
                        return false;
                return true;
            }
        }

        public T Value
        {
            get
            {
                // Same entry as LowerItem; needs at least one value, because items is null when
                // the clause is empty and First then throws.
                return items.First();
            }
        }

        /// <summary>
        /// This property indicates that the clause has multiple values.
        /// </summary>
        public bool HasValues
        {
            get
            {
                // True only for two or more entries; a single value gives HasValue true but
                // HasValues false.
                return Count > 1;
            }
        }

        /// <summary>
        /// Gets the number of values.
        /// </summary>
        public int Count
        {
            get
            {
                // A null list counts as zero, so callers can use Count without checking items
                // first.
                if (null != items)
                    return items.Count;

                return 0;
            }
        }

        /// <summary>
        /// Gets the lower bound value.
        /// Note that it might not be the smaller value if
        /// values are specified with descending order.
        /// </summary>
        public T LowerItem
        {
            get
            {
                // With a single value, LowerItem and UpperItem return the same item.
                return items.First();
            }
        }

        /// <summary>
        /// Gets the upper bound value.
        /// Note that it might not be the greater value if
        /// values are specified with decending order.
        /// </summary>
        public T UpperItem
        {
            get
            {
                // Last entry, not the second: for five values this is the fifth, which ToString
                // shows before an ellipsis.
                return items.Last();
            }
        }

        public List<T> Items
        {
            get
            {
                // Returns the live list, not a copy, so changes made through it affect Equals,
                // hashing and ToString; it is null when the clause has no values.
                return items;
            }
        }

        /// <summary>
        /// Starts with no values; OP and the code are stored by FieldClause.
        /// </summary>
        public ValueClause(string op, FieldCode code)
            : base(op, code)
        {
            SetNull();
        }

        public ValueClause(string op, FieldCode code, T value)
            : base(op, code)
        {
            SetValue(value);
        }

        /// <summary>
        /// Stores lb then ub in that order, which Equals and GetHashCode rely on when OP contains
        /// ClauseOp.BT.
        /// </summary>
        public ValueClause(string op, FieldCode code, T lb, T ub)
            : base(op, code)
        {
            SetValues(new T[] { lb, ub });
        }

        public ValueClause(string op, FieldCode code, IEnumerable<T> items)
            : base(op, code)
        {
            SetValues(items);
        }

        public void SetNull()
        {
            items = null;
        }

        /// <summary>
        /// A null value empties the clause rather than storing a null entry; otherwise the list is
        /// reused and cleared so exactly one value remains.
        /// </summary>
        public void SetValue(T value)
        {
            if (null == value)
                items = null;
            else
            {
                if (null == items)
                    items = new List<T>();
                else
                    items.Clear();
                items.Add(value);
            }
        }

        /// <summary>
        /// Replaces the current values. Passing null makes AddRange throw after the old values are
        /// already cleared, and passing this clause's own Items list clears it before copying, so
        /// the clause ends up empty.
        /// </summary>
        public void SetValues(IEnumerable<T> items)
        {
            if (null == this.items)
                this.items = new List<T>();
            else
                this.items.Clear();

            this.items.AddRange(items);
            // Keeps the rule that an empty clause has a null list, so Items returns null rather
            // than an empty list.
            if (this.items.Count == 0)
                this.items = null;
        }

        /// <summary>
        /// Appends without the null check of SetValue, so a null value is stored as an entry and
        /// counted.
        /// </summary>
        public void AddValue(T value)
        {
            if (null == items)
                items = new List<T>();
            items.Add(value);
        }

        /// <summary>
        /// Appends to existing values; unlike SetValues it does not reset the list to null when the
        /// result is empty.
        /// </summary>
        public void AddValues(IEnumerable<T> items)
        {
            if (null == this.items)
                this.items = new List<T>();
            this.items.AddRange(items);
        }


        /// <summary>
        /// Two clauses are equal when OP, OrNull, Code and the values match; how values are
        /// compared depends on OP.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and type (and OrNull)
            var item = obj as ValueClause<T>;
            if (null == item)
                return false;
            if (OP != item.OP)
                return false;
            if (OrNull != item.OrNull)
                return false;

            if (!this.Code.Equals(item.Code))
                return false;

            // Differing counts settle the result before any value is inspected; two clauses with
            // no values are then equal.
            if (this.Count != item.Count)
                return false;

            else if (this.Count == 0)
                return true;

            else if (OP.Contains(ClauseOp.BT))
            {
                var l = Items[0];

                if (!object.Equals(l, item.Items[0]))
                    return false;

                l = Items[1];

                return object.Equals(l, item.Items[1]);
            }
            else
            {
                // Otherwise values are compared as sets using Except in both directions, so once
                // counts match, order and duplicates are ignored: [a, a, b] and [a, b, b] both
                // have count 3 and neither has a value missing from the other, so they are equal.
                var aa = this.Items.Except(item.Items).ToList();
                var ba = item.Items.Except(this.Items).ToList();
                return (0 == aa.Count && 0 == ba.Count);
            }
        }

        /// <summary>
        /// Hash follows the same split as Equals: ordered for ClauseOp.BT operators and
        /// order-independent otherwise, then OP, Code and OrNull are chained in.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            if (this.HasValue)
            {
                if (OP.Contains(ClauseOp.BT))
                {
                    // Ordered mixing: with item hashes 5 then 7 the result is (19*31+5)*31+7 =
                    // 18421, while 7 then 5 gives 18481. Null entries are skipped here and in the
                    // sum below.
                    foreach (var i in items.Where(c => c != null))
                        hash = hash * 31 + i.GetHashCode();
                }
                else
                {
                    // Plain sum, so order does not matter: 5 and 7 in either order give 19+5+7 =
                    // 31.
                    foreach (var i in items.Where(c => c != null))
                        hash += i.GetHashCode();
                }
            }
            if (null != OP)
                hash = hash * 31 + OP.GetHashCode();
            if (null != Code)
                hash = hash * 31 + Code.GetHashCode();
            hash = hash * 31 + OrNull.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Shows a dash for entries that ModelHelpers.HasValue rejects, so empty values still show
        /// up in the text.
        /// </summary>
        protected string ValueToString(IValue o)
        {
            if (!ModelHelpers.HasValue(o))
                return "-";
            return o.ToString();
        }

        /// <summary>
        /// Prints the code ID and operator followed by up to two values; with more than two, only
        /// the first and last appear, followed by an ellipsis, so five values print as (v1, v5...).
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
            {
                return string.Format("{0} {1}", Code.ID, OP);
            }
            else if (Count > 2)
            {
                return String.Format("{0} {1} ({2}, {3}...)", Code.ID, OP, ValueToString(LowerItem), ValueToString(UpperItem));
            }
            else if (Count == 2)
            {
                return String.Format("{0} {1} ({2}, {3})", Code.ID, OP, ValueToString(LowerItem), ValueToString(UpperItem));
            }
            return String.Format("{0} {1} ({2})", Code.ID, OP, ValueToString(LowerItem));
        }

    }

    /// <summary>
    /// Clause over IAbEntryObject values that keeps the AbEntrySchema it was built with.
    /// </summary>
    public class AbEntryClause : ValueClause<IAbEntryObject>
    {

        AbEntrySchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public AbEntrySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        /// <summary>
        /// Exposes the typed schema through the MxFieldSchema return type the base declares.
        /// </summary>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// sch must be non-null, because its Code is read for the base constructor before Schema is
        /// set; the same holds for every schema-based constructor below.
        /// </summary>
        public AbEntryClause(string op, AbEntrySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public AbEntryClause(string op, AbEntrySchema sch, IAbEntryObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public AbEntryClause(string op, AbEntrySchema sch, IAbEntryObject lb, IAbEntryObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public AbEntryClause(string op, AbEntrySchema sch, IEnumerable<IAbEntryObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// The output is a fixed text holding the schema code ID; neither OP nor any value appears
        /// in it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("companies {0} (query json)", Schema.Code.ID, OP);
        }
    }

    /// <summary>
    /// Clause over ApptUserObject values tied to an ApptUserSchema.
    /// </summary>
    public class ApptUserClause : ValueClause<ApptUserObject>
    {
        ApptUserSchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public ApptUserSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public ApptUserClause(string op, ApptUserSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public ApptUserClause(string op, ApptUserSchema sch, ApptUserObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public ApptUserClause(string op, ApptUserSchema sch, ApptUserObject lb, ApptUserObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public ApptUserClause(string op, ApptUserSchema sch, IEnumerable<ApptUserObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Prints OP before the schema code ID with a fixed suffix in place of the values, the
        /// reverse of the base order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ID);
        }
    }

    /// <summary>
    /// Clause over IAppointmentObject values tied to an AppointmentSchema.
    /// </summary>
    public class AppointmentClause : ValueClause<IAppointmentObject>
    {

        AppointmentSchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public AppointmentSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public AppointmentClause(string op, AppointmentSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public AppointmentClause(string op, AppointmentSchema sch, IAppointmentObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public AppointmentClause(string op, AppointmentSchema sch, IAppointmentObject lb, IAppointmentObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public AppointmentClause(string op, AppointmentSchema sch, IEnumerable<IAppointmentObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Uses Code.ToString() rather than Code.ID and never lists values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Key clause over AppointmentKey values that also carries the IdOnly flag.
    /// </summary>
    public class AppointmentKeyClause : ValueClause<AppointmentKey>
    {

        KeySchema schema;
        public KeySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Extra flag that Equals requires to match, on top of everything the base compares.
        /// </summary>
        bool idOnly = false;
        public bool IdOnly
        {
            get
            {
                return idOnly;
            }
            set
            {
                idOnly = value;
            }
        }

        public AppointmentKeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public AppointmentKeyClause(string op, KeySchema sch, AppointmentKey obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public AppointmentKeyClause(string op, KeySchema sch, AppointmentKey lb, AppointmentKey ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public AppointmentKeyClause(string op, KeySchema sch, IEnumerable<AppointmentKey> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Same value layout as the base ToString, but with OP before the code ID and items printed
        /// through their own ToString, so no dash stands in for empty values.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
            {
                return string.Format("{0} {1}", OP, Schema.Code.ID);
            }
            else if (Count > 2)
            {

                return string.Format("{0} {1} ({2}, {3}...)", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());

            }
            else if (Count == 2)
            {

                return string.Format("{0} {1} ({2}, {3})", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
            }
            return string.Format("{0} {1} ({2})", OP, Schema.Code.ID, LowerItem.ToString());
        }

        /// <summary>
        /// Requires the other object to be an AppointmentKeyClause with the same IdOnly, then
        /// defers to ValueClause&lt;T&gt;.Equals for OP, OrNull, Code and values.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and type (and IdOnly).
            var item = obj as AppointmentKeyClause;
            if (null == item)
                return false;
            if (IdOnly != item.IdOnly)
                return false;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Built from Schema, OP and IdOnly only, so clauses that differ only in values, Code
            // or OrNull share a hash. Multiplication binds first, so each term is scaled by 31
            // separately rather than chained.
            return 19 + this.Schema.GetHashCode() * 31 + this.OP.GetHashCode() * 31 + IdOnly.GetHashCode() * 31;
        }

    }

    /// <summary>
    /// Key clause over ConfigurationSettingKey values with the same text layout as
    /// AppointmentKeyClause.
    /// </summary>
    public class ConfigurationSettingKeyClause : ValueClause<ConfigurationSettingKey>
    {

        KeySchema schema;
        public KeySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Stored flag; this class has no Equals or GetHashCode override, so IdOnly does not take
        /// part in equality here, unlike in AppointmentKeyClause.
        /// </summary>
        bool idOnly = false;
        public bool IdOnly
        {
            get
            {
                return idOnly;
            }
            set
            {
                idOnly = value;
            }
        }

        public ConfigurationSettingKeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public ConfigurationSettingKeyClause(string op, KeySchema sch, ConfigurationSettingKey obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public ConfigurationSettingKeyClause(string op, KeySchema sch, ConfigurationSettingKey lb, ConfigurationSettingKey ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public ConfigurationSettingKeyClause(string op, KeySchema sch, IEnumerable<ConfigurationSettingKey> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        public override string ToString()
        {
            if (!HasValue)
            {
                return string.Format("{0} {1}", OP, Schema.Code.ID);
            }
            else if (Count > 2)
            {

                return string.Format("{0} {1} ({2}, {3}...)", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());

            }
            else if (Count == 2)
            {

                return string.Format("{0} {1} ({2}, {3})", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
            }
            return string.Format("{0} {1} ({2})", OP, Schema.Code.ID, LowerItem.ToString());
        }
    }

    /// <summary>
    /// Clause over IFavoriteListObject values tied to a FavoriteListSchema.
    /// </summary>
    public class FavoriteListClause : ValueClause<IFavoriteListObject>
    {

        FavoriteListSchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public FavoriteListSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public FavoriteListClause(string op, FavoriteListSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public FavoriteListClause(string op, FavoriteListSchema sch, IFavoriteListObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public FavoriteListClause(string op, FavoriteListSchema sch, IFavoriteListObject lb, IFavoriteListObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public FavoriteListClause(string op, FavoriteListSchema sch, IEnumerable<IFavoriteListObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
        /// <summary>
        /// Shows OP and Code.ToString() with a fixed suffix, not the values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Not a value clause: links an MxEntityKeyClause to one or more integer type numbers, with
    /// OrRelated as an extra flag.
    /// </summary>
    public class LinkClause : Clause
    {

        /// <summary>
        /// Gets the related entity type.
        /// </summary>
        List<int> types;
        public List<int> Types
        {
            get
            {
                return types;
            }
            protected set
            {
                types = value;
            }
        }

        MxEntityKeyClause field;
        /// <summary>
        /// Gets or sets the field clause.
        /// </summary>
        public MxEntityKeyClause Field
        {
            get
            {
                return field;
            }
            protected set
            {
                field = value;
            }
        }

        bool orRelated = false;
        public bool OrRelated
        {
            get
            {
                return orRelated;
            }
            set
            {
                orRelated = value;
            }
        }

        public LinkClause(string op, int type, MxEntityKeyClause field)
            : base(op)
        {
            // Each clause builds its own list, so later changes to the caller's data do not reach
            // Types.
            Types = new List<int>();
            Types.Add(type);
            Field = field;
            OrRelated = false;
        }

        public LinkClause(string op, IEnumerable<int> type, MxEntityKeyClause field)
            : base(op)
        {
            // Copies the given types; a null sequence makes AddRange throw.
            Types = new List<int>();
            Types.AddRange(type);
            Field = field;
            OrRelated = false;
        }

        /// <summary>
        /// Equality needs OP, Field, OrRelated and the type numbers to match; Field.Equals is
        /// called on this clause's Field, so that must be non-null.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and type.
            var item = obj as LinkClause;
            if (null == item)
                return false;
            if (OP != item.OP)
                return false;

            if (!this.Field.Equals(item.Field))
                return false;

            if (OrRelated != item.OrRelated)
                return false;
            if (Types.Count != item.Types.Count)
                return false;

            else if (Types.Count == 0)
                return true;

            else
            {
                // Types compare as sets with equal counts: [2, 1] equals [1, 2], and [1, 1, 2]
                // equals [1, 2, 2].
                var aa = this.Types.Except(item.Types).ToList();
                var ba = item.Types.Except(this.Types).ToList();
                return (0 == aa.Count && 0 == ba.Count);
            }
        }

        /// <summary>
        /// OP, Field and OrRelated are chained, then the type numbers are summed; an int hashes to
        /// its own value, so [1, 2] and [2, 1] both add 3 to the chained part.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            if (null != OP)
                hash = hash * 31 + OP.GetHashCode();
            if (null != Field)
                hash = hash * 31 + Field.GetHashCode();

            hash = hash * 31 + OrRelated.GetHashCode();

            if (Types.Count > 0)
            {
                foreach (int i in Types)
                    hash = hash + i.GetHashCode();
            }
            return hash;
        }
    }

    /// <summary>
    /// Key clause over MxHybridEntityKey values that also carries an OrRelated flag.
    /// </summary>
    public class MxHybridEntityKeyClause : ValueClause<MxHybridEntityKey>
    {
        KeySchema schema;
        public KeySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }
        /// <summary>
        /// Every constructor resets it to false; Equals requires it to match.
        /// </summary>
        bool orRelated = false;
        public bool OrRelated
        {
            get
            {
                return orRelated;
            }
            set
            {
                orRelated = value;
            }
        }

        public MxHybridEntityKeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
            OrRelated = false;
        }

        public MxHybridEntityKeyClause(string op, KeySchema sch, MxHybridEntityKey item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
            OrRelated = false;
        }

        public MxHybridEntityKeyClause(string op, KeySchema sch, MxHybridEntityKey lb, MxHybridEntityKey ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
            OrRelated = false;
        }

        public MxHybridEntityKeyClause(string op, KeySchema sch, IEnumerable<MxHybridEntityKey> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
            OrRelated = false;
        }

        /// <summary>
        /// Base layout with the code ID first, but items are printed through their own ToString.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
            {
                return string.Format("{0} {1}", Schema.Code.ID, OP);
            }
            else if (Count > 2)
            {

                return string.Format("{0} {1} ({2}, {3}...)", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());

            }
            else if (Count == 2)
            {

                return string.Format("{0} {1} ({2}, {3})", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());
            }
            return string.Format("{0} {1} ({2})", Schema.Code.ID, OP, LowerItem.ToString());
        }

        /// <summary>
        /// Same pattern as AppointmentKeyClause.Equals, with OrRelated in place of IdOnly.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and type (and OrRelated).
            var item = obj as MxHybridEntityKeyClause;
            if (null == item)
                return false;
            if (OrRelated != item.OrRelated)
                return false;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Uses only Schema and OrRelated, so clauses on one schema with the same flag share a
            // hash whatever their OP or values.
            return 19 + this.Schema.GetHashCode() * 31 + OrRelated.GetHashCode() * 31;
        }

    }

    /// <summary>
    /// Key clause over MxInt64KeyBase values; it keeps the base ToString, Equals and hashing.
    /// </summary>
    public class MxInt64KeyClause : ValueClause<MxInt64KeyBase>
    {
        KeySchema schema;
        public KeySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public MxInt64KeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public MxInt64KeyClause(string op, KeySchema sch, MxInt64KeyBase item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        public MxInt64KeyClause(string op, KeySchema sch, MxInt64KeyBase lb, MxInt64KeyBase up)
            : base(op, sch.Code, lb, up)
        {
            Schema = sch;
        }

        public MxInt64KeyClause(string op, KeySchema sch, IEnumerable<MxInt64KeyBase> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Reached when three or more keys are passed one by one, or when an array is passed; one
        /// or two separate keys bind to the single-value or bounds constructors instead.
        /// </summary>
        public MxInt64KeyClause(string op, KeySchema sch, params MxInt64KeyBase[] items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
    }

    /// <summary>
    /// Clause over IRelatedEntryObject values tied to a RelatedEntrySchema.
    /// </summary>
    public class RelatedEntryClause : ValueClause<IRelatedEntryObject>
    {

        RelatedEntrySchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public RelatedEntrySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public RelatedEntryClause(string op, RelatedEntrySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public RelatedEntryClause(string op, RelatedEntrySchema sch, IRelatedEntryObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public RelatedEntryClause(string op, RelatedEntrySchema sch, IRelatedEntryObject lb, IRelatedEntryObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public RelatedEntryClause(string op, RelatedEntrySchema sch, IEnumerable<IRelatedEntryObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Shows OP and Code.ToString() with a fixed suffix, not the values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Clause over IRecentEntryObject values tied to a RecentEntrySchema.
    /// </summary>
    public class RecentEntryClause : ValueClause<IRecentEntryObject>
    {

        RecentEntrySchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public RecentEntrySchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public RecentEntryClause(string op, RecentEntrySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public RecentEntryClause(string op, RecentEntrySchema sch, IRecentEntryObject obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public RecentEntryClause(string op, RecentEntrySchema sch, IRecentEntryObject lb, IRecentEntryObject ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public RecentEntryClause(string op, RecentEntrySchema sch, IEnumerable<IRecentEntryObject> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }


    /// <summary>
    /// Clause over PermissionsField values tied to a PermissionsSchema.
    /// </summary>
    public class PermissionsClause : ValueClause<PermissionsField>
    {

        PermissionsSchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public PermissionsSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public PermissionsClause(string op, PermissionsSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public PermissionsClause(string op, PermissionsSchema sch, PermissionsField obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public PermissionsClause(string op, PermissionsSchema sch, PermissionsField lb, PermissionsField ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public PermissionsClause(string op, PermissionsSchema sch, IEnumerable<PermissionsField> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Clause over IRole values tied to a RoleSchema; like the other schema clauses, it prints OP
    /// and the code with a fixed suffix.
    /// </summary>
    public class RoleClause : ValueClause<IRole>
    {

        RoleSchema schema;
        /// <summary>
        /// Gets the field schema.
        /// </summary>
        public RoleSchema Schema
        {
            get
            {
                return schema;
            }
            protected set
            {
                schema = value;
            }
        }
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public RoleClause(string op, RoleSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        public RoleClause(string op, RoleSchema sch, IRole obj)
            : base(op, sch.Code, obj)
        {
            Schema = sch;
        }

        public RoleClause(string op, RoleSchema sch, IRole lb, IRole ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        public RoleClause(string op, RoleSchema sch, IEnumerable<IRole> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }
        public override string ToString()
        {
            return string.Format("{0} {1} (query json)", OP, Schema.Code.ToString());
        }
    }

}
