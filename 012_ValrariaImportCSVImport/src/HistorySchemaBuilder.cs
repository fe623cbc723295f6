/*
 * Static factories describe three record shapes: an import run, a document and a favorite list.
 * Each is a schema built on a caller-supplied environment and rooted at its own field code. Every
 * property name in a schema is paired with a lambda that takes a code and returns a typed property
 * schema. Matching scope builders return lists of those same property names. Names are plain
 * strings in both places, so a property renamed in a schema method must be renamed in its scope
 * method to match.
 */
using QuaneTec.Client;
using QuaneTec.Client.Object;

namespace Valraria.Import.CSVImport
{
    public class HistorySchemaBuilder
    {
        /// <summary>
        /// Registers eleven properties. Each key property gets a factory producing a fresh key
        /// object of its own type: ImportKey for the run itself and FavoriteListKey for its linked
        /// favorite list.
        /// </summary>
        public static ImportSchema BuildImportSchema(MxEnvironment env)
        {
            var schema = new ImportSchema(env, new FieldCode("/Import"));
            schema.AddProperty("Key", code => new MxKeySchema(schema.Environment, code, () => new ImportKey()));
            schema.AddProperty("Name", code => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Status", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("CFG", code => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Start", code => new MxDateTimeSchema(schema.Environment, code));
            schema.AddProperty("Finish", code => new MxDateTimeSchema(schema.Environment, code));
            schema.AddProperty("Total", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Processed", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Failed", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Skipped", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("FavoriteListKey", code => new MxKeySchema(schema.Environment, code, () => new FavoriteListKey()));
            return schema;
        }
        /// <summary>
        /// Lists the same eleven names, in the same order, that BuildImportSchema registers.
        /// </summary>
        public static Scope BuildScope()
        {
            var scope = new Scope();
            scope.Add("Key");
            scope.Add("Name");
            scope.Add("Status");
            scope.Add("CFG");
            scope.Add("Start");
            scope.Add("Finish");
            scope.Add("Total");
            scope.Add("Processed");
            scope.Add("Failed");
            scope.Add("Skipped");
            scope.Add("FavoriteListKey");
            return scope;
        }
        public static DocumentSchema BuildDocumentSchema(MxEnvironment env)
        {
            var schema = new DocumentSchema(env, new FieldCode("/Document"));
            schema.AddProperty("Key", code => new MxKeySchema(schema.Environment, code, () => new DocumentKey()));
            // Unlike Key, ParentKey is built as an entity-key schema holding a plain MxEntityKey
            // rather than a DocumentKey.
            schema.AddProperty("ParentKey", code => new MxEntityKeySchema(schema.Environment, code, () => new MxEntityKey()));
            schema.AddProperty("Name", code => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Ext", code => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Type", code => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Category", code => new MxStringSchema(schema.Environment, code));
            return schema;
        }
        /// <summary>
        /// Covers all six properties registered by BuildDocumentSchema, in the same order.
        /// </summary>
        public static Scope BuildDocumentScope()
        {
            var scope = new Scope();
            scope.Add("Key");
            scope.Add("ParentKey");
            scope.Add("Name");
            scope.Add("Ext");
            scope.Add("Type");
            scope.Add("Category");
            return scope;
        }
        public static FavoriteListSchema BuildFavoriteListSchema(MxEnvironment env)
        {
            var schema = new FavoriteListSchema(env, new FieldCode("/FavoriteList"));
            schema.AddProperty("Key", code => new MxKeySchema(schema.Environment, code, () => new FavoriteListKey()));
            schema.AddProperty("Name", code => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("EntityType", code => new MxIntegerSchema(schema.Environment, code));
            // MemberKeys is an enumeration schema, and each of its items is described by an
            // entity-key schema with the field code Item.
            schema.AddProperty("MemberKeys", code => new MxEnumSchema<MxEntityKeySchema, MxEntityKey>(env, code, new MxEntityKeySchema(env, new FieldCode("Item"), () => new MxEntityKey())));
            return schema;
        }
        /// <summary>
        /// Names only Key, Name and EntityType, leaving out MemberKeys, the one enumeration-valued
        /// property that BuildFavoriteListSchema defines.
        /// </summary>
        public static Scope BuildFavoriteListScopeRead()
        {
            var scope = new Scope();
            scope.Add("Key");
            scope.Add("Name");
            scope.Add("EntityType");
            return scope;
        }
    }
}
