/*
 * Defines an abstract base for field schemas and an abstract base for values that carry metadata.
 * A field schema holds descriptive, query, security and version settings that its constructors
 * give defaults. It matches code strings against its FieldCode parent chain, reading one id at a
 * time through FieldCode.ParseCode, and it writes its settings into a metadata object by
 * dispatching on each attribute's code. Settings that come from a UDF definition are written only
 * when one is attached. A value creates its metadata only when first read and drops it again on
 * Clear.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;


namespace Valraria.Model
{
	public abstract class MxFieldSchema : ISecDescriptor2Lvl
	{

		/// <summary>
		/// Written into the "Type" entry by UpdateMetadata.
		/// </summary>
		public abstract String ValrariaType { get; }

		/// <summary>
		/// Used by both CreateObject overloads below, which may return null when this returns null.
		/// </summary>
		public abstract T CreateObject<T>() where T : class;

		/// <summary>
		/// Returns whether the value passes; any message goes back through msg.
		/// </summary>
		public abstract bool Validate(IValue v, ref string msg);


		IAccessContext _actx;
		FieldCode _fid;

		string _label;
		string _resid;
		string _path;
		bool _mayassign;
		bool _nullable;
		bool _hidden;
		string[] _appliesto;
		MxFunction _fnkind;
		/// <summary>
		/// Set only by the function constructor; MatchFunctional delegates matching to it when
		/// present.
		/// </summary>
		MxFieldSchema _basetype;
		/// <summary>
		/// Operator names; null clears the IsQueryRestricted list in UpdateMetadata, while an empty
		/// array adds nothing to it.
		/// </summary>
		string[] _queryable;
		bool _sortable;
		string[] _aggregatable;
		bool _hasopt;
		string _assoc;
		VersionInfo _verinfo;
		bool _internal;
		bool _entry;
		bool _defentry;
		ClientType _clienttype;
		Single _cplx;
		bool _hassecdesc;
		string _fuacl;
		string _ruacl;
		/// <summary>
		/// Raw name, which the Name getter returns only while no label is set.
		/// </summary>
		protected string name;

		public IAccessContext AContext { get { return _actx; } protected set { _actx = value; } }

		public FieldCode Code { get { return _fid; } protected set { _fid = value; } }

		/// <summary>
		/// The getter prefers the label, but the setter writes only the raw name. With name
		/// "Amount" and label "Total", Name returns "Total", and assigning Name changes nothing
		/// visible until the label is cleared.
		/// </summary>
		public string Name { get { return (string.IsNullOrEmpty(_label) ? name  : _label); } set { name = value; } }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public string ResourceId
        {
            get { return _resid; }
            set { _resid = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public bool Assignable
        {
            get { return _mayassign; }
            set { _mayassign = value; }
        }

		public bool Nullable
        {
            get { return _nullable; }
            set { _nullable = value; }
        }

		public bool Hidden
		{
			get { return _hidden; }
			set { _hidden = value; }
        }
		
		public String[] AppliesTo
		{
			get { return _appliesto; }
			set { _appliesto = value; }
        }

		public MxFunction Function
		{
			get { return _fnkind; }
			protected set { _fnkind = value; }
		}

		public MxFieldSchema BaseType
		{
			get { return _basetype; }
			protected set { _basetype = value; }
		}
		
		public string[] Queryable
		{
			get { return _queryable; }
			set { _queryable = value; }
        }
		
		public bool Sortable
		{
			get { return _sortable; }
			set { _sortable = value; }
        }

		public String[] Aggregatable
		{
			get { return _aggregatable; }
			set { _aggregatable = value; }
        }

		public bool HasOption
		{
			get { return _hasopt; }
			set { _hasopt = value; }
        }
		
		public string Associated
		{
			get { return _assoc; }
			set { _assoc = value; }
        }

		public VersionInfo Version
		{
			get { return _verinfo; }
			internal set { _verinfo = value; }
        }

		public bool Internal
		{
			get { return _internal; }
			set { _internal = value; }
        }

		public bool Entry
		{
			get { return _entry; }
			set { _entry = value; }
		}

		public bool DefaultEntry
		{
			get { return _defentry; }
			protected set { _defentry = value; }
		}

		public ClientType ClientType
		{
			get { return _clienttype; }
			protected set { _clienttype = value; }
		}

        public float ExecutionComplexity
		{
			get { return _cplx; }
			protected set { _cplx = value; }
		}
		
		public bool HasSecDescriptor
		{
			get { return _hassecdesc; }
			protected set { _hassecdesc = value; }
		}
		
		public string FullAccess
		{
			get { return _fuacl; }
			protected set { _fuacl = value; }
		}
		
		public string ReadAccess
		{
			get { return _ruacl; }
			protected set { _ruacl = value; }
        }

		/// <summary>
		/// Default field: assignable, not sortable, complexity 1, no UDF. The Queryable assignment
		/// calls the virtual GetDefaultOperators, so a derived override runs before the derived
		/// constructor body has set its own fields.
		/// </summary>
		public MxFieldSchema(IAccessContext ctx, FieldCode code)
		{
			AContext = ctx;
			Code = code;

			UdfDefinition = null;

			Function = null;
			BaseType = null;

			Name = null;
			Path = null;

			Nullable = false;
			Hidden = false;
				
			Assignable = true;
			Queryable = GetDefaultOperators();
			Sortable = false;

			Aggregatable = null;

			HasOption = false;
			Associated = null;

			Internal = false;
			Entry = false;
			DefaultEntry = false;

			ClientType = ClientType.Unknown;
			ExecutionComplexity = 1;
			
			HasSecDescriptor = false;
			FullAccess = null;
			ReadAccess = null;
		}

		/// <summary>
		/// Same defaults as the plain constructor, but it attaches a UDF definition, which drives
		/// the UDF-only branches of UpdateMetadata.
		/// </summary>
		protected MxFieldSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def)
		{
			AContext = ctx;
			Code = code;

			UdfDefinition = def;

			Function = null;
			BaseType = null;

			Name = null;
			Path = null;

			Nullable = false;
			Hidden = false;
			
			Assignable = true;
			Queryable = GetDefaultOperators();
			Sortable = false;

			Aggregatable = null;

			HasOption = false;
			Associated = null;

			Internal = false;
			Entry = false;
			DefaultEntry = false;

			ClientType = ClientType.Unknown;
			ExecutionComplexity = 1;

			HasSecDescriptor = false;
			FullAccess = null;
			ReadAccess = null;
		}

		/// <summary>
		/// Same defaults with a raw name. Associated is not assigned here, so it keeps the field
		/// default of null.
		/// </summary>
		public MxFieldSchema(IAccessContext ctx, FieldCode code, string name)
		{
			AContext = ctx;
			Code = code;
			
			UdfDefinition = null;
			
			Function = null;
			BaseType = null;
			
			Name = name;
			Path = null;
			
			Nullable = false;
			Hidden = false;
			
			Assignable = true;
			Queryable = GetDefaultOperators();
			Sortable = false;
			
			Aggregatable = null;
			
			HasOption = false;
			
			Internal = false;
			Entry = false;
			DefaultEntry = false;
			
			ClientType = ClientType.Unknown;
			ExecutionComplexity = 1;

			HasSecDescriptor = false;
			FullAccess = null;
			ReadAccess = null;
		}

		/// <summary>
		/// Function field over a base type: read-only, sortable, and with an empty operator list
		/// instead of the defaults.
		/// </summary>
		public MxFieldSchema(IAccessContext ctx, FieldCode code, MxFunction fx, MxFieldSchema baseType)
		{
			AContext = ctx;
			Code = code;
			
			UdfDefinition = null;
			
			Function = fx;
			BaseType = baseType;
			
			Name = null;
			Path = null;
			
			Nullable = false;
			Hidden = false;
			
			Assignable = false;
			Queryable = new String[] { };
			Sortable = true;
	
			Aggregatable = null;
			
			HasOption = false;
			
			Internal = false;
			Entry = false;
			DefaultEntry = false;
			
			ClientType = ClientType.Unknown;
			ExecutionComplexity = 1;

			HasSecDescriptor = false;
			FullAccess = null;
			ReadAccess = null;
		}

		/// <summary>
		/// The setter runs only on a non-null object, and the object is returned whether or not it
		/// ran.
		/// </summary>
		public T CreateObject<T>(Action<T> setter) where T : class
		{
			var value = CreateObject<T>();
			if (value != null && setter != null)
				setter(value);
			return value;
		}

		/// <summary>
		/// Returns null both when creation fails and when the setter returns false, so a caller can
		/// reject the new object.
		/// </summary>
		public T CreateObject<T>(Func<T, bool> setter) where T : class
		{
			var value = CreateObject<T>();
			if (value == null)
				return null;
			if (setter != null)
			{
				if (!setter(value))
					return null;
			}
			return value;
		}

		/// <summary>
		/// Base schemas allow no operators; overrides supply the operator names a field type
		/// accepts.
		/// </summary>
		public virtual String[] GetDefaultOperators()
		{
			return new string[] { };
		}

		/// <summary>
		/// Takes the first id from code and matches it against this schema's code chain. Returns
		/// false when no id can be parsed.
		/// </summary>
		public bool Match(string code)
		{
			if (!FieldCode.ParseCode(out string id, ref code))
				return false;
			return MatchCodeChain(Code, id, ref code);
		}

		/// <summary>
		/// The code must spell the whole chain from the top. If code is not null after matching,
		/// the call still succeeds for plain schemas but fails for any MxMultiValueBaseSchema.
		/// </summary>
		public bool MatchFull(string code)
		{
			if (!FieldCode.ParseCode(out string id, ref code))
				return false;
			if (!MatchCodeChainFull(Code, id, ref code))
				return false;
			if (code == null)
				return true;
			return (!typeof(MxMultiValueBaseSchema).IsAssignableFrom(GetType()));
		}

		// synthetics and calculated pass on via the base-type
		public bool MatchFunctional(string code)
		{
			if (BaseType != null)
				return BaseType.Match(code);
			return Match(code);
		}

		/// <summary>
		/// Above the root (c null), only BUILTIN.ANY matches. An id matching level c ends the walk
		/// at once. Otherwise the parent must match first, and then the next id parsed from the
		/// shared ref code must match c. For root P with child C, code "C" matches directly; "P"
		/// then "C" matches through the parent; an ANY prefix is optional.
		/// </summary>
		internal static bool MatchCodeChain(FieldCode c, string id, ref string code)
		{
			if (c == null)
				return (ModelHelpers.SysString.Equal(BUILTIN.ANY, id));
			if (c.Any(new string[] { id }))
				return true;
			// otherwise the parent level has to match first
			if (MatchCodeChain(c.Parent, id, ref code))
			{
				if (!FieldCode.ParseCode(out id, ref code))
					return false; // but no code left to match
				return c.Any(new string[] { id });
			}
			return false;
		}

		/// <summary>
		/// The recursion always reaches the null level first, so the code must begin with
		/// BUILTIN.ANY, followed by one id per level from the root down. For root P with child C,
		/// only ANY, P, C matches C.
		/// </summary>
		internal static bool MatchCodeChainFull(FieldCode c, string id, ref string code)
		{
			// same as MatchCodeChain above, but a match at this level alone is not matching everything
			if (c == null)
				return (ModelHelpers.SysString.Equal(BUILTIN.ANY, id));
			if (MatchCodeChainFull(c.Parent, id, ref code))
			{
				if (!FieldCode.ParseCode(out id, ref code))
					return false;
				return c.Any(new string[] { id });
			}
			return false;
		}

		/// <summary>
		/// Takes the same steps as Match.
		/// </summary>
		public bool MatchPartial(string code)
		{
			if (!FieldCode.ParseCode(out string id, ref code))
				return false;
			return MatchCodeChain(Code, id, ref code);
		}

		/// <summary>
		/// The base returns true and leaves pcode and fsch unchanged.
		/// </summary>
		public virtual bool TryGetProperty(string code, Func<MxFieldSchema, bool> fnstop, ref string pcode, ref MxFieldSchema fsch)
		{
			// synthetics override this functionalities to provide ordering code levels,
			// while in here field codes just ignore the code completely
			return true;
		}

		/// <summary>
		/// Uses a stop function that never stops.
		/// </summary>
		public bool TryGetProperty(string code, ref string pcode, ref MxFieldSchema psch)
		{
			return TryGetProperty(code, c => false, ref pcode, ref psch);
		}

		/// <summary>
		/// The base returns this schema and leaves pcode unchanged.
		/// </summary>
		public virtual MxFieldSchema GetProperty(string code, Func<MxFieldSchema, bool> fnstop, ref string pcode)
		{
			// synthetics override this functionalities to provide ordering code levels,
			// while in here field codes just ignore the code completely
			return this;
		}

		public MxFieldSchema GetProperty(string code, ref string pcode)
		{
			return GetProperty(code, c => false, ref pcode);
		}

		// descendant classes need to overload this to write metadata into given metadata object based on the field-schema
		internal virtual void UpdateMetadataFromScope(IValue om, IScope ds, ISecStatus ss, string option = null)
		{
			var scope = ds.GetPropertyScope(BUILTIN.META);

			if (scope != null)
				UpdateMetadata(om.Metadata, scope, ss, option);
		}

		/// <summary>
		/// For each field id in the scope, looks up the attribute schema and skips ids the metadata
		/// schema does not know. The first branch whose code matches handles the id and continues,
		/// so ids with no branch are left untouched. A non-null appliesto argument replaces
		/// AppliesTo, and type selects a type-specific mandatory rule.
		/// </summary>
		public virtual void UpdateMetadata(IMetadataObject o, IScope scope, ISecStatus ss, string type = null, string[] appliesto = null)
		{
			foreach (var fid in scope.GetScope())
			{
				MxFieldSchema asch = o.Schema[fid];

				if (asch == null)
					continue;

                if (asch.Code.Any(new string[] { "Key" }))
				{
					// The metadata key takes this field's FID rather than a value from the scope.
					o.Key.TryParse(Code.FID);
					continue;
				}

                if (asch.Code.Any(new string[] { "FIDS" }))
				{
					var alias = (o as IMultiValue).Property<IEnum2List<StringEnum2Schema, string>>(fid);
					if (Code.Alias != null)
                        alias.AddRange(Code.Alias);
					else
						alias.Clear();
					continue;
				}

				if (asch.Code.Any(new string[] { "Type" }))
				{
					(o as IMultiValue).Property<IStringValue>(fid).Value = ValrariaType;
					continue;
				}

				if (asch.Code.Any(new string[] { "AppliesTo" }))
				{
					var applist = (o as IMultiValue).Property<IEnum2List<StringEnum2Schema, string>>(fid);
					if (appliesto != null)
						applist.AddRange(appliesto);
					else if (AppliesTo != null)
						applist.AddRange(AppliesTo);
					else
						applist.Clear();
					continue;
				}

                // A UDF's own name wins. Otherwise the customization labels are pre-read into the
                // context cache if they are not cached yet, then looked up by ResourceId with Name
                // as the second argument.
                if (asch.Code.Any(new string[] { "Name", "Label" }))
                {
                    if (UdfDefinition != null)
                        (o as IMultiValue).Property<IStringValue>(fid).Value = UdfDefinition.Name;
					else
					{
						if (!AContext.CustomizationLabel.Cached)
							AContext.CustomizationLabel.PreRead(AContext);
                        (o as IMultiValue).Property<IStringValue>(fid).Value = AContext.CustomizationLabel.Get(ResourceId, Name);
                    }
					continue;
				}

                if (asch.Code.Any(new string[] { "IsWriteAccessGranted" }))
				{
                    (o as IMultiValue).Property<IBooleanValue>(fid).Value = Assignable;
                    continue;
                }

                if (asch.Code.Any(new string[] { "UDFDefinition" }))
                {
                    // Writes under BUILTIN.UDFD rather than under fid, and only for non-system
                    // UDFs; anything else clears that entry.
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<SecAccess2LvlObject>(BUILTIN.UDFD).ApplyUdfDefinition(UdfDefinition);
					else
						o.Property2(BUILTIN.UDFD).Clear();
                    continue;
                }

                // Copies the given security status, or clears the entry when none is passed.
                if (asch.Code.Any(new string[] { "Security" }))
				{
					if (ss != null)
						ss.CopyTo((o as IMultiValue).Property<ISecStatus>(fid));
					else
						(o as IMultiValue).Property<ISecStatus>(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "ParentFolder" }))
                {
                    // ParentFolder, Namespace and Folder are filled only for non-system UDFs and
                    // cleared otherwise. Namespace takes Path, and the two folder entries take the
                    // UDF's CodeId.
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<FolderKey>(fid).Assign(UdfDefinition.CodeId);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "Namespace" }))
				{
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<IStringValue>(fid).Value = Path;
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "Folder" }))
				{
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<FolderObject>(fid).Key.Assign(UdfDefinition.CodeId);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "HasChoice" }))
				{
                    (o as IMultiValue).Property<IBooleanValue>(fid).Value = HasOption;
                    continue;
                }

                if (asch.Code.Any(new string[] { "AssociatedField" }))
				{
					(o as IMultiValue).Property<IStringValue>(fid).Value = Associated;
					continue;
                }

                // This branch fills the attribute flags under BUILTIN.FFLG through FillAttributes;
                // it does not write the resource id.
                if (asch.Code.Any(new string[] { "ResourceId" }))
				{
                    FillAttributes((o as IMultiValue).Property<Attributes>(BUILTIN.FFLG));
                    continue;
                }

                if (asch.Code.Any(new string[] { "IsNullAllowed" }))
				{
					(o as IMultiValue).Property<IBooleanValue>(fid).Value = Nullable;
					continue;
				}

                if (asch.Code.Any(new string[] { "IsMandatory" }))
				{
					// With a type, the rule is looked up for this field and that type; otherwise
					// for the field alone.
					if (type != null)
					{
						(o as IMultiValue).Property<FormulaExpressionField>(fid).Rule = AContext.Mandatory.GetRule(this, type);
						continue;
					}
					(o as IMultiValue).Property<FormulaExpressionField>(fid).Rule = AContext.Mandatory.GetRule(this);
					continue;
				}

                if (asch.Code.Any(new string[] { "IsUDFCalculated" }))
                {
                    // Only non-system UDFs get a formula rule; built-in and system fields are
                    // cleared.
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<FormulaExpressionField>(fid).Rule = AContext.Formula.GetFormula(UdfDefinition);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "IsQueryRestricted" }))
				{
					// Appends the operator names. An empty array, as function fields have, adds
					// nothing, while null clears the list.
					var q = (o as IMultiValue).Property<IEnum2List<StringEnum2Schema, string>>(fid);
					if (Queryable != null)
						q.AddRange(Queryable);
					else
						q.Clear();
					continue;
				}

                if (asch.Code.Any(new string[] { "IsSortRestricted" }))
				{
					(o as IMultiValue).Property<IBooleanValue>(fid).Value = Sortable;
					continue;
				}

                if (asch.Code.Any(new string[] { "SortOrder" }))
				{
                    if (UdfDefinition != null && !UdfDefinition.IsSystemUdf)
                        (o as IMultiValue).Property<IStringValue>(fid).Value = UdfDefinitionRecord.GetValrariaDataSortValue(UdfDefinition.SortOrder);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "IsHidden" }))
                {
					(o as IMultiValue).Property<IBooleanValue>(fid).Value = Hidden;
                    continue;
                }

                // RequestedBy, Creator, CreationDate and Tag need only a UDF, so unlike the folder
                // entries they are also filled for system UDFs.
                if (asch.Code.Any(new string[] { "RequestedBy" }))
				{
                    if (UdfDefinition != null)
                        (o as IMultiValue).Property<UidKey>(fid).Assign(UdfDefinition.RequestedBy);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "Creator" }))
				{
                    if (UdfDefinition != null)
                        (o as IMultiValue).Property<UidKey>(fid).Assign(UdfDefinition.Creator);
					else
						o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "CreationDate" }))
				{
                    if (UdfDefinition != null)
                    {
                        // The stored creation date is parsed using the attribute's own
                        // DateTimeSchema database-UTC setting, and the entry is cleared when
                        // parsing fails.
                        if (DateTimeSchema.TryParseAny(out DateTime dt, out bool flags, out bool inj, UdfDefinition.CreateDate, (asch as DateTimeSchema).DateTimeContext.IsDatabaseUtc))
                            (o as IMultiValue).Property<DateTimeField>(fid).SetDateTime(dt);
						else
                            o.Property2(fid).Clear();
                    }
                    else
                        o.Property2(fid).Clear();
                    continue;
                }

                if (asch.Code.Any(new string[] { "Tag" }))
				{
                    if (UdfDefinition != null)
                        (o as IMultiValue).Property<IStringValue>(fid).Value = UdfDefinition.Tag;
					else
						o.Property2(fid).Clear();
					continue;
				}
			}
		}

		/// <summary>
		/// Hook for derived schemas to add attribute flags; the base adds none.
		/// </summary>
		public virtual void GetAttributes(Attributes attrb)
		{
		}

		internal void FillAttributes(Attributes attrb)
		{
			// Clearing first means the result holds only what GetAttributes adds.
			attrb.Clear();
			GetAttributes(attrb);
        }

        public virtual void PrepareProperties(IEnumerable<string> codes)
        {

        }

		public virtual void AddLabelFilter(LogicalClause or, CustomizationStringSchema fsch)
		{
        }

		// does nothing without resource id
        public virtual void ReadLabel(IAccessContext ctx)
        {
			// Unlike the Name/Label branch of UpdateMetadata, passes null as the second argument
			// and stores the result as the label.
			if (!string.IsNullOrEmpty(ResourceId))
				Label = ctx.CustomizationLabel.Get(ResourceId, null);
        }

        // returns: 0 = equal, -1 = different major, -2 = newer minor requested, 1 = older minor requested
        public virtual int CheckCompatibility(VersionInfo vinfo)
		{
			if (vinfo.Major != Version.Major)
				return -1;
			if (Version.Minor < vinfo.Minor)
				return -2;
			else if (Version.Minor > vinfo.Minor)
				return 1;
			return 0;
		}

		public virtual bool ChangeCompatibility(VersionInfo vinfo)
		{
			// Accepts only a version equal to Version under VersionInfo's == operator, with none
			// of the minor-version outcomes of CheckCompatibility.
			return (Version == vinfo);
		}

		public virtual IEnumerable<VersionInfo> GetSupportedVersions()
		{
			// Yields nothing when no version is set, otherwise only that one version.
			var ver = Version;
			if (ver != null)
				yield return ver;
		}

		public virtual String GetMandatoryId()
		{
			return null;
		}

		public override string ToString()
		{
			// Produces text such as "[Valraria.Model.SomeSchema: Amount]", made from the base
			// ToString and the code's ID.
			return string.Format("[{0}: {1}]", base.ToString(), Code.ID);
		}

		// UDF definition
		UdfDefinitionRecord _udfdef;

		/// <summary>
		/// Null for fields not built from a UDF; UpdateMetadata tests it before filling the
		/// UDF-related entries.
		/// </summary>
		public UdfDefinitionRecord UdfDefinition
		{
			get { return _udfdef; }
			protected set { _udfdef = value; }
		}
	}

	public abstract class MxValue : IValue
	{
		/// <summary>Code of the key property of an object (the code its schema registers the key under).</summary>
		public static readonly string ID_CODE = StringTable.GetString(16533);
		/// <summary>Code of the property that holds an object's display text.</summary>
		public const string DISPLAYVALUE_CODE = "DisplayValue";

		/// <summary>
		/// Stays null until Metadata is first read or copied into.
		/// </summary>
		protected IMetadataObject _metadata;

        public abstract bool HasValue { get; }

        public abstract string DisplayValue { get; }

		public abstract void Compact(IValue o);


		public MxValue()
		{
			_metadata = null;
		}

		/// <summary>
		/// Lets callers test for metadata without the Metadata getter creating it.
		/// </summary>
		public virtual bool HasMetadata { get { return (_metadata != null); } }

		public virtual IMetadataObject Metadata
		{
			get
			{
				// The fallback metadata uses a schema with a "Generic" code and no context.
				if (_metadata == null)
					_metadata = new MetadataObject(new MetadataSchema(null, new FieldCode("Generic")));
				return _metadata;
			}
		}

		public virtual void Clear()
		{
			// Drops the metadata entirely, so the next read creates a fresh generic object.
			_metadata = null;
		}

		public virtual void CopyTo(IValue o)
		{
			// Skipped when this value has no metadata, so the target's metadata is not created
			// just by copying.
			if (_metadata != null)
				_metadata.CopyTo(o.Metadata);
		}

		public virtual int GetETag()
		{
			// Defaults to the object hash code; derived values can override it to give a
			// content-based tag.
			return GetHashCode();
		}
	}
}
