/*
 * StringItem is one entry of a string enumeration: its text plus an inactive flag, a sort value, a
 * requester and a creator. It can be copied into another StringItem, and its equality covers all
 * five fields, while its hash and ETag use only the text. Through IMxCustomCompare it offers its
 * sort value, or its display text when that is empty, as the string to order by.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class StringItem : MxValue, IMxCustomCompare
    {
        // fields
        private StringItemSchema _schema;
        private String _value;
        private Boolean _inactive;
        private String _sortValue;
        private UidKey _requestedBy;
        private UidKey _creator;

        public StringItemSchema Schema {
            get {
                return _schema;
            }
            protected set {
                _schema = value;
            }
        }

        /// <summary>
        /// Only Value decides HasValue; an item with just a sort value or UID keys set still
        /// reports no value.
        /// </summary>
        public override bool HasValue { get { return (Value != null); } }
        
        // properties
        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Boolean Inactive
        {
            get { return _inactive; }
            set { _inactive = value; }
        }

        public String SortValue
        {
            get { return _sortValue; }
            set { _sortValue = value; }
        }

        public UidKey RequestedBy
        {
            get { return _requestedBy; }
            set { _requestedBy = value; }
        }

        public UidKey Creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        public override string DisplayValue { get { return (HasValue ? Value.ToString() : ""); } }

        // constructors
        public StringItem(StringItemSchema schema)
        {
            Schema = schema;
            Value = null;
        }

        public StringItem()
        {
            Schema = null;
            Value = null;
        }

        /// <summary>
        /// Creates a schema-less item holding the given text.
        /// </summary>
        public StringItem(String v)
        {
            Schema = null;
            Value = v;
        }

        public override void Clear()
        {
            Value = null;
            Inactive = false;
            SortValue = null;
            RequestedBy = null;
            Creator = null;
        }

        /// <summary>
        /// Copies all five fields to another StringItem (the UID keys as references) and throws
        /// MxInvalidCastException for any other target type.
        /// </summary>
        public override void CopyTo(IValue o)
        {
            if (o is StringItem v)
            {
                v.Value = Value;
                v.Inactive = Inactive;
                v.SortValue = SortValue;
                v.RequestedBy = RequestedBy;
                v.Creator = Creator;
            }
            else throw new MxInvalidCastException(o, MxObjectClassType.UDFStringType);

            // Metadata is copied only if this item has already created its own.
            if (_metadata != null) ((IValue)_metadata).CopyTo(v.Metadata);
        }

        /// <summary>
        /// The ETag is the hash, which depends only on Value, so items that differ only in flags,
        /// sort value or UID keys share an ETag.
        /// </summary>
        public override int GetETag()
        {
            return this.GetHashCode();
        }

        public override void Compact(IValue o)
        {

        }
        public uint GetComparableNumber()
        {
            return 0;
        }

        /// <summary>
        /// Items with no sort value are ordered by display text, which is "" when Value is null.
        /// </summary>
        public string GetComparableString()
        {
            return string.IsNullOrEmpty(SortValue) ? DisplayValue : SortValue;
        }
        public override bool Equals(object obj)
        {

            return Equals(obj as StringItem);
        }
        public override int GetHashCode()
        {
            return Value != null ? Value.GetHashCode() : 0;
        }
        /// <summary>
        /// Compares all five fields with != (the UID keys by that operator); a null argument, or
        /// anything that is not a StringItem reaching here through Equals(object), gives false.
        /// </summary>
        public bool Equals(StringItem obj)
        {
            if (obj == null)
            {
                return false;
            }

            if ((Value != obj.Value) ||
                  (Inactive != obj.Inactive) ||
                  (SortValue != obj.SortValue) ||
                  (RequestedBy != obj.RequestedBy) ||
                  (Creator != obj.Creator))
                    return false;
            return true;
        }
    }
}
