using System;
using System.Linq;


namespace QuaneTec.Client.Object {

	/// <summary>
	/// Base for keys packed as "type\tid\tnumber" with a fixed type name, checked on parse.
	/// </summary>
	public abstract class MxEntityKeyBase : MxEntityKey {

		protected string keyType;

		public MxEntityKeyBase(string keyType) {
			this.keyType = keyType;
		}

		/// <summary>
		/// A non-empty packed value wins over the parts; with no value, a number is required and
		/// the entity type is optional.
		/// </summary>
		public override bool Assign(string value, int? entityType, string id, int? number) {
			if (string.IsNullOrEmpty(value)) {
				if (entityType != null && number != null) {
					return Assign((MX.EntityType) entityType, id, (int) number);
				}

				if (number != null) {
					return Assign(id, (int) number);
				}

				return false;
			}

			return TryParse(value);
		}

		public override bool Assign(MX.EntityType entityType, string id, int number) {
			// Parts for another entity type are rejected, not converted.
			if (entityType != EntityType) {
				return false;
			}

			return Assign(id, number);
		}

		/// <summary>
		/// A key without a number cannot be packed, so these partial forms always fail.
		/// </summary>
		public override bool Assign(MX.EntityType entityType, string id) => false;

		public override bool Assign(MX.EntityType entityType) => false;

		public override bool Assign(MxEntityKey key) {
			// A packed value is parsed; otherwise all three parts must be present.
			if (key.HasKey) {
				return TryParse(key.Value);
			}

			if (key.HasEntityType && key.HasId && key.HasNumber) {
				return Assign(key.EntityType, key.Id, key.Number);
			}

			return false;
		}

		public override bool Assign(string skey) => TryParse(skey);

		public override bool Assign(string id, int number) {
			if (string.IsNullOrEmpty(id)) {
				return false;
			}

			// Sets EntityType, Id and Number, then packs them; e.g. "Import", "7", 3 packs
			// "Import\t7\t3".
			if (!base.Assign(EntityType, id, number)) {
				return false;
			}

			Value = MxKey.Pack(keyType + "\t" + id + "\t" + Convert.ToString(number));
			return true;
		}

		public override bool TryParse(string value) {
			try {
				if (!MxKey.Unpack(out string[] split, value)) {
					return false;
				}

				// Needs exactly three parts: type name, id and number.
				if (split.Length != 3) {
					return false;
				}

				if (!MxKey.IsForObject(split, keyType)) {
					return false;
				}

				// Fields are set only after every check passes, so a failed parse leaves the old
				// key.
				Value = value;
				Id = split[1];
				Number = Convert.ToInt32(split[2]);
			}
			catch {
				return false;
			}

			return true;
		}

		public override bool Equals(object obj) {
			if (!(obj is MxEntityKeyBase t)) {
				return false;
			}

			// Compares id without regard to case, plus number; entity type and packed value are
			// ignored.
			return MX.CaselessSysEqual(Id, t.Id) && number == t.number;
		}

		public override int GetHashCode() => number.GetHashCode();

		public override string ToString() {
			if (HasValue) {
				// Shows "id:number", e.g. "7:3".
				return $"{Id}:{Number}";
			}

			return "NoValue";
		}
	}

	/// <summary>
	/// A key held as a packed string, as separate parts, or both; it has a value if either form is
	/// complete.
	/// </summary>
	public class MxEntityKey : MxKey {

		protected int? number;

		/// <summary>
		/// There is an value, either a key, or parts that can be used to create one
		/// </summary>
		public override bool HasValue {
			get {
				// All three parts count as a value even without a packed string.
				if (HasEntityType && HasId && HasNumber) {
					return true;
				}
				return base.HasValue;
			}
		}

		/// <summary>
		/// There is a value representing a key
		/// </summary>
		public bool HasKey => !string.IsNullOrEmpty(Value);

		/// <summary>
		/// There is an entity type
		/// </summary>
		public bool HasEntityType => 0 != (uint) EntityType;

		/// <summary>
		/// There is an object id value
		/// </summary>
		public bool HasId => !string.IsNullOrEmpty(Id);

		/// <summary>
		/// There is a number value
		/// </summary>
		public bool HasNumber => (number != null);

		/// <summary>
		/// The entity type
		/// </summary>
		public MX.EntityType EntityType { get; protected set; }

		/// <summary>
		/// The object row id or user id. Iff EntityType is not User.
		/// </summary>
		public string Id { get; protected set; }

		/// <summary>
		/// the revision number
		/// </summary>
		public int Number {
			// Throws if no number is set; check HasNumber first.
			get => number.Value;
			protected set => number = value;
		}

		public MxEntityKey() {
			EntityType = MX.EntityType.Unknown;
			Id = null;
			number = null;
		}

		public MxEntityKey(string key) {
			Value = key;
			EntityType = MX.EntityType.Unknown;
			Id = null;
			number = null;
		}

		public MxEntityKey(MX.EntityType entityType, string id, int number) {
			EntityType = entityType;
			Id = id;
			this.number = number;
		}

		/// <summary>
		/// Clears the key
		/// </summary>
		public override void Clear() {
			// Parts are cleared before base.Clear resets the packed value.
			EntityType = MX.EntityType.Unknown;
			Id = null;
			number = null;
			base.Clear();
		}

		/// <summary>
		/// This clones this value in to another
		/// </summary>
		/// <param name="o">The target to clone to</param>
		/// <exception cref="InvalidCastException">If the target type is invalid</exception>
		public override void CloneTo(MxObject o) {
			var dst = o as MxEntityKey;
			if (dst == null) {
				throw new InvalidCastException();
			}

			// Copies only into an empty target; a target that already has a value is left as is.
			if (HasValue && !dst.HasValue) // copy to empty only
			{
				dst.Value = Value;
				dst.EntityType = EntityType;
				dst.Id = Id;
				dst.number = number;
			}
		}

		/// <summary>
		/// Initializes from the data of a key string
		/// </summary>
		/// <param name="value">The key or key parts.</param>
		/// <param name="entityType">The entity type</param>
		/// <param name="id">The object id value</param>
		/// <param name="number">The revision number</param>
		/// <returns>Whether it was initialized</returns>
		/// <remarks>Reimplement in derived class to create one from the provided data. Call base to initialize keyValue if provided.</remarks>
		public virtual bool Assign(string value, int? entityType, string id, int? number) {
			// Stores everything as given with no check; derived keys override this to parse or
			// pack.
			this.Value = value;
			EntityType = (entityType == null) ? MX.EntityType.Unknown : (MX.EntityType) entityType;
			Id = id;
			this.number = number;
			return true;
		}

		/// <summary>
		/// Initializes from the data of another value
		/// </summary>
		/// <param name="entityType">TThe entity type</param>
		/// <param name="id">The object row id or user id. Iff EntityType is not User.</param>
		/// <param name="number">The revision number</param>
		/// <returns>Whether it was initialized</returns>
		/// <remarks>Reimplement in derived class to create one from the provided data. Call base to initialize value.</remarks>
		public virtual bool Assign(MX.EntityType entityType, string id, int number) {
			// Drops the packed value so it cannot disagree with the new parts.
			Value = null;
			EntityType = entityType;
			Id = id;
			this.number = number;
			return true;
		}

		/// <summary>
		/// Initializes from the provided entity type and id
		/// </summary>
		/// <param name="entityType">he entity type</param>
		/// <param name="id">The object row id or user id. Iff EntityType is not User.</param>
		/// <remarks>This is only valid for derived types using the default entityType</remarks>
		public virtual bool Assign(MX.EntityType entityType, string id) {
			Value = null;
			EntityType = entityType;
			Id = id;
			number = null;
			return true;
		}

		/// <summary>
		/// Initializes from a non-null entity object type
		/// </summary>
		/// <param name="entityType">The entity type</param>
		/// <remarks>This is only valid for derived types with a non-null entityType and the returned key may not be complete</remarks>
		public virtual bool Assign(MX.EntityType entityType) {
			Value = null;
			EntityType = entityType;
			Id = null;
			number = null;
			return true;
		}

		/// <summary>
		/// Initializes from the provided entryKey
		/// </summary>
		/// <param name="key">The entity key to initialize with</param>
		public virtual bool Assign(MxEntityKey key) {
			// Copies the raw nullable number, so a key without a number stays without one.
			EntityType = key.EntityType;
			Id = key.Id;
			number = key.number;
			Value = key.Value;
			return true;
		}

		/// <summary>
		/// Initializes from a key string value
		/// </summary>
		/// <param name="skey">The key value</param>
		/// <remarks>Use  TryParse(string key) if the value is normally a key xvalue and may not be an old-style [id]:[number] value</remarks>
		public override bool Assign(string skey) {
			// Stores the string without parsing and clears the parts.
			Value = skey;
			EntityType = MX.EntityType.Unknown;
			Id = null;
			number = null;
			return true;
		}

		/// <summary>
		/// Initializes from a default entity type and a string
		/// </summary>
		public virtual bool Assign(string id, int number) => false;

		/// <summary>
		/// Parses the data out of a key string
		/// </summary>
		/// <param name="value">The key to initialize with</param>
		/// <returns>Whether the key was parsed</returns>
		public override bool TryParse(string value) => false;

		/// <summary>
		/// Create a typed key from another
		/// </summary>
		/// <typeparam name="T">The target type</typeparam>
		/// <param name="key">The created value</param>
		/// <returns>Whether a new value was created</returns>
		public bool TryCreate<T>(out MxEntityKey key) where T : MxEntityKeyBase, new() {
			// An empty source yields a new empty T and success; a source with a value yields T
			// only if T accepts its packed value or its full parts.
			if (HasValue) {
				var t = new T();
				if (!HasKey) {
					if (HasEntityType && HasId && HasNumber) {
						key = t.Assign(EntityType, Id, Number) ? (MxEntityKey) t : null;
					}
					else {
						key = null;
					}
				}
				else
					key = t.TryParse(Value) ? (MxEntityKey) t : null;
			}
			else
				key = new T();

			return key != null;
		}

		/// <summary>
		/// Whether obj matches this key.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public override bool Equals(object o) {
			// Every part must match and base.Equals is checked too; id compares without regard to
			// case.
			if (!(o is MxEntityKey other)) {
				return false;
			}

			if (other.EntityType != EntityType) {
				return false;
			}

			if (!MX.CaselessSysEqual(other.Id, Id)) {
				return false;
			}

			if (other.number != number) {
				return false;
			}

			return base.Equals(o);
		}

		/// <summary>
		/// A computed key
		/// </summary>
		/// <returns>An int representing the key value</returns>
		public override int GetHashCode() {
			// Mixes only the parts that are present, with seed 19 and factor 31. Id hashing ignores
			// case, as Equals does.
			var hash = 19;

			if (HasKey) {
				hash = (hash * 31) + Value.GetHashCode();
			}
			if (HasEntityType) {
				hash = (hash * 31) + (int) EntityType;
			}

			if (HasId) {
				hash = (hash * 31) + StringComparer.OrdinalIgnoreCase.GetHashCode(Id);
			}

			if (HasNumber) {
				hash = (hash * 31) + Number;
			}

			return hash;
		}

		/// <summary>
		/// Returns a string version of this value
		/// </summary>
		/// <returns>string representation of this value</returns>
		public override string ToString() {
			string s;
			// Format is "id:number (type)|packed", with "?" for any missing part.
			if (HasValue) {
				s = "";
				s += HasId ? Id : "?";
				s += ":";
				s += HasNumber ? Convert.ToString(Number) : "?";
				s += " ";
				s += "(";
				s += HasEntityType ? EntityType.ToString() : "?";
				s += ")";
				s += "|";
				s += HasKey ? Value : "?";
			}
			else if (HasEntityType || HasId || HasNumber) {
				s = "NoValue - ";
				s += HasId ? Id : "?";
				s += ":";
				s += HasNumber ? Convert.ToString(Number) : "?";
				s += " ";
				s += "(";
				s += HasEntityType ? EntityType.ToString() : "?";
				s += ")";
				s += "|";
				s += HasKey ? Value : "?";
			}
			else {
				s = "NoValue";
			}

			return s;
		}

		public virtual string GetDefaultEntryUid() => null;
	}

	// Represents the schema of an EntityInt32Key
	public sealed class MxEntityInt32KeySchema : MxSchema {

		/// <summary>
		/// Builds each key object, so the concrete key type comes from the caller.
		/// </summary>
		private Func<MxEntityInt32Key> KeyCreator;

		public MxEntityInt32KeySchema(MxEnvironment env, FieldCode code, Func<MxEntityInt32Key> keyCreator) : base(env,
			code) {
			KeyCreator = keyCreator;
		}

		public MxEntityInt32KeySchema(MxEnvironment env, FieldCode code, Func<MxEntityInt32Key> keyCreator, SchemaEntry o)
			: base(env, code, o) {
			KeyCreator = keyCreator;
		}

		public override MxObject CreateObject() => KeyCreator();
	}

	// Defines the 'key' property of an entity2
	public abstract class MxEntityInt32Key : MxEntityKeyBase {

		// The record id.
		public int RecordId { get; protected set; }

		public MxEntityInt32Key(string keyType) : base(keyType) {
			// Every int32 entity key starts as Product.
			EntityType = MX.EntityType.Product;
			RecordId = 0;
		}

		/// <summary>
		/// Clears the key
		/// </summary>
		public override void Clear() {
			RecordId = 0;
			base.Clear();
			EntityType = MX.EntityType.Product;
		}

		/// <summary>
		/// Initializes from the data of another value
		/// </summary>
		/// <param name="id">The object row id or user id. Iff EntityType is not User.</param>
		/// <param name="number">The revision number</param>
		/// <param name="recordId">The record id</param>
		/// <returns>Whether it was initialized</returns>
		/// <remarks> Reimplement in derived class to create one from the provided data. Call base to initialize value.</remarks>
		public virtual bool Assign(string id, int number, int recordId) {
			if (string.IsNullOrEmpty(id)) {
				return false;
			}

			// A zero record id is rejected. The record id is kept and packed into Value, which
			// TryParse reads with four parts.
			if (recordId == 0) {
				return false;
			}

			if (!base.Assign(EntityType, id, number)) {
				return false;
			}

			Value = MxKey.Pack(keyType + "\t" + id + "\t" + Convert.ToString(number) + "\t" + Convert.ToString(recordId));
			RecordId = recordId;
			return true;
		}

		public override bool TryParse(string value) {
			try {
				if (!MxKey.Unpack(out string[] split, value)) {
					return false;
				}

				// Needs exactly four parts: type, id, number and record id.
				if (split.Length != 4) {
					return false;
				}

				if (!MxKey.IsForObject(split, keyType)) {
					return false;
				}

				Value = value;
				Id = split[1];
				Number = Convert.ToInt32(split[2]);
				RecordId = Convert.ToInt32(split[3]);
			}
			catch {
				return false;
			}

			return true;
		}

		public override string ToString() {
			if (HasValue) {
				// Shows "id:number|record", e.g. "7:3|12".
				return $"{Id}:{Number}|{RecordId}";
			}

			return "NoValue";
		}
	}
}
