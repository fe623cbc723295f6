/*
 * Holds the sub-property schemas of a compound field in a dictionary keyed by code. One schema
 * object is stored under its ID and under each alias. Subclasses implement AddProperty by calling
 * Add once per sub-property and passing along the requested name, so a named request creates only
 * the matching entry and a null name creates all of them. Lookups take the first segment of a path
 * and recurse into nested multi-value or item-enum schemas. The GetProperty, CreateProperty and
 * EnsureProperty paths create missing entries lazily. ApplySecurityScope walks a value's scope and
 * pushes a computed security status into each child value, and enumeration removes the alias
 * duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Valraria;
using Valraria.Data;
using Valraria.Model.ValueTypes;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Access = Valraria.Model.Security;

namespace Valraria.Model
{
    /// <summary>
    /// Declaration of MxMultiValueSchema abstract class.
    /// </summary>
    public abstract class MxMultiValueSchema: MxMultiValueBaseSchema, IEnumerable<MxFieldSchema>
    {
        //
        // protected members
        //
        protected Dictionary<string, MxFieldSchema> Properties = new Dictionary<string, MxFieldSchema>(ModelHelpers.SysString.Comparer);
        /// <summary>
        /// Null unless the constructor that takes a default property name was used.
        /// </summary>
        private string defaultProperty;

        //
        // protected properties
        //
        public string DefaultProperty { get { return defaultProperty; } protected set { defaultProperty = value; } }

        //
        // Constructors and destructor
        //

        /// <summary>
        /// Basic constructor
        /// </summary>
        public MxMultiValueSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            DefaultProperty = null;
        }

        public MxMultiValueSchema(IAccessContext ctx, string defaultProperty, FieldCode code) : base(ctx, code)
        {
            DefaultProperty = defaultProperty;
        }

        public MxMultiValueSchema(IAccessContext ctx, FieldCode code, string name) : base(ctx, code, name)
        {
            DefaultProperty = null;
        }

        //
        // Public operators
        // 

        /// <summary>
        /// indexer for enumerator
        /// </summary>
        public MxFieldSchema this[string fcode]
        {
            get
            {
                // Goes through GetProperty, so reading an unknown code may create the property
                // through EnsureProperty instead of returning null.
                return GetProperty(fcode);
            }
        }

        //
        // Public methods
        //
        public virtual bool Contains(string fcode)
        {
            MxFieldSchema psch;
            // Lookup only: unlike the indexer, this never creates a property.
            return TryGetProperty(fcode, out psch);
        }

        /// <summary>
        /// Get property schema from field path
        /// Fcode is relative to this compound schema
        /// Fcode cannot include parent object name
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        public override bool TryGetProperty(string fcode, out MxFieldSchema psch)
        {
            psch = null;

            // Takes the leading segment off fcode, with this schema's ID passed along, and leaves
            // the rest of the path in fcode. A null remainder means the path ends at this level.
            string s = FieldCode.ParseScode(ref fcode, Code.ID);
            if(string.IsNullOrEmpty(s))
                return false;

            MxFieldSchema pobj;
            if(!Properties.TryGetValue(s, out pobj))
                return false;

            if(fcode == null)
            {
                psch = pobj;
                return true;
            }

            // For an item enumeration the rest of the path is resolved against its item schema,
            // not against the enumeration itself.
            if(pobj is ItemEnumSchema)
            {
                ItemEnumSchema pitem = (ItemEnumSchema)pobj;
                return pitem.GetItemSchema().TryGetProperty(fcode, out psch);
            }

            if(pobj is MxMultiValueBaseSchema)
            {
                return ((MxMultiValueBaseSchema)pobj).TryGetProperty(fcode, out psch);
            }

            // A scalar property with path left over is still returned as the match. The rest of
            // the path is not resolved any further.
            psch = pobj;
            return true;
        }

        public override bool TryGetProperty(string code, Func<MxFieldSchema, bool> fnstop, ref string pcode, ref MxFieldSchema psch)
        {
            // This overload never creates properties. pcode and psch are overwritten at each level
            // that matches, so when a deeper level fails they still hold the last schema that
            // matched and the path left after it.
            string name = FieldCode.ParseNext(ref code);
            if(string.IsNullOrWhiteSpace(name))
                return false;

            MxFieldSchema obj;
            if(!Properties.TryGetValue(name, out obj))
                return false;

            pcode = code;
            psch = obj;
            if(string.IsNullOrEmpty(code))
                return true;

            // The caller's predicate can stop the descent at this schema. pcode then holds the
            // unresolved remainder.
            if(fnstop(obj))
                return true;

            return obj.TryGetProperty(code, fnstop, ref pcode, ref psch);
        }

        public override MxFieldSchema GetProperty(string code, Func<MxFieldSchema, bool> fnstop, ref string pcode)
        {
            string name = FieldCode.ParseNext(ref code);
            if(string.IsNullOrEmpty(name))
                return null;

            MxFieldSchema field;
            if(!Properties.TryGetValue(name, out field))    {
                // Unlike the TryGetProperty overload, a missing name is created here. Resolution
                // fails only if the subclass registers nothing under that name.
                field = CreateProperty(name);   // create as 'normal'
                if(field == null)
                    return null;
            }

            pcode = code;
            if(string.IsNullOrEmpty(code))
                return field;

            if(fnstop(field))
                return field;

            return field.GetProperty(code, fnstop, ref pcode);
        }

        public MxFieldSchema CreateProperty(string pname)
        {
            // Asks the subclass to add just the entry named pname. Add registers it only if pname
            // equals the code's ID or one of its aliases, ignoring case. The key pname is then
            // looked up directly, without parsing a path.
            AddProperty(pname, false);
            {
                MxFieldSchema psch;
                if(!Properties.TryGetValue(pname, out psch))
                    return null;

                return psch;
            }
        }

        public MxFieldSchema CreateFunctionalProperty(IAccessContext ctx, MxFunction func)
        {
            MxFieldSchema psch = null;
            // Any inner code the function wraps is resolved, and created if needed, before the
            // function schema is built, so the creator below receives that inner schema.
            if(func.InnerCode != null)
            {
                psch = GetProperty (func.InnerCode);
                if(psch == null)
                    return null;
            }

            // Passing func.Name as the filter means the function schema is registered only if
            // func.Name matches the new code's ID or an alias. Otherwise the lookup below returns
            // null.
            Add (new FieldCode(Code, func.Name, func.Alias), (c) => func.CreateSchema(ctx, c, psch), func.Name);

            MxFieldSchema fsch;
            if(!Properties.TryGetValue(func.Name, out fsch))
                return null;

            return fsch;
        }

        internal override MxFieldSchema EnsureProperty(string c)
        {
            string code = FieldCode.ParseScode(ref c, Code.ID);
            // A path with no leading segment cannot be created, so this throws instead of
            // returning null.
            if(string.IsNullOrEmpty(code))
                throw new MxException(StringTableLoader.GetString(9074));

            // AddProperty keeps existing entries unchanged (see DoAdd), so calling it for a
            // property that already exists does not replace it.
            AddProperty(code, false);

            MxFieldSchema psch;
            // If the subclass registered nothing under this code, psch stays null. Null then comes
            // back from every branch below.
            TryGetProperty(code, out psch);

            if(c == null)
                return psch;

            if(psch is ItemEnumSchema)
                return ((ItemEnumSchema)psch).GetItemSchema().EnsureProperty(c);

            // Nested multi-value schemas continue creating along the rest of the path. A scalar
            // schema with path left over is returned as it is.
            if(psch is MxMultiValueBaseSchema)
                psch = ((MxMultiValueBaseSchema)psch).EnsureProperty(c);

            return psch;
        }

        //
        // Public methods
        //
        public void CreateAllProperties()
        {
            // A null name makes every Add call in the subclass register its property.
            AddProperty(null, false);
        }

        public virtual void CreateAllProperties(bool includeLabels)
        {
            AddProperty(null, includeLabels);
        }

        //
        // Protected methods
        //
        protected abstract void AddProperty(string propertyName, bool includeLabels);

        /// <summary>
        /// Wraps a single code in a sequence so that Add and Del can loop over an ID with no
        /// aliases and an ID with aliases in the same way.
        /// </summary>
        private static IEnumerable<T> Enumerate<T>(T v)
        {
            yield return v;
        }

        /// <summary>
        /// The ID always comes first, followed by the aliases. For example, ID "A" with aliases
        /// ["B"] gives ["A", "B"], and each of these codes becomes a key for the same schema
        /// object.
        /// </summary>
        protected MxFieldSchema Add(FieldCode code, Func<FieldCode, MxFieldSchema> creator, string propertyName = null)
        {
            IEnumerable<string> codes;
            if(code.Alias != null)
            {
                List<string> alist = new List<string> { code.ID };
                alist.AddRange(code.Alias);
                codes = alist;
            }
            else
                codes = Enumerate(code.ID);

            MxFieldSchema entity = null;

            if(propertyName != null)
            {
                // This filter is ordinal and ignores case, whatever comparer the dictionary uses.
                // For example, propertyName "b" still selects a code whose alias is "B". If
                // nothing matches, the creator is never run and null is returned.
                if(codes.Contains(propertyName, StringComparer.OrdinalIgnoreCase))
                    entity = DoAdd(code, creator, codes);
            }
            else
                entity = DoAdd (code, creator, codes);

            return entity;
        }

        /// <summary>
        /// Runs the creator once and stores that one instance under every code that is still free.
        /// A code that already has an entry keeps its old schema, which only takes the new schema's
        /// Name if it had none. The new entity is returned even when no key ended up holding it.
        /// </summary>
        private MxFieldSchema DoAdd(FieldCode code, Func<FieldCode, MxFieldSchema> creator, IEnumerable<string> codes)
        {
            MxFieldSchema entity = creator (code);
            if(entity == null)
                return null;

            foreach (string scode in codes)
            {
                MxFieldSchema pentity;
                bool pexist = Properties.TryGetValue(scode, out pentity);
                if(pexist)
                {
                    if(!string.IsNullOrEmpty(pentity.Name))
                        continue;

                    if(string.IsNullOrEmpty(entity.Name))
                        continue;

                    pentity.Name = entity.Name;
                    continue;
                }

                Properties.Add(scode, entity);
            }
            return entity;
         }

        /// <summary>
        /// Removes the ID and every alias key, so none of the codes can reach the schema
        /// afterwards.
        /// </summary>
        protected void Del(FieldCode code, string scope = null)
        {
            IEnumerable<string> codes;
            if(code.Alias != null)
            {
                List<string> alist = new List<string> { code.ID };
                alist.AddRange(code.Alias);
                codes = alist;
            }
            else
                codes = Enumerate(code.ID);

            foreach(string scode in codes)
                Properties.Remove(scode);
        }

        protected bool DoValidate(MxMultiValue obj, ref string msg)
        {
            // Each code in the value's scope must be a key in Properties, or the dictionary
            // indexer throws KeyNotFoundException. Non-assignable properties are skipped. The loop
            // stops at the first property that fails, leaving that field's message in msg.
            foreach(string scode in obj.GetScope())
            {
                MxFieldSchema field = Properties[scode];
                if(!field.Assignable)
                    continue;

                if(!field.Validate(obj.Property<IValue>(scode), ref msg))
                    return false;
            }
            return true;
        }


        
        internal override void UpdateMetadataFromScope(IValue v, IScope scope, ISecStatus status, string udfPath)
        {
            // A null code list makes ApplySecurityScope use the scope's own code list.
            ApplySecurityScope(v, null, scope, status, udfPath);
        }

        internal void ApplySecurityScope(IValue v, IEnumerable<string> scope, IScope vscope, ISecStatus cstatus, string path)
        {
            // The base update runs first, for this field as a whole. The children are processed
            // only when the value is an IMultiValue.
            if(vscope == null)
                return;

            base.UpdateMetadataFromScope(v, vscope, cstatus, path);

            IMultiValue mv = v as IMultiValue;

            if(mv == null)
                return;

            if(scope == null)
                scope = vscope.GetScope();

            // Codes are skipped silently if they have no property scope or no schema here, so a
            // partial scope updates only what it names.
            foreach(string scode in scope)
            {
                if(ModelHelpers.SysString.Equal(scode, StringTableLoader.GetString(9087)))  // UDFS on inner level are always attached to Entry (to be specific - Client_GTM table)
                    continue;

                IScope scope_s = vscope.GetPropertyScope(scode);
                if (scope_s == null)
                    continue;

                MxFieldSchema psch;
                if(!TryGetProperty(scode, out psch))
                    continue;

                IValue source_s = mv.Property2(scode);
                SecStatus2LvlSchema tstatus = source_s.Metadata.Schema[StringTableLoader.GetString(32052)] as SecStatus2LvlSchema;

                // The child's status is built from the status schema in the child value's own
                // metadata. Calling UpdateMetadataFromScope on a nested multi-value schema comes
                // back into ApplySecurityScope, so the update reaches every level.
                psch.UpdateMetadataFromScope(source_s, scope_s, CreatePropertySecStatus(tstatus, psch, cstatus, mv), path);
            }
        }

        internal virtual ISecStatus GetDefaultSecStatus()
        {
            // Returns null by default. Subclasses override it to supply a status.
            return null;
        }

        // this method is effective only for entry or LTM schemas
        internal virtual ISecStatus CreatePropertySecStatus(SecStatusSchema schema, MxFieldSchema tsch, ISecStatus status)
        {
            // With a parent status: when it allows updates, a non-system UDF gets the UDF
            // handler's four rights and anything else gets full rights; otherwise the result is
            // read-only. Without a parent status: a non-system UDF takes its rights from the UDF
            // setup handler, a system UDF gets everything but delete when the privilege allows
            // modifying system UDFs, and all other cases are read-only.
            SecStatus2LvlField ns = schema.CreateObject<SecStatus2LvlField>();

           if(status != null)
           {
                if(status.CanUpdate)
                {
                    if(tsch.UdfDefinition != null && !tsch.UdfDefinition.IsSystemUdf)
                        ns.Update(  AContext.Security.UdfHandler.CanCreate(tsch.UdfDefinition),
                                    AContext.Security.UdfHandler.CanRead(tsch.UdfDefinition),
                                    AContext.Security.UdfHandler.CanUpdate(tsch.UdfDefinition),
                                    AContext.Security.UdfHandler.CanDelete(tsch.UdfDefinition)
                        );
                    else
                        ns.Update(true, true, true, true);
                }
                else
                    ns.Update(false, true, false, false);
           }
           else
           {
                UdfDefinitionRecord ud = tsch.UdfDefinition;
                if(ud != null)
                {
                     if (!tsch.UdfDefinition.IsSystemUdf)
                        ns.Update( AContext.Security.UdfSetupHandler.CanCreate(tsch.UdfDefinition),
                                     AContext.Security.UdfSetupHandler.CanRead(tsch.UdfDefinition),
                                     AContext.Security.UdfSetupHandler.CanUpdate(tsch.UdfDefinition),
                                     AContext.Security.UdfSetupHandler.CanDelete(tsch.UdfDefinition)
                            );
                    else if (AContext.Security.Privilege.AllowModifySystemUdfs)
                        ns.Update(true, true, true, false);
                    else
                        ns.Update(false, true, false, false);
                }
                else
                    ns.Update(false, true, false, false);
           }

            return ns;
        }

        internal virtual ISecStatus CreatePropertySecStatus(SecStatusSchema schema, MxFieldSchema tsch, ISecStatus status, IMultiValue v)
        {
           // Returns null when there is no parent status, so ApplySecurityScope hands the child a
           // null status.
           if(status == null)
                return null;

            SecStatus2LvlField ns = schema.CreateObject<SecStatus2LvlField>();

           // For a non-system UDF, the parent's update permission is combined with the UDF
           // handler's rights for that schema. In every other case only the parent's CanUpdate is
           // passed on.
           if(tsch.UdfDefinition != null && !tsch.UdfDefinition.IsSystemUdf)
                ns.Update(status.CanUpdate, AContext.Security.UdfHandler, tsch);
           else
                ns.Update(status.CanUpdate);

            return ns;
        }

        //
        // public methods overwriting of Valraria.Model.Object class
        //
        public override void ReadLabel(IAccessContext ctx)
        {
            base.ReadLabel(ctx);

            // A schema registered under several aliases appears several times in Values, so it
            // gets ReadLabel once for each code.
            foreach(MxFieldSchema fsch in Properties.Values)
                fsch.ReadLabel(ctx);
        }

        /// <summary>
        /// This method gives subclasses to provide field (sub)type sensitive
        /// labels for choosen (sub)fields.
        /// </summary>
        /// <param name="code">Field code</param>
        /// <returns>Returns field label or null if field is not supported
        /// by the context
        /// </returns>
        public virtual string GetFieldLabel(FieldCode code)
        {
            // Null means this schema gives no label for the code, so the caller's default label
            // applies.
            return null;
        }

        public virtual string GetMandatoryRule(FieldCode code)
        {
            // Null means no mandatory rule for this code unless a subclass overrides the method.
            return null;

        }

        //
        // IEnumerable
        //
        public IEnumerator<MxFieldSchema> GetEnumerator()
        {
            // Distinct removes the repeats caused by aliases, so each schema is yielded once. The
            // order follows the dictionary's enumeration, which is not defined.
            return Properties.Values.Distinct ().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
