/*
 * Turns one parsed import row into unsaved client objects (address-book entries typed Company,
 * Individual or Contact, addresses, opportunities, cases, leads and notes) and applies the
 * per-column casing options. Each entity method builds two fresh objects from the schema and
 * presets type and association keys on one of them. It then hands both objects, with a list of
 * required field names, to TransformRow and returns the object in TransformRow's third argument
 * slot. TransformRow reports the fields it mapped, and FilterScope drops those names from the
 * caller's scope to give filteredScope. Notes skip TransformRow and are built straight from
 * Note/Text columns.
 */
using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Import.CSVImport
{
    public partial class BuiltInTransformer : ITransform
    {
        /// <summary>
        /// Sentinel key Id: TransformRowToContact clears the entry's key when it holds exactly this
        /// text, so the contact is returned with no key instead of the placeholder.
        /// </summary>
        public const string KEY_PLACEHOLDER_EMPTY_CLIENTID = "KEY_PLACEHOLDER_EMPTY_CLIENTID";

        public BuiltInTransformer()
        {

        }

        /// <summary>
        /// Company is the only required field name, and both boolean flags to TransformRow are
        /// false, as they are for Individual, Opportunity, Case and Lead.
        /// </summary>
        public AbEntry TransformRowToCompany(string modulePrefix, ImportRow row, AbEntrySchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            AbEntry companyEntry = new AbEntry(schema);
            AbEntry dirtyEntry = new AbEntry(schema);

            var requiredFields = new List<string>() { "Company" };
            // Type is set on the dirty entry before TransformRow runs, so it is already marked as
            // a company when the row is applied.
            dirtyEntry.Property("Type").Value = "Company";

            List<string> mappedFieldsInCompany;
            TransformRow(modulePrefix, companyEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, false, out mappedFieldsInCompany);
            filteredScope = FilterScope(scope, mappedFieldsInCompany);

            return dirtyEntry;
        }

        /// <summary>
        /// Same flow as TransformRowToCompany, but LastName is required and Type is Individual.
        /// </summary>
        public AbEntry TransformRowToIndividual(string modulePrefix, ImportRow row, AbEntrySchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            AbEntry individualEntry = new AbEntry(schema);
            AbEntry dirtyEntry = new AbEntry(schema);

            var requiredFields = new List<string>() { "LastName" };
            dirtyEntry.Property("Type").Value = "Individual";

            List<string> mappedFieldsInIndividual;
            TransformRow(modulePrefix, individualEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, false, out mappedFieldsInIndividual);
            filteredScope = FilterScope(scope, mappedFieldsInIndividual);

            return dirtyEntry;
        }

        /// <summary>
        /// Contacts require LastName like individuals, and this is the only method here that passes
        /// true as TransformRow's last flag.
        /// </summary>
        public AbEntry TransformRowToContact(string modulePrefix, ImportRow row, AbEntrySchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            AbEntry individualEntry = new AbEntry(schema);
            AbEntry dirtyEntry = new AbEntry(schema);

            var requiredFields = new List<string>() { "LastName" };
            dirtyEntry.Property("Type").Value = "Contact";

            // ParentKey is assigned only when the row carries a non-empty associated company or
            // individual key.
            if (!string.IsNullOrEmpty(row.AssociatedKeyCompanyIndividual))
                dirtyEntry.Property("ParentKey").Assign(row.AssociatedKeyCompanyIndividual);

            List<string> mappedFieldsInContact;
            TransformRow(modulePrefix, individualEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, true, out mappedFieldsInContact);
            // After mapping, a key whose Id equals the placeholder constant is cleared, so that
            // sentinel never leaves this method.
            if (dirtyEntry.Key.HasValue && dirtyEntry.Key.Id == KEY_PLACEHOLDER_EMPTY_CLIENTID)
                dirtyEntry.Key.Clear();

            filteredScope = FilterScope(scope, mappedFieldsInContact);

            return dirtyEntry;
        }

        /// <summary>
        /// Addresses have no required fields and no scope to filter, and this is the only call
        /// passing true as TransformRow's first flag. The arguments go dirtyAddress then
        /// addressEntry, so addressEntry sits in the slot the other methods return, and it is
        /// returned here too.
        /// </summary>
        public Address TransformRowToAddress(string modulePrefix, ImportRow row, AddressSchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map)
        {
            Address addressEntry = new Address(schema);
            Address dirtyAddress = new Address(schema);

            var requiredFields = new List<string>();

            List<string> mappedFields;
            TransformRow(modulePrefix, dirtyAddress, addressEntry, row, schema, schemaProvider, map, true, requiredFields, false, out mappedFields);

            return addressEntry;
        }

        public Opportunity TransformRowToOpportunity(string modulePrefix, ImportRow row, OpportunitySchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            Opportunity opportunityEntry = new Opportunity(schema);
            Opportunity dirtyEntry = new Opportunity(schema);

            var requiredFields = new List<string>() {
                "Leader",
                "SalesTeam",
                "Status",
            };

            // The company or individual key is assigned even when empty, while the contact key
            // below is assigned only when present.
            dirtyEntry.Property("AbEntry/Key").Assign(row.AssociatedKeyCompanyIndividual);

            if (!string.IsNullOrEmpty(row.AssociatedKeyContact))
                dirtyEntry.Property("Contact/Key").Assign(row.AssociatedKeyContact);

            List<string> mappedFieldsInOpportunity;
            TransformRow(modulePrefix, opportunityEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, false, out mappedFieldsInOpportunity);
            filteredScope = FilterScope(scope, mappedFieldsInOpportunity);

            return dirtyEntry;
        }

        /// <summary>
        /// Cases require six fields, and their association keys follow the same rule as
        /// opportunities.
        /// </summary>
        public Case TransformRowToCase(string modulePrefix, ImportRow row, CaseSchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            Case caseEntry = new Case(schema);
            Case dirtyEntry = new Case(schema);

            var requiredFields = new List<string>() {
                "Status",
                "Priority",
                "Severity",
                "Subject",
                "Description",
                "Product"
            };

            dirtyEntry.Property("AbEntry/Key").Assign(row.AssociatedKeyCompanyIndividual);

            if (!string.IsNullOrEmpty(row.AssociatedKeyContact))
                dirtyEntry.Property("Contact/Key").Assign(row.AssociatedKeyContact);

            List<string> mappedFieldsInCase;
            TransformRow(modulePrefix, caseEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, false, out mappedFieldsInCase);
            filteredScope = FilterScope(scope, mappedFieldsInCase);

            return dirtyEntry;
        }

        /// <summary>
        /// Leads require LastName but get no Type preset and no association keys.
        /// </summary>
        public Lead TransformRowToLead(string modulePrefix, ImportRow row, LeadSchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, Scope scope, out Scope filteredScope)
        {
            Lead leadEntry = new Lead(schema);
            Lead dirtyEntry = new Lead(schema);

            var requiredFields = new List<string>() { "LastName" };

            List<string> mappedFieldsInLead;
            TransformRow(modulePrefix, leadEntry, dirtyEntry, row, schema, schemaProvider, map, false, requiredFields, false, out mappedFieldsInLead);
            filteredScope = FilterScope(scope, mappedFieldsInLead);

            return dirtyEntry;
        }

        /// <summary>
        /// Produces one Note per mapped column whose field is exactly Note/Text and whose cell is
        /// non-empty. Example: two Note/Text columns holding "a" and "" give a list with one note.
        /// </summary>
        public List<Note> TransformRowToNoteList(ImportRow row, NoteSchema schema, IEnumerable<MapField> map)
        {
            List<Note> notes = new List<Note>();

            foreach(MapField col in map)
            {
                string fieldName = col.Field;
                // The prefix is stripped so the remainder can be used directly as the Note
                // property name.
                if (fieldName.StartsWith("Note/"))
                {
                    fieldName = fieldName.Substring("Note/".Length);
                    if (fieldName == "Text")
                    {
                        Note n = new Note(schema);
                        var notepropertyVal = n.Property(fieldName);
                        // MapField.Column is 1-based, hence the -1, and a null cell reads as empty
                        // text.
                        string objValue = ((row.Columns[col.Column - 1]) == null) ? "" : ((row.Columns[col.Column - 1])).ToString();

                        if ((notepropertyVal as MxString) != null)
                        {
                            string Message = objValue.ToString();

                            // Empty cells add no note, so the list can be empty even when
                            // Note/Text columns are mapped.
                            if (Message.Length > 0)
                            {
                                string tmp = ApplyCasing(col.Options.Casing, Message);
                                // Zero-width spaces (U+200B) are removed after the length check,
                                // so a cell holding only those characters still yields a note with
                                // empty text.
                                if (tmp.Contains("\u200B"))
                                {
                                    tmp = tmp.Replace("\u200B", "");
                                }

                                (notepropertyVal as MxString).Value = tmp;
                                notes.Add(n);
                            }

                        }
                    }
                }
            }

            return notes;

        }

        /// <summary>
        /// Returns a new Scope with each entry of scope whose name is not in fieldsToRemove, each
        /// kept with its own property scope. Duplicate names in the list collapse in the HashSet.
        /// </summary>
        private static Scope FilterScope(Scope scope, List<string> fieldsToRemove)
        {
            HashSet<string> fieldsToRemoveMap = new HashSet<string>();

            foreach (var f in fieldsToRemove)
            {
                if (!fieldsToRemoveMap.Contains(f))
                    fieldsToRemoveMap.Add(f);
            }

            var newScope = new Scope();

            foreach (var s in scope.GetScope())
            {
                if (!fieldsToRemoveMap.Contains(s))
                    newScope.Add(s, scope.GetPropertyScope(s));
            }

            return newScope;
        }


        //Note, this only applies basic case formatting throughout the first word in the sentence only
        private static String CapitalizeFirstWord(string sentence)
        {
            // Uppercases the first letter of the first non-empty word and lowercases everything
            // else, rejoining empty segments so every space survives. Example: " hELLO World"
            // gives " Hello world".
            var words = sentence.Split(' ');
            StringBuilder sb = new StringBuilder();
            bool first = true;
            for (int j = 0; j < words.Length; j++)
            {
                var word = words[j];
                if (word.Length > 0)
                {
                    if (first)
                    {
                        sb.Append(word.Substring(0, 1).ToUpper());
                        sb.Append(word.Substring(1).ToLower());
                    }
                    else
                    {
                        sb.Append(word.ToLower());

                    }
                    // first flips only after a non-empty word, so leading spaces do not use up the
                    // capital.
                    first = false;
                }

                if (j < words.Length - 1)
                    sb.Append(' ');
            }

            return sb.ToString();
        }
        /// <summary>
        /// None returns the text as it is, Lower and Upper use current-culture ToLower and ToUpper,
        /// TitleCase capitalises each space-separated word, and SentenceCase capitalises the first
        /// word of each sentence. Any other casing value returns null.
        /// </summary>
        public static string ApplyCasing(ImportCasing casing, string value)
        {
            string result = null;



            // The if-else chain below matches nothing for None, so result keeps value.
            if (casing == ImportCasing.None)
                result = value;

            if (casing == ImportCasing.Lower)
                result = value.ToLower();
            else if (casing == ImportCasing.Upper)
                result = value.ToUpper();
            else if (casing == ImportCasing.TitleCase)
            {

                // Splitting on single spaces keeps empty segments, so repeated spaces survive.
                // Example: "mcDONALD  road" gives "Mcdonald  Road".
                var words = value.Split(' ');

                StringBuilder sb = new StringBuilder();
                for (int j = 0; j < words.Length; j++)
                {
                    var word = words[j];
                    if (word.Length > 0)
                    {
                        sb.Append(word.Substring(0, 1).ToUpper());
                        sb.Append(word.Substring(1).ToLower());

                    }

                    if (j < words.Length - 1)
                        sb.Append(' ');
                }

                result = sb.ToString();

            }
            else if (casing == ImportCasing.SentenceCase)
            {
                //Sentences can essentially end with any of the following: '.' '?' '!'
                var sentences = value.Split(new string[] { ". ", "? ", "! " }, StringSplitOptions.None);

                StringBuilder sb = new StringBuilder();

                // currentlength marks where the current piece ends in value, so the two-character
                // delimiter that Split removed can be copied back from the original. Example: "hi
                // THERE. ok" splits into "hi THERE" and "ok"; currentlength reaches 8,
                // Substring(8, 2) is ". ", and the result is "Hi there. Ok".
                int currentlength = 0;
                for (int j = 0; j < sentences.Length; j++)
                {
                    var sentance = sentences[j];
                    currentlength += sentance.Length;

                    // An empty piece adds nothing, but its delimiter is still restored. Example:
                    // ". x" gives ". X".
                    if (sentance.Length > 0)
                    {
                        sb.Append(CapitalizeFirstWord(sentance));

                    }

                    if (j < sentences.Length - 1)
                        sb.Append(value.Substring(currentlength, 2));

                    currentlength +=2;
                }
                result = sb.ToString();
            }


            return result;
        }

        /// <summary>
        /// Returns true only when every character is an uppercase ASCII letter, a digit, a space or
        /// one of ! $ * ( ) _ - + . so any lowercase letter gives false and an empty string gives
        /// true. valid is set when a character outside that set appears, and the return inverts it.
        /// </summary>
        bool ValidClientId(string value)
        {
            bool valid = false;
            foreach (char ch in value)
            {
                if ('A' > ch || ch > 'Z')
                    if ('0' > ch || ch > '9')
                        switch (ch)
                        {
                            case '!':
                            case '$':
                            case '*':
                            case '(':
                            case ')':
                            case '_':
                            case '-':
                            case '+':
                            case '.':
                            case ' ':
                                break;
                            default:
                                valid = true;
                                break;
                        }
            }

            return (valid ? false : true);
        }
        /// <summary>
        /// Returns the schema property's Name for fieldKey, or an empty string when the property is
        /// absent or its name is null or empty.
        /// </summary>
        private string getFieldName(MxEntrySchema schema, string fieldKey)
        {
            string retvalue = "";
            MxSchema PropertyValue = null;

            if (schema.HasProperty(fieldKey) && schema.TryGetProperty(fieldKey, out PropertyValue))
            {
                retvalue = (!string.IsNullOrEmpty(PropertyValue.Name)) ? PropertyValue.Name : "";
            }

            return retvalue;

        }
    }
}
