/*
 * Holds entity keys in two forms: a text Value, or parts made of an entity type, a string Id and
 * an optional number. The Assign overloads set one form and clear the other, so a key usually
 * carries one form at a time. Equals compares the strongest form both keys share, and GetHashCode
 * groups hashes so that it stays in step with Equals. TryCreate turns either form into a typed key
 * T, and ValueToIdNumber pulls id and number from the parts or from the decoded text.
 * MxHybridEntityKey encodes KeyName, id, number and record id into its text and parses the same
 * four tokens back.
 */
using System;

namespace Valraria.Model
{
	#region MxEntityKey
    public class MxEntityKey : MxKeyBase
    {
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when the entity type, id and number
        /// are all set, or when the base class reports a value.
        /// </summary>
        public override bool HasValue { get { return HasEntityType && HasId && HasNumber || base.HasValue; } }
        public bool HasKey { get { return !string.IsNullOrEmpty(Value); } }
        public bool HasEntityType { get { return EntityType != EntityType.None; } }
        public bool HasId { get { return !string.IsNullOrEmpty(Id); } }
        public bool HasNumber { get { return number.HasValue; } }
        public string Id { get; protected internal set; }
        /// <summary>
        /// Reading Number while number is null throws InvalidOperationException from
        /// Nullable&lt;int&gt;.Value, so check HasNumber first.
        /// </summary>
        public int Number { get { return number.Value; } protected set { number = value; } }
        protected int? number;

        /// <summary>
        /// With an id and a number above zero this gives "Id/Number" (id "A7", number 3 gives
        /// "A7/3"). With an id and a number of zero or less it gives just the id. With no id, or an
        /// id but no number, it falls back to base.DisplayValue.
        /// </summary>
        public override string DisplayValue { get { return HasId ? HasNumber ? Number > 0 ? string.Format("{0}/{1}", Id, Number) : Id : base.DisplayValue : base.DisplayValue; } }

        #region constructors
        public MxEntityKey(MxFieldSchema schema) : base(schema)
        {
            Id = null;
            number = null;
        }

        public MxEntityKey()
        {
            Id = null;
            number = null;
        }

		/// <summary>
		/// Creates the ValrariaKey object based on string value
		/// </summary>
		/// <param name="key">String representation of a key</param>
        public MxEntityKey(string key)
        {
            this.Value = key;
            this.Id = null;
            this.number = null;
        }

        public MxEntityKey(EntityType entityType, string id, int number)
        {
            this.EntityType = entityType;
            this.Id = id;
            this.number = number;
        }

        public MxEntityKey(EntityType entityType, string id)
        {
            this.EntityType = entityType;
            this.Id = id;
            this.number = null;
        }

        public MxEntityKey(EntityType entityType)
        {
            this.EntityType = entityType;
            this.Id = null;
            this.number = null;
        }
        #endregion

        #region Object methods implementation
        public override void Clear()
        {
            EntityType = EntityType.None;
            Id = null;
            number = null;
            base.Clear();
        }
        /// <summary>
        /// Copies current object to the 
        /// given object. 
        /// </summary>
        /// <param name="o">ValrariaObject class or subclass</param>
        /// <exception cref="Valraria.Utilities.MxInvalidCastException">Thrown if cannot cast to cell type</exception>
        public override void CopyTo(IValue o)
        {
            // The target must be an MxEntityKey. It receives this key's text and parts when any of
            // them is set; a key with none of them leaves k unchanged before base.CopyTo runs.
            // EntityType.None is passed as null, and Assign maps null back to None.
            MxEntityKey k = o as MxEntityKey;
            if(k == null)
                throw new MxInvalidCastException(o, "Attempt to assign an invalid type to an entity reference");
            if(HasKey)
                k.Assign(Value, EntityType != EntityType.None ? (int?)EntityType : null, Id, number);
            else if(HasEntityType || HasId || HasNumber)
                k.Assign(Value, EntityType != EntityType.None ? (int?)EntityType : null, Id, number);
            base.CopyTo(o);
        }
        #endregion
        #region more primitive setting methods that depend on the cell type

        /// <summary>
        /// This method assigns the cell based on values passed as parameters 
        /// </summary>
        /// <param name="value">Serialized value of the cell</param>
        /// <param name="entityType">List entry EntityType</param>
        /// <param name="id">Object Id</param>
        /// <param name="number">this object number</param>
        public virtual bool Assign(string value, int? entityType, string id, int? number)
        {
            Value = value;
            // A null entityType maps to EntityType.None. A non-null int is cast without a range
            // check, so an undefined enum value is stored as it is.
            EntityType = entityType == null ? EntityType.None : (EntityType)entityType;
            Id = id;
            this.number = number;
            return true;
        }

        public virtual bool Assign(EntityType entityType, string id, int number)
        {
            // The parts overloads set Value to null, so HasKey becomes false and the key holds
            // only the parts form.
            Value = null;
            EntityType = entityType;
            Id = id;
            this.number = number;
            return true;
        }

        public virtual bool Assign(EntityType entityType, string id)
        {
            Value = null;
            EntityType = entityType;
            Id = id;
            number = null;
            return true;
        }

        public virtual bool Assign(EntityType entityType)
        {
            Value = null;
            EntityType = entityType;
            Id = null;
            number = null;
            return true;
        }

        public virtual bool Assign(MxEntityKey key)
        {
            Value = key.Value;
            EntityType = key.EntityType;
            Id = key.Id;
            number = key.number;
            return true;
        }

        public virtual bool Assign(string skey)
        {
            // Clears every part, so the key holds only the text form. Its id and number can later
            // be read back through ValueToIdNumber.
            Value = skey;
            EntityType = EntityType.None;
            Id = null;
            number = null;
            return true;
        }

        public virtual bool Assign(string id, int number)
        {
            // Rejects every id/number pair without changing the key; subclasses may override it.
            return false;
        }
        #endregion

        #region Sanity checking implementation

        public override bool TryParse(string value)
        {
            // The text form is not parsed here: any input returns false.
            return false;
        }

        public bool TryCreate<T>(out T key) where T : MxEntityKeyBase, new()
        {
            // The source is chosen by what is set. When HasKey is true, the text goes through
            // T.TryParse. When all three parts are set, they go through T.Assign. A key without a
            // full value but with an id and number uses T.Assign(id, number). A key with none of
            // these gets a fresh T. key stays null, and the result is false, when the chosen call
            // fails or when HasValue holds without text or full parts.
            key = null;
            if (HasValue)
            {
                var x = new T();
                if (HasKey)
                {
                    if (x.TryParse(Value))
                        key = x;
                }
                else if (HasEntityType && HasId && HasNumber)
                {
                    if (x.Assign(EntityType, Id, Number))
                        key = x;
                }
            }
            else if(HasId && HasNumber)
            {
                var x = new T();
                if (x.Assign(Id, Number))
                    key = x;
            }
            else
                key = new T();
            return key != null;
        }

        public static bool Validate(out string id, out int number, string _id, int _number)
        {
            id = null;
            number = 0;
            // Only an id of 1 to 23 characters is accepted. A 24-character id returns false and
            // leaves id null and number 0. The number is copied without checks.
            if (_id == null || _id.Length == 0 || _id.Length >= 24)
                return false;
            id = _id;
            number = _number;
            return true;
        }

        public static bool ValueToIdNumber(out string id, out int number, MxEntityKey key, params string[] objNames)
        {
            id = null;
            number = 0;

            // The parts take priority and are returned without going through Validate, so a long
            // id is accepted on this path.
            if (key.HasId && key.HasNumber)
            {
                id = key.Id;
                number = key.Number;
            }
            else if (key.HasValue)
            {
                try
                {
                    string[] args;
                    // The decoded text needs at least three tokens: token 1 is the id and token 2
                    // is the number. When objNames is given, AnyKeyMatches must accept the tokens
                    // first. Validate's result is not checked; success is decided by id at the
                    // end.
                    if (TryDecodeTokens(out args, key.Value) && args.Length >= 3)
                    {
                        if (objNames == null || objNames.Length == 0)
                            Validate(out id, out number, args[1], Convert.ToInt32(args[2]));
                        else if (AnyKeyMatches(args, objNames))
                            Validate(out id, out number, args[1], Convert.ToInt32(args[2]));
                    }
                }
                catch { }
            }
            return !string.IsNullOrEmpty(id);
        }

        public static bool ValueToIdNumber(Int32 entityType, MxEntityKey key, out string id, out int number)
        {
            // entityType is not used. A null objNames means no token name check is applied.
            string[] objNames = null;
            return ValueToIdNumber(out id, out number, key, objNames);
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Objects that are not MxEntityKey fall back to base.Equals.
        /// </summary>
        public override bool Equals(Object o) { return o is MxEntityKey ? Equals((MxEntityKey)o) : base.Equals(o); }
        protected bool Equals(MxEntityKey o)
        {
            //check entity type/id and compare
            if (HasEntityType && o.HasEntityType && HasId && o.HasId && HasNumber && o.HasNumber)
            {
                if (o.EntityType != EntityType)
                    return false;
                if (ModelHelpers.CompareSys(o.Id, Id) != 0)
                    return false;
                if (o.number != number)
                    return false;
                return true;
            }

            if (HasKey && o.HasKey)
            {
                if (ModelHelpers.CompareSys(o.Value, Value) != 0)
                    return false;
                return true;
            }

            if (HasEntityType && o.HasEntityType && HasId && o.HasId)
            {
                if (o.EntityType != EntityType)
                    return false;
                if (ModelHelpers.CompareSys(o.Id, Id) != 0)
                    return false;
                return true;
            }

            if (HasEntityType && o.HasEntityType)
            {
                if (o.EntityType != EntityType)
                    return false;
                return true;
            }

            return !HasValue && !o.HasValue;
        }

        /// <summary>
        /// Keys holding full parts or text share one hash, since Equals can match either form. Keys
        /// that Equals matches on type alone can still hash differently when only one of them holds an id.
        /// </summary>
        public override int GetHashCode()
        {
            int h = 19;

            if (HasKey || (HasEntityType && HasId && HasNumber))
                return h;

            // Example: a key with entity type 4 and no id or number gives 19 * 31 + 4 = 593.
            if (HasEntityType)
                h = h * 31 + (int)EntityType;

            if (HasId)
                h = h * 31 + Id.GetHashCode();

            if (HasNumber)
                h = h * 31 + Number;

            return h;
        }

        public override String ToString()
        {
            // With all parts this gives "Id/Number, Type: T)", for example "A7/3, Type: T)". With
            // a value but not every part it gives the text. Without a value it gives the type,
            // with the id when one is set, or "-" when there is no type.
            return HasValue
                        ? HasEntityType && HasId && HasNumber ? Id + "/" + Number.ToString() + ", Type: " + EntityType.ToString() + ")" : Value
                        : HasEntityType
                            ? HasId ? "Entity: " + Id + ", Type: " + EntityType.ToString() + ")" : "Type: " + EntityType.ToString() + ")"
                            : "-";
        }
        #endregion
    }
    #endregion

	#region MxHybridEntityKey
    public abstract class MxHybridEntityKey : MxKey
    {
        /// <summary>
        /// Subclasses supply this name. Assign writes it as the first encoded token and TryParse
        /// requires it there.
        /// </summary>
        protected abstract string KeyName { get; }
        public int RecordId { get; protected set; }
        public string Id { get; protected set; }
        public int Number { get; protected set; }

        #region constructors
        public MxHybridEntityKey(KeySchema schema) : base(schema)
        {
            RecordId = 0;
            Id = null;
            Number = 0;
        }
        public MxHybridEntityKey()
        {
            RecordId = 0;
            Id = null;
            Number = 0;
        }
        public MxHybridEntityKey(string skey)
        {
            // KeyName is abstract and is read here while the base class is still being
            // constructed, so a subclass must return it without relying on its own constructor
            // having run. An unparsable string throws InvalidKeyException.
            if (!TryParse(skey))
                throw new InvalidKeyException(KeyName, skey);
        }
        public MxHybridEntityKey(int recordId, string id, int no)
        {
            // Throws InvalidKeyException when Assign rejects the parts, for example a record id of
            // 0 or an empty id.
            if (!Assign(recordId, id, no))
                throw new InvalidKeyException(KeyName, id + "/" + no.ToString());
        }
        #endregion

        #region Object methods implementation
        public override void Clear()
        {
            RecordId = 0;
            Id = null;
            Number = 0;
            base.Clear();
        }

        public override String ToString()
        {
            // Shown as "id/number (recordId)", for example "A7/3 (12)". Whether a value is present
            // is decided by the base class.
            return HasValue
                        ? string.Format("{0}/{1} ({2})", Id, Number, RecordId)
                        : "-";
        }
        #endregion

        #region unsafe set/assign methods

        public virtual bool Assign(int recordId, string id, int no)
        {
            // A record id of 0, or a null or empty id, is rejected and the key is left unchanged;
            // negative record ids pass. Otherwise the parts are joined by dots as KeyName, id,
            // number, record id. For example, id "A7", no 3 and recordId 12 give "KeyName.A7.3.12"
            // before encoding.
            if (recordId == 0 || string.IsNullOrEmpty(id))
                return false;
            Value = EncodeUrlSafeBase64(KeyName + "." + id + "." + Convert.ToString(no) + "." + Convert.ToString(recordId));
            RecordId = recordId;
            Id = id;
            Number = no;
            return true;
        }
        #endregion

        #region Sanity checking implementation

        /// <summary>
        /// This method tries to set the key based on string value (with validation).
        /// </summary>
        /// <param name="key">String to parse</param>
        /// <returns>True when string is in valid valraria object format</returns>
        public override bool TryParse(string key)
        {
            try
            {
                string[] args;
                if (!TryDecodeTokens(out args, key))
                    return false;
                // Four tokens are expected, in the order Assign writes them. Unlike Assign,
                // parsing does not reject a record id of 0.
                if (args.Length != 4)
                    return false;
                if (!FirstKeyEquals(args, KeyName))
                    return false;
                Value = key;
                Id = args[1];
                Number = Convert.ToInt32(args[2]);
                RecordId = Convert.ToInt32(args[3]);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
    #endregion
}
