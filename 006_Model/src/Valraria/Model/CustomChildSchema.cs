/*
 * Defines the schema for custom child records. The constructor sets the version and the entry
 * flag. AddProperty registers a fixed set of fields, each through Add with a factory lambda, and
 * then adds user-defined fields read through AContext.UdfDefinitionAccess.
 * PreReadDynamicProperties makes the same UDF reads ahead of time, by code or in full.
 * CreateObject builds CustomChildObject instances bound to this schema, and GetDisplayValue and
 * Validate act on those objects.
 */
namespace Valraria.Model
{
	using Valraria.Model.Access;

	public class CustomChildSchema : UdfObjectSchema
	{
		/// <summary>
		/// Every instance gets version 1.4 in the constructor; the field is static readonly, so all
		/// schemas of this type share one VersionInfo.
		/// </summary>
		public static readonly VersionInfo Version_Current = new VersionInfo(1, 4);

		public override string ValrariaType
		{
			get { return "custom"; }
		}

		public CustomChildSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code, ClientType.Custom)
		{
			Version = Version_Current;
			Entry = true;
		}

		public override T CreateObject<T>()
		{
			// Returns an object only when T is CustomChildObject or one of its base types or
			// interfaces; for example, T = object gets a new CustomChildObject. Any unrelated T
			// gets null rather than an exception.
			return typeof(T).IsAssignableFrom(typeof(CustomChildObject)) ? new CustomChildObject(this) as T : null;
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			var o = new Valraria.Data.CustomChild();
			if (includeLabels) o.SetFieldLabels(AContext.AddressBookKey, AContext.CurrentUserId);

			//Core Field  
			Add(new FieldCode(Code, StringTableLoader.GetString(16533)), c => new MxEntityKeySchema(StringTableLoader.GetString(10161), AContext, c, k => new CustomChildKey(k))
			{
				Queryable = new string[]
				{
					StringTableLoader.GetString(18245),
					StringTableLoader.GetString(18241),
					StringTableLoader.GetString(18253),
					StringTableLoader.GetString(18249),
					StringTableLoader.GetString(18262),
					StringTableLoader.GetString(18270)
				},
				Sortable = true
			}, propertyName);
			// Each Add takes a FieldCode under this schema's Code, a factory lambda that receives
			// that code as c, and the requested propertyName. Each field passes the same
			// propertyName along.
			Add(new FieldCode(Code, "cui_textid"), c => new MutableKeySchema(AContext, c) { Sortable = true }, propertyName);
			// Assignable is false here, as it also is for cus_secstatus and cus_bmxvstat below.
			Add(new FieldCode(Code, "cui_owner"), c => new MutableObjectSchema(AContext, c) { Assignable = false }, propertyName);
			// The string fields set MaxLength per field: 24 for the code, 80 for the description,
			// 1024 for cus_bupdate and 255 for the cus_m* fields.
			Add(new FieldCode(Code, "cus_code"), c => new StringSchema(AContext, c) { ResourceId = "ID_CODE", Name = "cus_code", MaxLength = 24, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_desc"), c => new StringSchema(AContext, c) { ResourceId = "ID_DESCRIPTION", Name = "cus_desc", MaxLength = 80, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_bupdate"), c => new StringSchema(AContext, c) { ResourceId = "ID_NOTE", Name = "cus_bupdate", MaxLength = 1024, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_owner"), c => new UidSchema(AContext, c) { ResourceId = "ID_OWNER", Name = "cus_owner", HasOption = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_date"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_CREATED_DATE", Name = "cus_date", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_relby"), c => new UidSchema(AContext, c) { ResourceId = "ID_UPDATED_ID", Name = "cus_relby", HasOption = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_reldate"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_UPDATED_DATE", Name = "cus_reldate", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_secaccess"), c => new SecAccess2LvlSchema(AContext, c), propertyName);
			Add(new FieldCode(Code, "cus_secstatus", new string[] { "cus_secstatus" }), c => new SecStatus2LvlApplSchema(AContext, c) { Assignable = false }, propertyName);
			Add(new FieldCode(Code, "cus_mxupd"), c => new StringSchema(AContext, c) { ResourceId = "ID_LAST_USER_ID_UPDATED", Name = "cus_mxupd", MaxLength = 255, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mdup"), c => new StringSchema(AContext, c) { ResourceId = "ID_LAST_COMPUTER_NAME_UPDATED", Name = "cus_mdup", MaxLength = 255, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mdmod"), c => new StringSchema(AContext, c) { ResourceId = "ID_LAST_DATABASE_MODIFIED", Name = "cus_mdmod", MaxLength = 255, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mmmod"), c => new StringSchema(AContext, c) { ResourceId = "ID_LAST_DATABASE_MODIFIED_FROM", Name = "cus_mmmod", MaxLength = 255, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mxcnt"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_UPDATE_COUNT", Name = "cus_mxcnt", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_verno"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_VERIFY_COUNTER", Name = "cus_verno", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mxcntp"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_HANDHELD_UPDATE_CTR", Name = "cus_mxcntp", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mxcntd"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_DKTOP_UPDATE_CTR", Name = "cus_mxcntd", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_mxcntl"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_LAPTOP_UPDATE_CTR", Name = "cus_mxcntl", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_ccupdm"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_LAST_UPDATETO_CENTRAL", Name = "cus_ccupdm", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_ccupdy"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_LASTUPDATE_TO_CENTRAL_MY", Name = "cus_ccupdy", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_ccpadm"), c => new IntegerSchema(AContext, c) { ResourceId = "ID_LAST_PROCESSED_MESSAGE", Name = "cus_ccpadm", Sortable = true }, propertyName);
			// The fields from here through cus_bmxpoid set a MaxID on the FieldCode from the
			// string table before their schema is built. The numeric ones keep 8 decimal places.
			Add(new FieldCode(Code, "cui_adddelctr") { MaxID = StringTableLoader.GetString(8246) }, c => new NumericSchema(AContext, c) { ResourceId = "ID_SYNC_VERSION_CTR", Name = "cui_adddelctr", DecimalPlaces = 8, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cmv_ctr") { MaxID = StringTableLoader.GetString(10177) }, c => new NumericSchema(AContext, c) { ResourceId = "ID_SYNC_VERSION_CMV", Name = "cmv_ctr", DecimalPlaces = 8, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cmv_exec") { MaxID = StringTableLoader.GetString(10204) }, c => new NumericSchema(AContext, c) { ResourceId = "ID_SYNC_VERSION_CO_EXEC", Name = "cmv_exec", DecimalPlaces = 8, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cmv_calstd") { MaxID = StringTableLoader.GetString(10223) }, c => new NumericSchema(AContext, c) { ResourceId = "ID_SYNC_VERSION_CO_PLAN", Name = "cmv_calstd", DecimalPlaces = 8, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cmv_timestamp") { MaxID = StringTableLoader.GetString(10235) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_MASTER_CUSTOM_VIEW", Name = "cmv_timestamp", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cas_timestamp") { MaxID = StringTableLoader.GetString(10123) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_CHANGE_LIST_SUMMARY", Name = "cas_timestamp", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cui_synctimestamp") { MaxID = StringTableLoader.GetString(10139) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_SYNC_LOCATE", Name = "cui_synctimestamp", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "cus_bmxpoid") { MaxID = StringTableLoader.GetString(10155) }, c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "ID_POID", Name = "cus_bmxpoid", Nullable = true, Sortable = true }, propertyName);
			// This field uses a block lambda to set Assignable to false and Queryable to an empty
			// array, so the schema lists no query operators for it.
			Add(new FieldCode(Code, "cus_bmxvstat"), c =>
			{
				var s = new StringSchema(AContext, c);
				s.Assignable = false;
				s.Queryable = new string[0];
				return s;
			}, propertyName);

			//Udf Field
			if (propertyName == null)
			{
				// With no property name, every UDF definition read for clientType is added, one
				// property per definition.
				foreach (var udf in AContext.UdfDefinitionAccess.Read((int)clientType, null))
				{
					AddUdfProperty(propertyName, udf);
				}
			}
			else if (propertyName != null
				&& ModelHelpers.SysString.Contains(propertyName, "cus_udf"))
			{
				// A name containing "cus_udf" looks up a single definition by that code. A null
				// result adds nothing, and names without "cus_udf" add no UDF property at all.
				var udf = AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName);
				if (udf != null) AddUdfProperty(propertyName, udf);
			}
		}

		public override void PreReadDynamicProperties(System.Collections.Generic.IEnumerable<string> scodes)
		{
			if (scodes != null)
			{
				// These calls mirror the two reads in AddProperty: given codes are read by code,
				// and a null list falls back to the full read. Their results are not kept here.
				AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, scodes);
			}
			else
			{
				AContext.UdfDefinitionAccess.Read((int)clientType, null);
			}
		}

		public string GetDisplayValue(ICustomChildObject o)
		{
			if (o == null) return null;
			// A null object yields null. An object with no cus_code value yields an empty string;
			// otherwise the stored string value is returned.
			return o.HasPropertyValue("cus_code") ? o.Property<IStringValue>("cus_code").Value : "";
		}

		public override System.Collections.Generic.List<string> GetAppliesTo(int clientType)
		{
			var appliesTo = new System.Collections.Generic.List<string>();
			// The parameter hides the inherited clientType member, and only bit 512 of the
			// argument is tested. For example, 514 (512 | 2) gives a list with one resource id,
			// while 2 gives an empty list.
			if ((clientType & ( 512)) != 0)
			{
				appliesTo.Add("ID_APPLIES_TO_SERVER_ITEM");
			}
			return appliesTo;
		}

		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null) return false;
			// Any IValue that is not a CustomChildObject fails at once, and msg is left unchanged.
			// Otherwise the value is cast to MxMultiValue, and DoValidate decides the result and
			// may write msg.
			if (!typeof(CustomChildObject).IsAssignableFrom(v.GetType())) return false;
			var relatedColumnsValue = v as MxMultiValue;
			return DoValidate(relatedColumnsValue, ref msg);
		}
	}
}
