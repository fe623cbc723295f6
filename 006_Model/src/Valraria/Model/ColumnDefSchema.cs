/*
 * Describes a column definition value at version 0.2, and its default property is the flags code.
 * AddProperty registers seven properties. They are a 16-character flags string, a 40-character
 * title, a nullable template string, an integer width, two internal constant-choice properties and
 * a non-assignable string. The Template, Title, Width and ColumnFlags accessors return the same
 * looked-up codes, so callers can name properties without repeating the table numbers.
 * CreateObject builds ColumnDefObject instances bound to this schema, and Validate accepts only
 * those before handing them to DoValidate.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class ColumnDefSchema : MxMultiValueSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override string ValrariaType => StringTableLoader.GetString(30297);

        public ColumnDefSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // Same lookup as ColumnFlags and the first property added below, so the flags string
            // acts as the default.
            DefaultProperty = StringTableLoader.GetString(30314);
            Version = Version_Current;
        }

        /// <summary>
        /// Codes of the template, header, width and flag properties registered in AddProperty,
        /// joined by their kinds: the unbounded nullable string, the 40-character string, the
        /// only integer and the 16-character string.
        /// </summary>
        public string Template => StringTableLoader.GetString(30332);
        /// <summary>
        /// Each accessor calls StringTableLoader on every read; nothing is cached here.
        /// </summary>
        public string Title => StringTableLoader.GetString(30325);
        public string Width => StringTableLoader.GetString(30213);
        public string ColumnFlags => StringTableLoader.GetString(30314);

        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(ColumnDefObject)) ? new ColumnDefObject(this) as T : default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, StringTableLoader.GetString(30314)), c =>
            {
                return new StringSchema(AContext, c)
                {
                    MaxLength = 16,
                    Queryable = new string[] { }
                };
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30325)), c =>
            {
                return new StringSchema(AContext, c)
                {
                    MaxLength = 40,
                    Queryable = new string[] { }
                };
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30332)), c =>
            {
                return new StringSchema(AContext, c)
                {
                    Nullable = true,
                    Queryable = new string[] { }
                };
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30213)), c =>
            {
                return new IntegerSchema(AContext, c)
                {
                    Queryable = new string[] { }
                };
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30211)), c =>
            {
                // The initializer fills the dictionary through Add, so if two of the looked-up
                // keys came back equal, building this property schema would throw
                // ArgumentException. This map holds two key-to-value pairs; the next one holds
                // three.
                return new RefStringConstSchema(AContext, c, new Dictionary<string, string> {
                    { StringTableLoader.GetString(30236), StringTableLoader.GetString(30232) },
                    { StringTableLoader.GetString(30242), StringTableLoader.GetString(30255) },
                })
                {
                    // Both constant-choice properties are internal and take an empty Queryable
                    // array.
                    Internal = true,
                    Queryable = new string[] { }
                };
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30229)), c =>
            {
                return new RefStringConstSchema(AContext, c, new Dictionary<string, string> {
                    { StringTableLoader.GetString(30258), StringTableLoader.GetString(30271)},
                    { StringTableLoader.GetString(30148), StringTableLoader.GetString(30146)},
                    { StringTableLoader.GetString(30152), StringTableLoader.GetString(30167)}
                })
                {
                    Internal = true,
                    Queryable = new string[] { }
                };
            }, propertyName);

            // Callers cannot assign this string; it is registered after the others under the same
            // code that the other schemas use for their read-only string.
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), c =>
            {
                return new StringSchema(AContext, c)
                {
                    Queryable = new string[] { },
                    Assignable = false
                };
            }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // A null value or a non-ColumnDefObject returns false without touching msg; a match
            // goes to DoValidate.
            return (v is object && typeof(ColumnDefObject).IsAssignableFrom(v.GetType()))
                ? DoValidate(v as MxMultiValue, ref msg)
                : false;
        }
    }

}
