/*
 * Defines two schemas over user records: a reduced details schema with id, name, telephone and
 * email, and the full UserSchema, along with nested schemas for the user type enumeration. Each
 * schema registers its fields in AddProperty through Add with one factory per field. User-defined
 * fields come from the UDF definition access for the user client type. When propertyName is null,
 * every definition is added; when the name contains the UDF marker, only the matching definition
 * is added. PreReadDynamicProperties loads those definitions ahead of AddProperty, and Validate
 * accepts only UserObject values before delegating to DoValidate.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Valraria.Data;
using Valraria.Struct;
using Valraria.Model.Access;

namespace Valraria.Model
{
    public abstract class UserDetailsBaseSchema : UdfObjectSchema
    {
        /// <summary>
        /// Stamped onto each instance by the constructor.
        /// </summary>
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

        public UserDetailsBaseSchema(IAccessContext ctx, FieldCode code)
          : base(ctx, code, Model.ClientType.User)
        {
            Version = CurrentVersion;
        }

        /// <summary>
        /// Field factories take the FieldCode built in AddProperty; the id field's key factory
        /// wraps each key in a UserKey.
        /// </summary>
        private MxFieldSchema CreateRefId(FieldCode c) { return new UidKeySchema(MAXID.USER, AContext, c, key => new UserKey(key)); }
        private MxFieldSchema CreateName(FieldCode c) { return new StringSchema(AContext, c) { Name = M._T("Name"), MaxLength = 30 }; }
        private MxFieldSchema CreateTelephone(FieldCode c) { return new PhoneSchema(AContext, c) { Queryable = new string[] { } }; }
        private MxFieldSchema CreateEmail(FieldCode c) { return new EmailSchema(AContext, c) { Queryable = new string[] { } }; }

        /// <summary>
        /// Fixed fields are added first, then user-defined ones. A property name without the UDF
        /// marker adds no user-defined field, and an unmatched code adds nothing.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, MAXID.REFID, new string[] { Native.USER_ID }), CreateRefId, propertyName);
            Add(new FieldCode(Code, MAXID.NAME) { MaxID = Native.USER_NAME }, CreateName, propertyName);
            Add(new FieldCode(Code, MAXID.TELEPHONE), CreateTelephone, propertyName);
            Add(new FieldCode(Code, MAXID.EMAIL), CreateEmail, propertyName);

            if (propertyName == null)
            {
                foreach (UdfDefinitionRecord def in AContext.UdfDefinitionAccess.Read((int)clientType))
                    AddUdfProperty(propertyName, def);
            }
            else if (ModelHelpers.SysString.Contains(propertyName, UDF))
            {
                UdfDefinitionRecord def = AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName);
                if (def != null)
                    AddUdfProperty(propertyName, def);
            }
        }

        /// <summary>
        /// The set only decides whether any code contains the UDF marker. PreReadByCode then
        /// receives the whole scodes sequence, non-UDF codes included. With null scodes, all
        /// definitions for the client type are read and the result is discarded.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
            {
                HashSet<string> codes = null;
                foreach (string s in scodes)
                {
                    if (s.IndexOf(UDF) >= 0)
                    {
                        if (codes == null) codes = new HashSet<string>();
                        codes.Add(s);
                    }
                }
                if (codes != null && codes.Count > 0)
                    AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, scodes);
            }
            else
                AContext.UdfDefinitionAccess.Read((int)clientType);
        }

        /// <summary>
        /// The parameter shadows the clientType field, so the Contact bit is tested on the
        /// argument: with that bit set the list holds one label, otherwise it is empty.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            List<string> l = new List<string>();
            if (0 != (clientType & (int)Model.ClientType.Contact)) l.Add(M._T("Contact"));
            return l;
        }

        /// <summary>
        /// Validate extended types.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            // Null gives false. IsAssignableFrom lets UserObject and its subclasses through, and
            // anything else fails without calling DoValidate.
            if (v == null)
                return false;
            if (typeof(UserObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);
            else
                return false;
        }
    }

    public class UserSchema : UdfObjectSchema
    {
        public override string ValrariaType { get { return "User"; } }
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 7);

        public UserSchema(IAccessContext ctx, FieldCode code)
          : base(ctx, code, Model.ClientType.User)
        {
            Version = CurrentVersion;
            Entry = true;
        }

        /// <summary>
        /// Returns a UserObject when T is UserObject or one of its base types or interfaces; any
        /// other T gets default(T).
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(UserObject)))
                return new UserObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, MAXID.REFID, new string[] { Native.USER_ID }), c => new UidKeySchema(MAXID.USER, AContext, c, key => new UserKey(key)) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, MAXID.RESOURCE_ID), c => new StringSchema(AContext, c) { Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, MAXID.TYPE), c => new TypeEnumSchema(AContext, c), propertyName);
            // Unlike most fields, this one and the greeting and position fields pass null instead
            // of propertyName to Add.
            Add(new FieldCode(Code, MAXID.FULLNAME), c => new StringSchema(AContext, c) { Name = M._T("Display name"), MaxLength = 79 }, null);
            Add(new FieldCode(Code, MAXID.FIRSTNAME), c => new StringSchema(AContext, c) { Name = Native.ADDRESS_FIRST_NAME, MaxLength = 79, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MAXID.LASTNAME), c => new StringSchema(AContext, c) { Name = Native.ADDRESS_LAST_NAME, MaxLength = 79, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MAXID.GREETING), c => new StringSchema(AContext, c) { Name = M._T("Greeting"), MaxLength = 79 }, null);
            Add(new FieldCode(Code, MAXID.POSITION) { MaxID = Native.ADDRESS_POSITION }, c => new StringSchema(AContext, c) { Name = Native.ADDRESS_POSITION, MaxLength = 79, Sortable = true }, null);
            Add(new FieldCode(Code, MAXID.TITLE), c => new StringSchema(AContext, c) { Name = Native.ADDRESS_TITLE, MaxLength = 79 }, propertyName);
            Add(new FieldCode(Code, MAXID.DEPARTMENT), c => new StringSchema(AContext, c) { Name = Native.ADDRESS_DEPARTMENT, MaxLength = 79, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MAXID.DIVISION), c => new StringSchema(AContext, c) { Name = MAXID.DIVISION, MaxLength = 79, Sortable = true }, propertyName);
            Add(new FieldCode(Code, MAXID.NAME) { MaxID = Native.USER_NAME }, c => new StringSchema(AContext, c) { Name = "Name", MaxLength = 79 }, propertyName);
            Add(new FieldCode(Code, MAXID.TELEPHONE), c => new PhoneSchema(AContext, c) { Queryable = new string[] { }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.HOME), c => new PhoneSchema(AContext, c) { Queryable = new string[] { }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.OFFICE), c => new PhoneSchema(AContext, c) { Queryable = new string[] { }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.FAX), c => new PhoneSchema(AContext, c) { Queryable = new string[] { }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.MOBILE), c => new PhoneSchema(AContext, c) { Queryable = new string[] { }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.EMAIL), c => new EmailSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.PERSONAL_EMAIL), c => new EmailSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.ASSISTANT_EMAIL), c => new EmailSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.SUPERVISOR_EMAIL), c => new EmailSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.COLOR), c => new IntegerSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MAXID.DISABLED), c => new BooleanSchema(AContext, c) { Queryable = new string[] { M._T("All") }, Internal = true }, propertyName);
            Add(new FieldCode(Code, MAXID.ROLEID, new string[] { Native.USER_ROLE_ID }), c => new RoleSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MAXID.PERMISSIONS), c => new PermissionsSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MAXID.PRIVILEGES), c => new PrivilegesSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, MAXID.SUPERIOR), c => new UidEnumSchema(AContext, c) { Nullable = true, HasOption = false }, propertyName);
            // Uses the same MaxID as the name field, and is not assignable.
            Add(new FieldCode(Code, MAXID.USERPROPERTIES) { MaxID = Native.USER_NAME }, c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { }, Sortable = true, HasOption = false }, propertyName);

            if (propertyName == null)
            {
                foreach (UdfDefinitionRecord def in AContext.UdfDefinitionAccess.Read((int)clientType))
                    AddUdfProperty(propertyName, def);
            }
            else if (ModelHelpers.SysString.Contains(propertyName, UDF))
            {
                UdfDefinitionRecord def = AContext.UdfDefinitionAccess.ReadByCode((int)clientType, propertyName);
                if (def != null)
                    AddUdfProperty(propertyName, def);
            }
        }

        /// <summary>
        /// Same logic as in UserDetailsBaseSchema: only the presence of a UDF code triggers
        /// PreReadByCode with the full sequence.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
            if (scodes != null)
            {
                HashSet<string> codes = null;
                foreach (string s in scodes)
                {
                    if (s.IndexOf(UDF) >= 0)
                    {
                        if (codes == null) codes = new HashSet<string>();
                        codes.Add(s);
                    }
                }
                if (codes != null && codes.Count > 0)
                    AContext.UdfDefinitionAccess.PreReadByCode((int)clientType, scodes);
            }
            else
                AContext.UdfDefinitionAccess.Read((int)clientType);
        }

        /// <summary>
        /// As in UserDetailsBaseSchema, the Contact bit of the argument decides the result.
        /// </summary>
        public override List<string> GetAppliesTo(int clientType)
        {
            List<string> l = new List<string>();
            if (0 != (clientType & (int)Model.ClientType.Contact)) l.Add(M._T("Contact"));
            return l;
        }

        /// <summary>
        /// Validate extended types.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            // Null and non-UserObject values fail before DoValidate is reached.
            if (v == null)
                return false;
            if (typeof(UserObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);
            else
                return false;
        }

        /// <summary>
        /// Maps stored integers to labels: 1 to 4 give Project, User, Option and Resource, and any
        /// other value, including 0 or negatives, gives the Error label.
        /// </summary>
        public class TypeSchema : RefIntegerSchema
        {
            public TypeSchema(IAccessContext ctx, FieldCode code)
              : base(ctx, code)
            { }

            public override string GetDisplayValue(int value)
            {
                switch (value)
                {
                    case 1:
                        return M._T("Project");
                    case 2:
                        return M._T("User");
                    case 3:
                        return M._T("Option");
                    case 4:
                        return M._T("Resource");
                    default:
                        return M._T("Error");
                }
            }
        }

        public class TypeEnumSchema : MxEnum2Schema<TypeSchema>
        {
            public TypeEnumSchema(IAccessContext ctx, FieldCode code)
              : base(M._T("Types"), ctx, code)
            {
                // The item schema gets its own FieldCode built from Native.USER_TYPE_STRUCT rather
                // than the code passed in.
                Item = new TypeSchema(AContext, new FieldCode(Native.USER_TYPE_STRUCT));
                Queryable = new string[] { };
                HasOption = false;
            }

            /// <summary>
            /// When T is IIntegerValue or a type implementing it, a single element comes from Item;
            /// any other request gets a list bound to this schema, which becomes null if the list
            /// is not a T.
            /// </summary>
            public override T CreateObject<T>()
            {
                if (typeof(IIntegerValue).IsAssignableFrom(typeof(T)))
                    return Item.CreateObject<T>();
                return new MxEnum2List<TypeEnumSchema, TypeSchema, IIntegerValue>(this) as T;
            }

            /// <summary>
            /// Accepts every value, including null.
            /// </summary>
            public override bool Validate(IValue v, ref string msg)
            {
                return true;
            }
        }
    }
}
