/*
 * Defines the schema for entry objects. The constructor picks a display name and resource id from
 * the client-type flags. AddProperty registers a fixed set of built-in fields, then adds
 * user-defined fields whose definitions come from the context's UdfDefinitionAccess. CreateObject
 * and Validate tie the schema to AbEntryObject instances. GetDefaultSecStatus reads the status
 * field that AddProperty registers, and CreatePropertySecStatus narrows field access from the
 * owner values held in a container. Property aliases are lowercased, hashed with FNV-1a and then
 * compared exactly before being mapped to type codes; PreReadDynamicProperties uses the same
 * mapping to batch definition reads ahead of AddProperty.
 */
namespace Valraria.Model
{
	using Valraria.Model.Access ;
	using Valraria.Model.Security ;
	using Newtonsoft.Json ;
	using Newtonsoft.Json.Serialization ;
	using System ;
	using System.Collections.Generic ;
	using System.Linq ;

	/// <summary>
	/// Schema whose fields can themselves be AbEntrySchema instances: AddProperty nests child
	/// schemas built with other client-type values and links each one to a sibling key field
	/// through Associated.
	/// </summary>
	public class AbEntrySchema : UdfObjectSchema
	{
		/// <summary>
		/// One shared static VersionInfo instance, assigned to every schema by the constructor, so
		/// all instances hold a reference to the same object.
		/// </summary>
		public static readonly VersionInfo Version_Current = new VersionInfo(1, 13) ;

		/// <summary>
		/// Resolved through the string table on every read; this property does no caching of its
		/// own.
		/// </summary>
		public override string ValrariaType
		{
			get { return StringTableLoader.GetString(31843) ; }
		}

		/// <summary>
		/// The ctype test uses equality, not flag tests. A combined value such as Company |
		/// Individual, which AddProperty passes for one nested schema, matches none of the three
		/// branches and falls to the final else.
		/// </summary>
		public AbEntrySchema(IAccessContext ctx, FieldCode code, ClientType ctype = ClientType.AbEntry)
			: base(ctx, code, ctype)
		{
			// Runs after the base constructor, so it replaces whatever Version the base assigned.
			Version = Version_Current ;

			// Marks this schema as an entry; the nested AddressSchema in AddProperty sets Entry to
			// false explicitly.
			Entry = true ;

			// Each of the three named client types gets its own ResourceId and name string. Those
			// name strings are the same ones GetAppliesTo emits for flag bits 1, 2 and 4.
			if(Valraria.Model.ClientType.Company == ctype)
			{
				ResourceId = StringTableLoader.GetString(54837) ;

				name = StringTableLoader.GetString(16751) ;
			}
			else if(Valraria.Model.ClientType.Contact == ctype)
			{
				ResourceId = StringTableLoader.GetString(54734) ;

				name = StringTableLoader.GetString(16762) ;
			}
			else if(Valraria.Model.ClientType.Individual == ctype)
			{
				ResourceId = StringTableLoader.GetString(54759) ;

				name = StringTableLoader.GetString(16759) ;
			}
			else
			{
				// The fallback only sets name, so ResourceId keeps whatever value the base
				// constructor left.
				name = StringTableLoader.GetString(16642) ;
			}
		}

		/// <summary>
		/// Because of the `as T` cast, T is a reference type, so default(T) is null. The test asks
		/// whether T can hold an AbEntryObject, not the reverse. With T = object the method builds
		/// a new AbEntryObject; with T set to a subclass of AbEntryObject or an unrelated type it
		/// returns null.
		/// </summary>
		public override T CreateObject<T>()
		{
			// The new object receives this schema, so its fields follow whatever AddProperty has
			// registered here.
			if(typeof(T).IsAssignableFrom(typeof(AbEntryObject)))
				return new AbEntryObject(this) as T ;

			return default(T) ;
		}

		#region Securiry

		/// <summary>
		/// Indexes the field that AddProperty registers with the SecStatus2LvlExSchema factory, so
		/// it depends on that field already being present. All four flags are read from the current
		/// security handler at call time, so each call reflects the current user's rights at that
		/// moment.
		/// </summary>
		internal override ISecStatus GetDefaultSecStatus()
		{
			// CreateObject is asked for SecStatus2LvlExField, which matches the schema type
			// registered under this id.
			var sec = this[StringTableLoader.GetString(32052)].CreateObject<SecStatus2LvlExField>() ;

			sec.CanCreate = this.AContext.Security.AbEntryHandler.CanCreate() ;
			sec.CanRead   = this.AContext.Security.AbEntryHandler.CanRead() ;
			sec.CanUpdate = this.AContext.Security.AbEntryHandler.CanUpdate() ;
			sec.CanDelete = this.AContext.Security.AbEntryHandler.CanDelete() ;

			return sec ;
		}

		/// <summary>
		/// Decides per field whether the incoming secStatus passes through unchanged or is replaced
		/// by secStatus.Clone(null, null, false, false). The owner field and the two
		/// territory-related fields get their own rules, and every other field goes to the base. In
		/// all three special branches a user whose role has SalesManager set gets secStatus back
		/// untouched. Example: a container whose owners are A and B, read by user B, leaves every
		/// special field unchanged; read by user C, each special field gets the clone.
		/// </summary>
		internal override ISecStatus CreatePropertySecStatus(SecStatusSchema statusSchema, MxFieldSchema fieldschema, ISecStatus secStatus, IMultiValue container)
		{
			// Every branch either returns early or assigns this before the single return at the
			// end.
			var permission = default(ISecStatus) ;
			// Owner
			if(fieldschema.Code.Any(StringTableLoader.GetString(11848)))
			{
				// The SalesManager role skips all owner checks for this field.
				if(this.AContext.Security.Role.SalesManager)
					return secStatus ;

				// The owner values are read from the container under this field's own id. That id
				// is the one AddProperty registers with UidEnumSchema.
				var owner = container.Property<UidKeyEnum>(fieldschema.Code.ID) ;

				// No owner value at all, or any owner whose Uid equals CurrentUserId under the
				// SysString comparer, keeps the status as passed in. Only a non-empty owner list
				// without the current user leads to the clone.
				if(!ModelHelpers.HasValue(owner) || owner.Any(c => ModelHelpers.SysString.Equals(c.Uid, this.AContext.CurrentUserId)))
					return secStatus ;
				else
					permission = secStatus.Clone(null, null, false, false) ;
			}
			else if(fieldschema.Code.Any(StringTableLoader.GetString(53895), StringTableLoader.GetString(11748)))
			{
				// This branch covers the MxInt32KeySchema key field and the TerritoryStatusSchema
				// field. It repeats the SalesManager shortcut before looking at owners.
				if(this.AContext.Security.Role.SalesManager)
					return secStatus ;

				// When the container holds an owner value, the decision rests only on whether the
				// current user is among the owners. A non-matching owner list falls through to the
				// clone for either field, whatever the field's own value is.
				if(container.HasPropertyValue(StringTableLoader.GetString(11848)))
				{
					// Reads the owner list by its string id here rather than through a field
					// schema, because the field under evaluation is not the owner field.
					if(container.Property<UidKeyEnum>(StringTableLoader.GetString(11848)).Any(c => ModelHelpers.SysString.Equals(c.Uid, this.AContext.CurrentUserId)))
						return secStatus ;
				}
				else if(fieldschema.Code.Any(StringTableLoader.GetString(11748)))
				{
					// Status field with no owner value: a missing value or an integer equal to
					// zero keeps the status unchanged, and any non-zero value leads to the clone.
					// Example: value 0 returns secStatus, and value 2 gives the clone.
					if(!container.HasPropertyValue<IIntegerValue>(StringTableLoader.GetString(11748), i => i.Value != 0))
						return secStatus ;
				}
				else if(!container.HasPropertyValue(StringTableLoader.GetString(53895)))
				{
					// Key field with no owner value: the status stays unchanged only when the key
					// field itself has no value; a set key leads to the clone.
					return secStatus ;
				}

				// Reached when the owners do not include the current user, when the status value
				// is non-zero, or when the key value is set with no owner present.
				permission = secStatus.Clone(null, null, false, false) ;
			}
			else
			{
				// Fields without special rules use the base behaviour unchanged.
				permission = base.CreatePropertySecStatus(statusSchema, fieldschema, secStatus, container) ;
			}

			return permission ;
		}

		#endregion

		#region UDF

		/// <summary>
		/// Returns three distinct results: null for a null object, an empty string when the object
		/// has no value for the display property, and that property's string value otherwise.
		/// Callers can therefore tell a missing object from a missing value.
		/// </summary>
		public string GetDisplayValue(IAbEntryObject o)
		{
			if(o == null)
				return null ;

			if(o.HasPropertyValue(StringTableLoader.GetString(16875)))
				return o.Property<IStringValue>(StringTableLoader.GetString(16875)).Value ;

			return "" ;
		}

		#region Properties

		/// <summary>
		/// Convenience overload that discards the definition records the full overload reports.
		/// </summary>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			this.AddProperty(propertyName, includeLabels, out _) ;
		}

		/// <summary>
		/// Registers the built-in fields in a fixed order, passing propertyType to every Add call,
		/// and then handles user-defined fields. A null propertyName reads every definition for
		/// this client type and returns them through DefinitionRecords. A name is first rewritten
		/// if it matches a known alias, and it only reaches a definition lookup when the result
		/// contains the separator string. Fields gated on DefaultEntry appear only for non-default
		/// entries.
		/// </summary>
		protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<Valraria.Model.Access.UdfDefinitionRecord> DefinitionRecords)
		{
			// A working copy that the alias mapping below may replace with a type code, while
			// propertyName stays as received.
			var propertyType = propertyName ;

			// Stays null on every path except the one where propertyType is null and all
			// definitions are read.
			DefinitionRecords = null ;

			// The key field is registered in two forms. Non-default entries get an AbEntryKey
			// built from an MxFieldSchema cast, applying to three client-type strings. Default
			// entries use an extra FieldCode component, AbEntryDefaultKey and an empty AppliesTo.
			if(!this.DefaultEntry)
			{
				// The factory casts k to MxFieldSchema, so whatever Add passes in must be of that
				// type or the cast throws.
				this.Add(new FieldCode(Code, StringTableLoader.GetString(16533)), f => new MxEntityKeySchema(StringTableLoader.GetString(16485), this.AContext, f, k => new AbEntryKey((MxFieldSchema)k))
				{
					ResourceId = StringTableLoader.GetString(52114),
					Name       = StringTableLoader.GetString(18358),
					AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
					Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
					Sortable   = true
				}, propertyType) ;
			}
			else
			{
				// AbEntryDefaultKey receives k without a cast, unlike the non-default branch. The
				// empty AppliesTo array lists no client types for this variant.
				this.Add(new FieldCode(Code, StringTableLoader.GetString(16533), new[] { StringTableLoader.GetString(29313) }), f => new MxEntityKeySchema(StringTableLoader.GetString(52143), this.AContext, f, k => new AbEntryDefaultKey(k))
				{
					ResourceId = StringTableLoader.GetString(52114),
					Name       = StringTableLoader.GetString(18358),
					AppliesTo  = new string[0],
					Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
					Sortable   = true
				}, propertyType) ;
			}

			// Marked Internal only on default entries, and aggregatable with a single option.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(16571)), f => new LabelledStringSchema(this.AContext, f)
			{
				Name         = StringTableLoader.GetString(16571),
				ResourceId   = StringTableLoader.GetString(52153),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Queryable    = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253) },
				Sortable     = true,
				Aggregatable = new[] { StringTableLoader.GetString(17424) },
				Internal     = this.DefaultEntry
			}, propertyType) ;

			// Assignable is tested with bit flags, so it is true when this schema's ClientType
			// includes Company or Individual. For example, Company | Individual passes and Contact
			// alone fails. Most built-in fields below set Nullable from DefaultEntry.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(12221)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(52078),
				Name       = StringTableLoader.GetString(16751),
				Assignable = (this.ClientType & (Valraria.Model.ClientType.Company | Valraria.Model.ClientType.Individual)) != 0,
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				HasOption  = true,
				Sortable   = true,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// The mask 6 tests flag bits 2 and 4, which GetAppliesTo maps to the second and third
			// client-type strings. A ClientType of 1 gives 6 & 1 = 0 and makes the field Internal;
			// values 2, 4 or 7 keep it visible. The same test is repeated on the following string
			// fields that apply only to those two types.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(12166)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51974),
				Name       = StringTableLoader.GetString(51986),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 39,
				HasOption  = true,
				Nullable   = this.DefaultEntry,
				Internal   = (6 & (int)this.ClientType) == 0
			}, propertyType) ;

			// Same Internal mask as above; this field differs in length (79), sortability and
			// having no option list.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(12163)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51992),
				Name       = StringTableLoader.GetString(52017),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				Sortable   = true,
				Nullable   = this.DefaultEntry,
				Internal   = (6 & (int)this.ClientType) == 0
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12181)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51908),
				Name       = StringTableLoader.GetString(51934),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 39,
				Nullable   = this.DefaultEntry,
				Internal   = (6 & (int)this.ClientType) == 0,
				Sortable   = true
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12184)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51938),
				Name       = StringTableLoader.GetString(51962),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				Sortable   = true,
				Nullable   = this.DefaultEntry,
				Internal   = (6 & (int)this.ClientType) == 0
			}, propertyType) ;

			// Not assignable through the schema, and capped at 60 characters rather than the 39 or
			// 79 used elsewhere.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(11270)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51852),
				Name       = StringTableLoader.GetString(51865),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 60,
				Assignable = false,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12193)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51875),
				Name       = StringTableLoader.GetString(12193),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				HasOption  = true,
				Internal   = (6 & (int)this.ClientType) == 0,
				Sortable   = true,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12202)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51899),
				Name       = StringTableLoader.GetString(12202),
				AppliesTo  = new[] { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				HasOption  = true,
				Internal   = (6 & (int)this.ClientType) == 0,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12097)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51805),
				Name       = StringTableLoader.GetString(12097),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				HasOption  = true,
				Sortable   = true,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(12116)), f => new StringSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51828),
				Name       = StringTableLoader.GetString(12116),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				MaxLength  = 79,
				HasOption  = true,
				Sortable   = true,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// Single phone field; the four indexed PhoneSchema fields below reuse its ResourceId
			// for the first slot.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(8980)), f => new PhoneSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51713),
				Name       = StringTableLoader.GetString(8980),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// The enumeration wraps one inner PhoneSchema whose FieldCode is nested under the
			// enumeration's own code. That inner schema is named with the same string as the
			// single phone field. The enumeration is Internal and offers no option list.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54779)), f => new PhoneEnumSchema(this.AContext, f, new PhoneSchema(this.AContext, new FieldCode(f, StringTableLoader.GetString(30915))){Name = StringTableLoader.GetString(8980)})
			{
				Name      = StringTableLoader.GetString(54779),
				AppliesTo = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Internal  = true,
				HasOption = false
			}, propertyType) ;

			// Four indexed PhoneSchema fields follow, using slots 0 to 3 for
			// EntityType.AddressBook. Each has its own code, ResourceId and name.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(8978)), f => new PhoneSchema(this.AContext, f, EntityType.AddressBook, 0)
			{
				ResourceId = StringTableLoader.GetString(51713),
				Name       = StringTableLoader.GetString(51740),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(8985)), f => new PhoneSchema(this.AContext, f, EntityType.AddressBook, 1)
			{
				ResourceId = StringTableLoader.GetString(51748),
				Name       = StringTableLoader.GetString(51767),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(8992)), f => new PhoneSchema(this.AContext, f, EntityType.AddressBook, 2)
			{
				ResourceId = StringTableLoader.GetString(51775),
				Name       = StringTableLoader.GetString(51658),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(9007)), f => new PhoneSchema(this.AContext, f, EntityType.AddressBook, 3)
			{
				ResourceId = StringTableLoader.GetString(51666),
				Name       = StringTableLoader.GetString(51693),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// Indexed email slot 0; the user-defined email cases in add_field reuse slots 0 and 1
			// with different field ids.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(11533)), f => new EmailSchema(this.AContext, f, EntityType.AddressBook, 0)
			{
				ResourceId = StringTableLoader.GetString(51701),
				Name       = StringTableLoader.GetString(11335),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// Internal email enumeration with no option list, registered for all three client-type
			// strings.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54658)), f => new EmailEnumSchema(this.AContext, f)
			{
				Name      = StringTableLoader.GetString(54658),
				AppliesTo = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Internal  = true,
				HasOption = false
			}, propertyType) ;

			// Two key-plus-object pairs are added only for non-default entries; default entries
			// never see these fields.
			if(!this.DefaultEntry)
			{
				// Visible only when ClientType has bit 4 set; 4 & 3 = 0, for example, makes it
				// Internal.
				this.Add(new FieldCode(Code, StringTableLoader.GetString(16529)), f => new MxEntityKeySchema(StringTableLoader.GetString(16485), this.AContext, f, k => new AbEntryKey((MxFieldSchema)k))
				{
					ResourceId = StringTableLoader.GetString(51599),
					Name       = StringTableLoader.GetString(16508),
					AppliesTo  = new[] { StringTableLoader.GetString(16762) },
					Internal   = (4 & (int)this.ClientType) == 0
				}, propertyType) ;

				// The nested schema is built with Company | Individual, so its constructor takes
				// the fallback naming branch. Associated joins it to the key field added just
				// above by combining this schema's FID with that key's id.
				this.Add(new FieldCode(Code, StringTableLoader.GetString(29348)), f => new AbEntrySchema(this.AContext, f, Valraria.Model.ClientType.Company | Valraria.Model.ClientType.Individual)
				{
					ResourceId = StringTableLoader.GetString(51621),
					Name       = StringTableLoader.GetString(51632),
					AppliesTo  = new[] { StringTableLoader.GetString(16762) },
					Assignable = false,
					Associated = FieldCode.BuildScode(this.Code.FID, StringTableLoader.GetString(16529)),
					Internal   = true
				}, propertyType) ;
			}

			// The address schema is flagged as not being an entry, and its Queryable list differs
			// from the key fields' lists.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(11525)), f => new AddressSchema(this.AContext, f)
			{
				Entry      = false,
				ResourceId = StringTableLoader.GetString(51523),
				Name       = StringTableLoader.GetString(11525),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(17649) },
				Sortable   = true,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// Read-only, Internal enumeration with no option list.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54665)), f => new AddressEnumSchema(this.AContext, f)
			{
				Name       = StringTableLoader.GetString(54665),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Assignable = false,
				Internal   = true,
				HasOption  = false
			}, propertyType) ;

			// This owner list is the field CreatePropertySecStatus inspects. It is always
			// nullable, aggregatable with one option, and becomes Internal when ClientType has
			// neither bit 1 nor bit 2 set.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(11848)), f => new UidEnumSchema(this.AContext, f)
			{
				ResourceId   = StringTableLoader.GetString(51543),
				Name         = StringTableLoader.GetString(51562),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) },
				Nullable     = true,
				Aggregatable = new[] { StringTableLoader.GetString(17424) },
				Internal     = (3 & (int)this.ClientType) == 0
			}, propertyType) ;

			// Display field that cannot be assigned; Associated points it at the MxInt32KeySchema
			// key field registered next, which is the assignable one.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54675)), f => new TerritorySchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51578),
				Name       = StringTableLoader.GetString(54675),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) },
				Nullable   = true,
				HasOption  = true,
				Assignable = false,
				Associated = FieldCode.BuildScode(this.Code.FID, StringTableLoader.GetString(53895)),
				Internal   = (3 & (int)this.ClientType) == 0
			}, propertyType) ;

			// Name is taken from the FieldCode's own ID, so this field's name always equals its
			// code id.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(53895)), f => new MxInt32KeySchema(StringTableLoader.GetString(53895), this.AContext, f, k => new TerritoryKey(k))
			{
				ResourceId = StringTableLoader.GetString(51578),
				Name       = f.ID,
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) },
				Nullable   = true,
				HasOption  = false,
				Assignable = true,
				Internal   = (3 & (int)this.ClientType) == 0
			}, propertyType) ;

			// TerritoryStatusSchema field whose integer value CreatePropertySecStatus compares
			// with zero.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(11748)), f => new TerritoryStatusSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51472),
				Name       = StringTableLoader.GetString(51508),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) },
				Internal   = (3 & (int)this.ClientType) == 0,
				Nullable   = this.DefaultEntry
			}, propertyType) ;

			// The FieldCode carries an extra component and a MaxID. The boolean's true and false
			// items get display strings from the string table.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54693), new[] { StringTableLoader.GetString(16684) }){MaxID = StringTableLoader.GetString(54701)}, f => new BooleanSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51397),
				Name       = StringTableLoader.GetString(51420),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = this.DefaultEntry,
				True       = new BooleanSchema.Item { DisplayValue = StringTableLoader.GetString(29463) },
				False      = new BooleanSchema.Item { DisplayValue = StringTableLoader.GetString(29459) },
				Sortable   = true
			}, propertyType) ;

			// Uses a block-bodied factory so two sub-fields can be relabelled after construction.
			// Both indexer keys must name sub-fields that SecAccess2LvlSchema creates.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(29978)), f =>
			{
				var s = new SecAccess2LvlSchema(this.AContext, f)
				{
					Nullable  = this.DefaultEntry,
					Multi     = true,
					AppliesTo = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
					Queryable = new string[0]
				} ;

				// Only ResourceId and Name of these two sub-fields are overridden; their other
				// settings come from SecAccess2LvlSchema itself.
				s[StringTableLoader.GetString(53344)].ResourceId = StringTableLoader.GetString(51426) ;
				s[StringTableLoader.GetString(53344)].Name       = StringTableLoader.GetString(51452) ;
				s[StringTableLoader.GetString(54899)].ResourceId = StringTableLoader.GetString(51328) ;
				s[StringTableLoader.GetString(54899)].Name       = StringTableLoader.GetString(51359) ;

				return s ;
			}, propertyType) ;

			// Registered under the id that GetDefaultSecStatus indexes, with an extra FieldCode
			// component; not assignable.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(32052), new[] { StringTableLoader.GetString(32062) }), f => new SecStatus2LvlExSchema(this.AContext, f)
			{
				ResourceId = StringTableLoader.GetString(51363),
				Name       = StringTableLoader.GetString(32052),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Assignable = false
			}, propertyType) ;

			// Nullable key field with four Queryable options; its companion object field follows
			// it and refers back to it.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54704)), f => new MxEntityKeySchema(StringTableLoader.GetString(16485), this.AContext, f, k => new AbEntryKey((MxFieldSchema)k))
			{
				Name       = StringTableLoader.GetString(54715),
				ResourceId = StringTableLoader.GetString(51384),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = true,
				Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249) }
			}, propertyType) ;

			// Nested schema built with ClientType.AbEntry. It is read-only, shares its Name and
			// ResourceId with the key above, and Associated points at that key's code.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(54715)), f => new AbEntrySchema(this.AContext, f, Valraria.Model.ClientType.AbEntry)
			{
				Name       = StringTableLoader.GetString(54715),
				ResourceId = StringTableLoader.GetString(51384),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = true,
				Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18253) },
				Assignable = false,
				HasOption  = true,
				Associated = FieldCode.BuildScode(this.Code.FID, StringTableLoader.GetString(54704))
			}, propertyType) ;

			// A UidSchema and DateTimeSchema pair, followed by a second pair. All four are
			// non-nullable whatever DefaultEntry is, sortable, and aggregatable with one option.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(17705)), f => new UidSchema(this.AContext, f)
			{
				Name         = StringTableLoader.GetString(17705),
				ResourceId   = StringTableLoader.GetString(31732),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				HasOption    = true,
				Sortable     = true,
				Nullable     = false,
				Aggregatable = new[] { StringTableLoader.GetString(17424) }
			}, propertyType) ;

			// The date-time schemas take the context's DateTimeContext as well as the access
			// context.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(17713)), f => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, f)
			{
				Name         = StringTableLoader.GetString(31616),
				ResourceId   = StringTableLoader.GetString(31638),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Sortable     = true,
				Nullable     = false,
				Aggregatable = new[] { StringTableLoader.GetString(17424) }
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(17606)), f => new UidSchema(this.AContext, f)
			{
				Name         = StringTableLoader.GetString(31663),
				ResourceId   = StringTableLoader.GetString(31667),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Sortable     = true,
				HasOption    = true,
				Nullable     = false,
				Aggregatable = new[] { StringTableLoader.GetString(17424) }
			}, propertyType) ;

			this.Add(new FieldCode(Code, StringTableLoader.GetString(17609)), f => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, f)
			{
				Name         = StringTableLoader.GetString(31562),
				ResourceId   = StringTableLoader.GetString(31589),
				AppliesTo    = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Sortable     = true,
				Nullable     = false,
				Aggregatable = new[] { StringTableLoader.GetString(17424) }
			}, propertyType) ;

			// Read-only string field with an empty Queryable array and no ResourceId set here.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(16462)), f => new StringSchema(this.AContext, f)
			{
				Name       = StringTableLoader.GetString(16412),
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Assignable = false,
				Queryable  = new string[0]
			}, propertyType) ;

			// A second non-default-only pair. The key's FieldCode sets MaxID to the id of the
			// nested Contact schema registered right after it.
			if(!this.DefaultEntry)
			{
				this.Add(new FieldCode(Code, StringTableLoader.GetString(54595)){MaxID = StringTableLoader.GetString(11846)}, f => new MxEntityKeySchema(StringTableLoader.GetString(16485), this.AContext, f, k => new AbEntryKey((MxFieldSchema)k))
				{
					Name       = StringTableLoader.GetString(51284),
					ResourceId = StringTableLoader.GetString(51295),
					AppliesTo  = new[] { StringTableLoader.GetString(16762) },
					Nullable   = true,
					Assignable = false,
					Sortable   = false,
					HasOption  = false,
					Internal   = true
				}, propertyType) ;

				// Nested Contact schema, always Internal and read-only. HasOption follows whether
				// this schema's own ClientType has the Contact flag, so it differs between parent
				// types.
				this.Add(new FieldCode(Code, StringTableLoader.GetString(11846)), f => new AbEntrySchema(this.AContext, f, Valraria.Model.ClientType.Contact)
				{
					Name       = StringTableLoader.GetString(51284),
					ResourceId = StringTableLoader.GetString(51295),
					AppliesTo  = new[] { StringTableLoader.GetString(16762) },
					Nullable   = true,
					Assignable = false,
					Queryable  = new string[0],
					Sortable   = false,
					HasOption  = (this.ClientType & Valraria.Model.ClientType.Contact) != 0,
					Associated = FieldCode.BuildScode(this.Code.FID, StringTableLoader.GetString(54595)),
					Internal   = true
				}, propertyType) ;
			}

			// Internal, non-nullable, read-only metadata field with ResourceId deliberately set to
			// null.
			this.Add(new FieldCode(Code, StringTableLoader.GetString(16467)), f => new MetadataSchema(this.AContext, f)
			{
				Name       = StringTableLoader.GetString(16467),
				ResourceId = null,
				AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
				Nullable   = false,
				Assignable = false,
				Internal   = true
			}, propertyType) ;

			// Turns one definition record into a registered field. The type argument is passed
			// through to Add and to AddUdfProperty.
			var add_field         = new Action<Valraria.Model.Access.UdfDefinitionRecord, string>((definitionRecord, type) =>
			{
				// A null record adds nothing, so a lookup that yields no definition leaves only
				// the built-in fields.
				if(definitionRecord == null)
					return ;

				// Seven TypeIds get dedicated field ids and settings, one is dropped, and all
				// others go to AddUdfProperty. These are the same TypeIds the alias mapping below
				// rewrites names into.
				switch(definitionRecord.TypeId)
				{
				case 58850:
					// The display name comes from the record's own Name rather than the string
					// table. Sorting is turned off for this user-defined email field.
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(11531), definitionRecord), f => new EmailSchema(this.AContext, f, EntityType.AddressBook, 0)
					{
						ResourceId = StringTableLoader.GetString(51701),
						Name       = definitionRecord.Name,
						AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
						Nullable   = this.DefaultEntry,
						Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249), StringTableLoader.GetString(17649), StringTableLoader.GetString(11552), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
						Sortable   = false
					}, type) ;
					break ;
				case 58852:
					// Same as the case above but uses email slot 1 and a different field id and
					// ResourceId.
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(11538), definitionRecord), f => new EmailSchema(this.AContext, f, EntityType.AddressBook, 1)
					{
						ResourceId = StringTableLoader.GetString(51244),
						Name       = definitionRecord.Name,
						AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
						Nullable   = this.DefaultEntry,
						Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249), StringTableLoader.GetString(17649), StringTableLoader.GetString(11552), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
						Sortable   = false
					}, type) ;
					break ;
				case 58853:
					// Built without an entity type or slot index, unlike the two email cases
					// above.
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(11545), definitionRecord), f => new EmailSchema(this.AContext, f)
					{
						ResourceId = StringTableLoader.GetString(53190),
						Name       = definitionRecord.Name,
						AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) },
						Nullable   = this.DefaultEntry,
						Queryable  = new[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249), StringTableLoader.GetString(17649), StringTableLoader.GetString(11552), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
						Sortable   = false
					}, type) ;
					break ;
				case 58851:
					// Wraps CreateUdfProperty and then overrides its ResourceId, AppliesTo,
					// Nullable and Sortable.
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(51317), definitionRecord), f =>
					{
						// When the context's major version is 3 or higher, this changes StyleId on
						// the record object itself before the record is handed to
						// CreateUdfProperty. Anything else that holds the same record sees the new
						// StyleId too.
						if(this.AContext.Version.Major >= 3)
							definitionRecord.StyleId = 8960 ;

						var s = this.CreateUdfProperty(f, definitionRecord) ;

						s.ResourceId = StringTableLoader.GetString(53208) ;
						s.AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
						s.Nullable   = this.DefaultEntry ;
						s.Sortable   = false ;

						return s ;
					}, type) ;
					break ;
				// This TypeId is recognised but registers no field at all.
				case 58854:
					break ;
				case 59900:
					// Applies to two client-type strings only, and becomes Internal when
					// ClientType has neither bit 1 nor bit 2 set.
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(51325), definitionRecord), f =>
					{
						var s = this.CreateUdfProperty(f, definitionRecord) ;

						s.ResourceId = StringTableLoader.GetString(53236) ;
						s.AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
						s.Internal   = (3 & (int)this.ClientType) == 0 ;

						return s ;
					}, type) ;
					break ;
				// Only ResourceId and AppliesTo are overridden; everything else comes from
				// CreateUdfProperty.
				case 60030 :
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(32064), definitionRecord), f =>
					{
						var s = this.CreateUdfProperty(f, definitionRecord) ;

						s.ResourceId = StringTableLoader.GetString(53128) ;
						s.AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;

						return s ;
					}, type) ;
					break ;
				case 60031 :
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(51213), definitionRecord), f =>
					{
						var s = this.CreateUdfProperty(f, definitionRecord) ;

						s.ResourceId = StringTableLoader.GetString(53157) ;
						s.AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;

						return s ;
					}, type) ;
					break ;
				// Same pattern as the two cases above, plus Sortable set to true.
				case 60059:
					this.Add(new UdfFieldCode(Code, StringTableLoader.GetString(51228), definitionRecord), f =>
					{
						var s = this.CreateUdfProperty(f, definitionRecord) ;

						s.ResourceId = StringTableLoader.GetString(53176) ;
						s.AppliesTo  = new[] { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
						s.Sortable   = true ;

						return s ;
					}, type) ;
					break ;
				// Any other TypeId is handled by the base AddUdfProperty with the same type
				// argument.
				default :
					this.AddUdfProperty(type, definitionRecord) ;
					break ;
				}
			}) ;

			// Alias mapping runs only for names without the separator string; names that already
			// contain it are used as given.
			if(propertyType != null && ModelHelpers.SysString.IndexOf(propertyType, StringTableLoader.GetString(30814), 0) < 0)
			{
				// Lowercases the name and hashes it with FNV-1a. Each case then compares the full
				// text, so a different name that happens to share a hash is left as it was. An
				// unmatched name keeps its original text.
				var lowerType = ModelHelpers.ToSysLower(propertyType) ;
				var phash     = StringHasher.Fnv1aHash(lowerType) ;

				switch(phash)
				{
				// Each case rewrites the name to the code produced by
				// UdfDefinitionRecord.TypeId2Code for one of the TypeIds handled in add_field.
				case 151596098:
					if(lowerType == StringTableLoader.GetString(54608))
						propertyType = UdfDefinitionRecord.TypeId2Code(58850) ;
					break ;
				case 134818479:
					if(lowerType == StringTableLoader.GetString(54623))
						propertyType = UdfDefinitionRecord.TypeId2Code(58852) ;
					break ;
				case 118040860:
					if(lowerType == StringTableLoader.GetString(54630))
						propertyType = UdfDefinitionRecord.TypeId2Code(58853) ;
					break ;
				case 4243573962:
					if(lowerType == StringTableLoader.GetString(54637))
						propertyType = UdfDefinitionRecord.TypeId2Code(58851) ;
					break ;
				case 1258262308:
					if(lowerType == StringTableLoader.GetString(54645))
						propertyType = UdfDefinitionRecord.TypeId2Code(59900) ;
					break ;
				case 3475980913:
					if(lowerType == StringTableLoader.GetString(30811))
						propertyType = UdfDefinitionRecord.TypeId2Code(60030) ;
					break ;
				case 2904410353:
					if(lowerType == StringTableLoader.GetString(54533))
						propertyType = UdfDefinitionRecord.TypeId2Code(60031) ;
					break ;
				case 2433869067:
					if(lowerType == StringTableLoader.GetString(54548))
						propertyType = UdfDefinitionRecord.TypeId2Code(60059) ;
					break ;
				default :
					break ;
				}
			}

			if(propertyType != null)
			{
				// Composite fields
				if(ModelHelpers.SysString.IndexOf(propertyType, StringTableLoader.GetString(30814), 0) >= 0)
				{
					// The lookup uses this.clientType cast to int, and add_field ignores a null
					// result.
					add_field(this.AContext.UdfDefinitionAccess.ReadByCode((int)this.clientType, propertyType), propertyType) ;
				}
			}
			else
			{
				// With no name, all definitions for this client type are read. Each is added and
				// the full set is reported through DefinitionRecords.
				DefinitionRecords = this.AContext.UdfDefinitionAccess.Read((int)this.clientType, null) ;

				foreach(var definitionRecord in DefinitionRecords)
				{
					add_field(definitionRecord, propertyType) ;
				}
			}
		}

		/// <summary>
		/// Collects the type codes that later AddProperty calls may need and asks
		/// UdfDefinitionAccess to read them in one batch. A null list instead reads every
		/// definition for this client type.
		/// </summary>
		public override void PreReadDynamicProperties(IEnumerable<string> scodes)
		{
			if(scodes != null)
			{
				// The HashSet collapses duplicates, so the same type code reached through several
				// aliases is requested only once.
				var typeids = new HashSet<string>() ;

				foreach(var scode in scodes)
				{
					var propertyType = scode ;
					var dotpos = ModelHelpers.SysString.IndexOf(propertyType, StringTableLoader.GetString(30814), 0) ;

					// Entries that already contain the separator are taken as codes verbatim and
					// skip the alias mapping.
					if(dotpos >= 0)
					{
						typeids.Add(propertyType) ;
						continue ;
					}

					// Lowercased here with SysString.ToLower, while AddProperty uses
					// ModelHelpers.ToSysLower before hashing.
					var lowerType = ModelHelpers.SysString.ToLower(propertyType) ;
					var phash     = StringHasher.Fnv1aHash(lowerType) ;

					switch(phash)
					{
					// One alias expands to three type codes at once. If it appears together with
					// the alias for the first of them, the HashSet still holds that code once.
					case 3339240540:
						if(lowerType == StringTableLoader.GetString(54562))
						{
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58850)) ;
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58852)) ;
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58853)) ;
						}
						break ;
					// A second alias maps to the same type code as the first single-code alias
					// below.
					case 2324124615:
						if(lowerType == StringTableLoader.GetString(54564))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58850)) ;
						break ;
					case 151596098:
						if(lowerType == StringTableLoader.GetString(54608))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58850)) ;
						break ;
					case 134818479:
						if(lowerType == StringTableLoader.GetString(54623))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58852)) ;
						break ;
					case 118040860:
						if(lowerType == StringTableLoader.GetString(54630))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58853)) ;
						break ;
					case 4243573962:
						if(lowerType == StringTableLoader.GetString(54637))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(58851)) ;
						break ;
					case 1258262308:
						if(lowerType == StringTableLoader.GetString(54645))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(59900)) ;
						break ;
					case 3475980913:
						if(lowerType == StringTableLoader.GetString(30811))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(60030)) ;
						break ;
					case 2904410353:
						if(lowerType == StringTableLoader.GetString(54533))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(60031)) ;
						break ;
					case 2433869067:
						if(lowerType == StringTableLoader.GetString(54548))
							typeids.Add(UdfDefinitionRecord.TypeId2Code(60059)) ;
						break ;
					default :
						break ;
					}
				}

				// No batch request is made when nothing in the list matched, for example a list of
				// unknown names.
				if(typeids.Count > 0)
					this.AContext.UdfDefinitionAccess.PreReadByCode((int)this.clientType, typeids) ;
			}
			else
			{
				// Reads every definition for this client type; the returned records are not used
				// here.
				this.AContext.UdfDefinitionAccess.Read((int)this.clientType, null) ;
			}
		}

		/// <summary>
		/// Returns false for null and for values that are not AbEntryObject; everything else is
		/// delegated to DoValidate together with the message reference.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			if(v == null)
				return false ;
			// The test runs in the opposite direction to CreateObject: the value's runtime type
			// must be AbEntryObject or a subclass of it.
			if(!typeof(AbEntryObject).IsAssignableFrom(v.GetType()))
				return false ;

			// The value is cast with `as`, so DoValidate receives null if the object is not an
			// MxMultiValue.
			return this.DoValidate(v as MxMultiValue, ref msg) ;
		}

		#endregion

		#region Field Availablity by ClientType

		/// <summary>
		/// Static lookup from a field code id to the client-type strings that field applies to. The
		/// id is lowercased, hashed with FNV-1a, and each case confirms the exact text before
		/// returning. Every call builds a new list, so callers may modify the result.
		/// </summary>
		public static List<string> GetAbEntryFieldAppliesTo(FieldCode code)
		{
			var codeID = ModelHelpers.ToSysLower(code.ID) ;

			// Lists hold all three client-type strings, the first two, the last two, or only the
			// third, depending on the field.
			switch(StringHasher.Fnv1aHash(codeID))
			{
			case 1746258028 :
				if(codeID == StringTableLoader.GetString(16879))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1361572173 :
				if(codeID == StringTableLoader.GetString(29200))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2000032175 :
				if(codeID == StringTableLoader.GetString(54589))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1209908154 :
				if(codeID == StringTableLoader.GetString(54587))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1193130535 :
				if(codeID == StringTableLoader.GetString(54466))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1176352916 :
				if(codeID == StringTableLoader.GetString(54473))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1159575297 :
				if(codeID == StringTableLoader.GetString(54480))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 668295191 :
				if(codeID == StringTableLoader.GetString(54522))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1359992828 :
				if(codeID == StringTableLoader.GetString(54431))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 608750127 :
				if(codeID == StringTableLoader.GetString(54433))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 141582903 :
				if(codeID == StringTableLoader.GetString(54338))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 745154899 :
				if(codeID == StringTableLoader.GetString(54347))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 151596098 :
				if(codeID == StringTableLoader.GetString(54608))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 134818479 :
				if(codeID == StringTableLoader.GetString(54623))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 118040860 :
				if(codeID == StringTableLoader.GetString(54630))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 343796922 :
				if(codeID == StringTableLoader.GetString(54373))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2250120532 :
				if(codeID == StringTableLoader.GetString(54495))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2324124615 :
				if(codeID == StringTableLoader.GetString(54564))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2433869067 :
				if(codeID == StringTableLoader.GetString(54548))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2493207011 :
				if(codeID == StringTableLoader.GetString(54355))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2649722891 :
				if(codeID == StringTableLoader.GetString(54402))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2676444851 :
				if(codeID == StringTableLoader.GetString(54502))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2904410353 :
				if(codeID == StringTableLoader.GetString(54533))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2925676064 :
				if(codeID == StringTableLoader.GetString(54517))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3007210128 :
				if(codeID == StringTableLoader.GetString(54446))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3061572404 :
				if(codeID == StringTableLoader.GetString(54421))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3339240540 :
				if(codeID == StringTableLoader.GetString(54562))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3475980913 :
				if(codeID == StringTableLoader.GetString(30811))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3476923719 :
				if(codeID == StringTableLoader.GetString(54454))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3565433574 :
				if(codeID == StringTableLoader.GetString(54457))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 4162285495 :
				if(codeID == StringTableLoader.GetString(54569))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 4243573962 :
				if(codeID == StringTableLoader.GetString(54637))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			// From here the lists narrow to the first two client-type strings.
			case 1729948227 :
				if(codeID == StringTableLoader.GetString(54289))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
				break ;
			case 1258262308 :
				if(codeID == StringTableLoader.GetString(54645))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
				break ;
			case 3960535305 :
				if(codeID == StringTableLoader.GetString(54378))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
				break ;
			case 3859695904 :
				if(codeID == StringTableLoader.GetString(54396))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
				break ;
			case 2904635115 :
				if(codeID == StringTableLoader.GetString(54273))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759) } ;
				break ;
			// These ids apply to the second and third client-type strings only.
			case 1769387450 :
				if(codeID == StringTableLoader.GetString(54317))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1931315323 :
				if(codeID == StringTableLoader.GetString(54327))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1066480562 :
				if(codeID == StringTableLoader.GetString(54330))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 1841001535 :
				if(codeID == StringTableLoader.GetString(52180))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2124815790 :
				if(codeID == StringTableLoader.GetString(54304))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 2471448074 :
				if(codeID == StringTableLoader.GetString(52163))
					return new List<string> { StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			// These ids apply to the third client-type string only, matching the non-default-only
			// key and nested Contact fields.
			case 2316666100 :
				if(codeID == StringTableLoader.GetString(52191))
					return new List<string> { StringTableLoader.GetString(16762) } ;
				break ;
			case 3939368189 :
				if(codeID == StringTableLoader.GetString(52193))
					return new List<string> { StringTableLoader.GetString(16762) } ;
				break ;
			// Two more ids apply to all three client-type strings again.
			case 1674645177 :
				if(codeID == StringTableLoader.GetString(52200))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			case 3459205072 :
				if(codeID == StringTableLoader.GetString(52208))
					return new List<string> { StringTableLoader.GetString(16751), StringTableLoader.GetString(16759), StringTableLoader.GetString(16762) } ;
				break ;
			// These final two ids also apply to the third client-type string only.
			case 1594910593 :
				if(codeID == StringTableLoader.GetString(52104))
					return new List<string> { StringTableLoader.GetString(16762) } ;
				break ;
			case 3747340360 :
				if(codeID == StringTableLoader.GetString(52219))
					return new List<string> { StringTableLoader.GetString(16762) } ;
				break ;
			}
			// Unknown ids, and ids whose hash matches but whose text differs, both get an empty
			// list.
			return new List<string>() ;
		}

		/// <summary>
		/// Maps flag bits 1, 2 and 4 to the three client-type strings, in that order. For example,
		/// 5 yields the first and third strings, 0 yields an empty list, and higher bits are
		/// ignored.
		/// </summary>
		public override List<string> GetAppliesTo(int clientType)
		{
			var list = new List<string>() ;

			if((clientType & 1) != 0)
				list.Add(StringTableLoader.GetString(16751)) ;
			if((clientType & 2) != 0)
				list.Add(StringTableLoader.GetString(16759)) ;
			if((clientType & 4) != 0)
				list.Add(StringTableLoader.GetString(16762)) ;

			return list ;
		}

		/// <summary>
		/// Delegates to the static table, so the result depends only on the code and ignores this
		/// schema's own ClientType.
		/// </summary>
		public List<string> GetAppliesTo(FieldCode code)
		{
			return AbEntrySchema.GetAbEntryFieldAppliesTo(code) ;
		}

		#endregion

		#endregion
	}
}
