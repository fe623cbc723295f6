/*
 * Defines the schema for document records, whose type name is "Documents". The constructor hands
 * the access context and field code to the base class, then sets Version from Version_Current and
 * sets Entry to true. AddProperty registers each column by pairing a FieldCode derived from this
 * schema's Code with a lambda that builds that column's schema from the code it is given.
 * CreateObject and Validate both treat DocumentObject as the concrete runtime type.
 */
using System;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    public class DocumentSchema : MxObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 5);
        public override string ValrariaType => "Documents";

        /// <summary>
        /// Returns null for a null object, the Name string when the object has a Name value, and an
        /// empty string otherwise, so callers can tell a missing object from an unnamed one. The
        /// explicit casts throw if the object does not implement IHasPropertyValue and IMultiValue.
        /// </summary>
        public string GetDisplayValue(IDocumentObject o)
        {
            if (o == null)
                return null;

            if (((IHasPropertyValue)o).HasPropertyValue("Name"))
                return ((IMultiValue)o).Property<IStringValue>("Name").Value;

            return "";
        }

        public DocumentSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }

        /// <summary>
        /// Builds a DocumentObject bound to this schema when T is DocumentObject or any type it
        /// derives from or implements. For example, CreateObject&lt;object&gt;() yields a
        /// DocumentObject, while an unrelated T yields default(T), which is null because the as T
        /// cast requires a reference type.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(DocumentObject)))
                return new DocumentObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {

            // Every entry passes propertyName on to Add along with the field code and the factory,
            // and each child schema receives the code c built for its column.
            Add(new FieldCode(Code, "Id"), c => new MxInt32KeySchema("DocumentKey", AContext, c, (c_) => new DocumentKey(c_)), propertyName);
            Add(new FieldCode(Code, "LastUpdate"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { ResourceId = "DocumentDescription", Name = "UploadDate", Sortable = true }, propertyName);
            Add(new FieldCode(Code, "LastUpdateUid"), c => new UidSchema(AContext, c) { ResourceId = "DocumentRequester", Name = "LastUpdateUid", HasOption = true }, propertyName);
            // Name and Description allow 255 and 7999 characters; VersionNumber and VersionName
            // allow 60.
            Add(new FieldCode(Code, "Name") { MaxID = "Description" }, c => new StringSchema(AContext, c) { ResourceId = "Column1153", Name = "Name", MaxLength = 255 }, propertyName);
            Add(new FieldCode(Code, "Description") { MaxID = StringTableLoader.GetString(53318) }, c => new StringSchema(AContext, c) { ResourceId = "Column1156", Name = "Description", MaxLength = 7999 }, propertyName);
            Add(new FieldCode(Code, "VersionNumber") { MaxID = StringTableLoader.GetString(53330) }, c => new StringSchema(AContext, c) { ResourceId = "DocumentRelationshipType", Name = "VersionNumber", MaxLength = 60 }, propertyName);
            Add(new FieldCode(Code, "ClientDbNo"), c => new DocumenTypeSchema(AContext, c) { ResourceId = "DocumentRelationshipType", Name = "ClientDbNo", Assignable = false }, propertyName);
            Add(new FieldCode(Code, "Rating"), c => new IntegerSchema(AContext, c) { ResourceId = "DocumentRating", Name = "Rating", Assignable = false }, propertyName);
            Add(new FieldCode(Code, "VersionName"), c => new StringSchema(AContext, c) { ResourceId = "DocumentVersionName", Name = "VersionName", MaxLength = 60, HasOption = true }, propertyName);
            Add(new FieldCode(Code, "userkey"), c => new MutableKeySchema(AContext, c), propertyName);

            Add(new FieldCode(Code, "AccessLevel"), c => new MutableObjectSchema(AContext, c) { Assignable = false }, propertyName);
            // The extra array argument to FieldCode holds a single string read from the string
            // table.
            Add(new FieldCode(Code, "StatusLevel", new string[] { StringTableLoader.GetString(53344) }), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "HiddenStatus", new string[] { StringTableLoader.GetString(32062) }), c => new SecStatus2LvlSchema(AContext, c) { Assignable = false, Internal = true }, propertyName);
            Add(new FieldCode(Code, "Tags"), c => new StringSchema(AContext, c) { MaxLength = 4096, Internal = true }, propertyName);
            Add(new FieldCode(Code, "CheckSum", new string[] { StringTableLoader.GetString(53255) }), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Sortable = false, HasOption = false }, propertyName);
            Add(new FieldCode(Code, "UserKey"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }

        /// <summary>
        /// Rejects null, and any value whose runtime type is neither DocumentObject nor a subclass
        /// of it, without setting msg. Only values that pass both checks reach DoValidate.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            // Validate the Object type
            if (!typeof(DocumentObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
