namespace QuaneTec.Client.Object
{
	using System;
	using System.Linq;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents the unique key of CfgSettings.
	/// </summary>
	public class ConfigurationSettingKey : MxKey
	{
		/// <summary>
		/// EntityType
		/// </summary>
		public int EntityType { get { return 61; } }
		/// <summary>
		/// Id
		/// </summary>
		public int Id { get; protected set; } = 0;

		/// <summary>
		/// FieldCode1
		/// </summary>
		public String Code1 { get; protected set; } = null;

		/// <summary>
		/// FieldCode2
		/// </summary>
		public String Code2 { get; protected set; } = null;

		/// <summary>
		/// FieldCode3
		/// </summary>
		public String Code3 { get; protected set; } = null;

		/// <summary>
		/// FieldCode4
		/// </summary>
		public String Code4 { get; protected set; } = null;


		/// <summary>
		/// Determines whether this instance has a value.
		/// </summary>
		/// <value><c>true</c> if this instance has value; otherwise, <c>false</c>.</value>
		public override Boolean HasValue
		{
			get
			{
				// A key with Id 0 still has a value when any code has one. This is how code-only
				// keys are told apart from empty keys.
				if (Id != 0) return true;
				if (!String.IsNullOrEmpty(Code1)) return true;
				if (!String.IsNullOrEmpty(Code2)) return true;
				if (!String.IsNullOrEmpty(Code3)) return true;
				if (!String.IsNullOrEmpty(Code4)) return true;

				return false;
			}
		}


		public ConfigurationSettingKey()
		{
			Id = 0;
			Code1 = null;
			Code2 = null;
			Code3 = null;
			Code4 = null;
		}

		/// <summary>
		/// Initializes a new instance of the "ConfigurationSettingKey" class.
		/// </summary>
		/// <param name="id">Unique ID for a specific Setting</param>
		public ConfigurationSettingKey(int id)
		{
			// Assign(int) always returns true, so this constructor never throws.
			if (!Assign(id)) throw new InvalidProgramException();
		}

		/// <summary>
		/// Initializes a new instance of the "ConfigurationSettingKey" class.
		/// </summary>
		/// <param name="c1">category</param>
		/// <param name="c2">sub-category</param>
		/// <param name="c3">sub-category</param>
		/// <param name="c4">subsub-category</param>
		public ConfigurationSettingKey(string c1, string c2, string c3, string c4)
		{
			if (!Assign(c1, c2, c3, c4)) throw new InvalidProgramException();
		}

		/// <summary>
		/// Clear all value.
		/// </summary>
		public override void Clear()
		{
			Id = 0;
			Code1 = null;
			Code2 = null;
			Code3 = null;
			Code4 = null;
			// The fields are reset before base.Clear runs.
			base.Clear();
		}

		#region Assign

		/// <summary>
		/// Copy the key values from another configuration setting key
		/// </summary>
		/// <param name="key">key to copy</param>
		public void Assign(ConfigurationSettingKey key)
		{
			// Value is copied as well as the parts, so the packed form stays consistent with them.
			Value = key.Value;
			Id = key.Id;
			Code1 = key.Code1;
			Code2 = key.Code2;
			Code3 = key.Code3;
			Code4 = key.Code4;
		}

		/// <summary>
		/// Generate unique key with id
		/// </summary>
		/// <param name="Id">unique id</param>
		/// <returns>Status</returns>
		public bool Assign(int Id)
		{
			// The codes are set to empty strings, not null, so that parsed and assigned keys
			// compare the same way. For example, Id 5 packs "CfgSetting\t5\t\t\t\t". That string
			// has the same six-part layout that the other overloads use.
			Value = MxKey.Pack("CfgSetting" + "\t" + Id + "\t" + "" + "\t" + "" + "\t" + "" + "\t" + "");
			this.Id = Id;
			this.Code1 = ""; this.Code2 = ""; this.Code3 = ""; this.Code4 = "";
			return true;
		}

		/// <summary>
		/// Generate unique id with category code
		/// </summary>
		/// <param name="id">unique id</param>
		/// <param name="c1">first category code</param>
		/// <param name="c2">Second category code</param>
		/// <param name="c3">third category code</param>
		/// <param name="c4">fourth category code</param>
		/// <returns>Status</returns>
		public bool Assign(int id, string c1, string c2, string c3, string c4)
		{
			// When the codes are null they are replaced by "", both in the packed value and in the
			// stored fields.
			Value = MxKey.Pack("CfgSetting" + "\t" + id + "\t" + (c1 ?? "") + "\t" + (c2 ?? "") + "\t" + (c3 ?? "") + "\t" + (c4 ?? ""));
			this.Id = id;
			this.Code1 = c1 ?? ""; this.Code2 = c2 ?? ""; this.Code3 = c3 ?? ""; this.Code4 = c4 ?? "";
			return true;
		}

		/// <summary>
		/// Generate unique id with category code
		/// </summary>
		/// <param name="c1">first category code</param>
		/// <param name="c2">Second category code</param>
		/// <param name="c3">third category code</param>
		/// <param name="c4">fourth category code</param>
		/// <returns>Status</returns>
		public bool Assign(string c1, string c2, string c3, string c4)
		{
			// Id is fixed at 0, which marks this as a code-only key. Equals and ToString then
			// compare the codes instead of the id.
			Value = MxKey.Pack("CfgSetting" + "\t" + 0 + "\t" + (c1 ?? "") + "\t" + (c2 ?? "") + "\t" + (c3 ?? "") + "\t" + (c4 ?? ""));
			this.Id = 0;
			this.Code1 = c1 ?? ""; this.Code2 = c2 ?? ""; this.Code3 = c3 ?? ""; this.Code4 = c4 ?? "";
			return true;
		}

		#endregion Assign

		#region Parse

		/// <summary>
		/// Try parse value to key information.
		/// Key value is base64 encode with format as:
		/// <para>1. Object name		</para>
		/// <para>2. Setting id		    </para>
		/// <para>3. First Category code</para>
		/// <para>4. Second Category code</para>
		/// <para>5. Third Category code </para>
		/// <para>6. Fourth Category code</para>
		/// </summary>
		/// <param name="key">Value encrypt by base64.</param>
		/// <returns>Parse status.</returns>
		public override bool TryParse(string key)
		{
			// A key must unpack into exactly six parts: the name, the id and four codes. A
			// non-numeric id throws inside the try, and the method returns false.
			try
			{
				if (!Unpack(out string[] packs, key)) return false;
				if (packs.Length != 6) return false;
				if (!IsForObject(packs, "CfgSetting")) return false;

				Value = key;
				// Value has already been set at this point, so a failed conversion leaves Value
				// changed while the parts stay as they were.
				Id=Convert.ToInt32(packs[1]);
				Code1 = packs[2];
				Code2 = packs[3];
				Code3 = packs[4];
				Code4 = packs[5];
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		#endregion Parse

		/// <summary>
		/// Determines whether this instance is equal to the supplied object.
		/// </summary>
		/// <remarks>Objects are equal by id.</remarks>
		/// <param name="obj">The object to compare this instance with.</param>
		/// <returns>true if equal; false otherwise.</returns>
		public override bool Equals(object obj)
		{
			var o = obj as ConfigurationSettingKey;
			if (o == null) return false;
			// What is compared depends on this key's Id. If it is 0, the four codes are compared
			// without regard to case and the other key's Id is ignored. Otherwise only the Ids are
			// compared.
			if (Id == 0)
			{
				if (!MX.CaselessSysEqual(Code1, o.Code1)) return false;
				if (!MX.CaselessSysEqual(Code2, o.Code2)) return false;
				if (!MX.CaselessSysEqual(Code3, o.Code3)) return false;
				if (!MX.CaselessSysEqual(Code4, o.Code4)) return false;
			}
			else
			{
				if (Id != o.Id) return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>Hash value.</returns>
		public override int GetHashCode()
		{
			// GetHashCode follows the rules that Equals applies: the Id when it is set, otherwise
			// the four codes without regard to case.
			if (Id != 0) return Id.GetHashCode();
			unchecked
			{
				int h = 17;
				h = h * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(Code1 ?? "");
				h = h * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(Code2 ?? "");
				h = h * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(Code3 ?? "");
				h = h * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(Code4 ?? "");
				return h;
			}
		}

		public override string ToString()
		{
			string s;
			if (HasValue)
			{
				// Code-only keys print as, for example, "1:A,2:B,3:,4:"; keys with an id print
				// just the id.
				if (Id == 0)
				{
					s = String.Format("1:{0},2:{1},3:{2},4:{3}", Code1, Code2, Code3, Code4);
				}
				else
				{
					s = String.Format("{0}", Id);
				}
			}
			else
			{
				s = "NoValue";
			}
			return s;
		}
	}
}
