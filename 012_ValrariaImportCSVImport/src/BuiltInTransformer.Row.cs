/*
 * Converts the mapped cells of one CSV row into typed values on an entry, either for the main
 * record or, in an address phase, for its address part. TransformRow walks the column map, sends
 * fields the entry doesn't take to fieldsNotInEntry, finds each property, reads and trims the
 * cell, checks required fields and hands the text to SetValue. SetValue picks a conversion by the
 * property's runtime type and looks up list values among the items the schema provider offers. On
 * a mismatch it returns a message format instead of throwing. A failure marks the row failed and
 * adds a message, so one row can collect several messages.
 */
using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client.Object;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Valraria.Import.CSVImport
{
    public partial class BuiltInTransformer
    {
        /// <summary>
        /// Puts the mapped cells of a row on entry, converted to the type of each schema field and checked against
        /// it. A value that does not fit, a field the schema doesn't know and a blank required field fail the row
        /// with a message in its log. cleanEntry only probes which fields the schema knows. fieldsNotInEntry
        /// gets the mapped fields that entry does not take (notes, address fields the phase skips, unknown fields).
        /// </summary>
        private void TransformRow(string modulePrefix, MxMultiValue cleanEntry, MxMultiValue entry, ImportRow row, MxEntrySchema schema, ISchemaProvider schemaProvider, IEnumerable<MapField> map, bool isAddress, List<string> requiredFields, bool skipAddressFields, out List<string> fieldsNotInEntry)
        {
            // Created first so the caller always gets a list, even for an empty map.
            fieldsNotInEntry = new List<string>();
            // Put in front of every message this method adds to the row's log.
            var fieldPrefix = modulePrefix + ImportString.HEADER_FIELDPREFIX;

            foreach (MapField col in map)
            {
                string field = col.Field;
                // Note fields are never set here; they are only passed back to the caller.
                if (field.StartsWith("Note/"))
                {
                    fieldsNotInEntry.Add(field);
                    continue;
                }
                // In the address phase only Address/ fields are kept, with the prefix cut, so
                // "Address/City" is looked up as "City" on the address entry.
                if (isAddress)
                {
                    if (!field.StartsWith("Address/"))
                    {
                        fieldsNotInEntry.Add(field);
                        continue;
                    }
                    field = field.Substring("Address/".Length);
                }
                else if (skipAddressFields && field.StartsWith("Address/"))
                {
                    fieldsNotInEntry.Add(field);
                    continue;
                }
                // Any Key/... mapping is set on the entry's Key property, which SetValue treats as
                // a client id.
                if (field.StartsWith("Key/"))
                {
                    field = "Key";
                }

                MxObject property;
                try
                {
                    // cleanEntry is probed first, so a field it does not know throws before entry
                    // is touched; the exception is caught and counts as an unrecognized field.
                    cleanEntry.Property(field);
                    property = entry.Property(field);
                }
                catch (Exception)
                {
                    property = null;
                }
                if (property == null)
                {
                    // Passes back the mapped name as written, including any Address/ prefix.
                    fieldsNotInEntry.Add(col.Field);
                    row.bFailed = true;
                    row.logMessages.Add(fieldPrefix + ImportString.FAIL_REASON_UNRECOGNIZED_FIELD);
                    continue;
                }

                // Map columns count from 1, so Column 3 reads row.Columns[2]; a column of 0 or one
                // past the row's end reads as an empty cell.
                object cell = (col.Column >= 1 && col.Column <= row.Columns.Count) ? row.Columns[col.Column - 1] : null;
                // Zero-width spaces are removed before trimming, so a cell holding only them
                // counts as blank.
                string text = (cell == null) ? "" : Convert.ToString(cell, CultureInfo.CurrentCulture).Replace("\u200B", "").Trim();
                ImportCasing casing = (col.Options != null) ? col.Options.Casing : ImportCasing.None;
                // Uses the raw field name in messages when the schema gives no label.
                string fieldName = getFieldName(schema, field);
                if (fieldName.Length == 0)
                {
                    fieldName = field;
                }

                // A blank cell leaves the property unset and fails the row only when the field is
                // required, matched without regard to letter case.
                if (text.Length == 0)
                {
                    if (requiredFields.Contains(field, StringComparer.OrdinalIgnoreCase))
                    {
                        row.bFailed = true;
                        row.logMessages.Add(fieldPrefix + ImportString.FAIL_REASON_BLANK);
                    }
                    continue;
                }

                string error = SetValue(property, field, cell, text, casing, schema, schemaProvider);
                if (error != null)
                {
                    row.bFailed = true;
                    // The returned format takes the field label as {0} and the cell text as {1}.
                    row.logMessages.Add(fieldPrefix + String.Format(error, fieldName, text));
                }
            }
        }

        /// <summary>
        /// Sets one converted value; returns the message format of the reason it doesn't fit, or null.
        /// </summary>
        private string SetValue(MxObject property, string field, object cell, string text, ImportCasing casing, MxEntrySchema schema, ISchemaProvider schemaProvider)
        {
            // Checked before the type branches so a mapped Key field never reaches the generic
            // MxKey branch.
            if (field == "Key" && property is MxEntityKey)
            {
                // the key column holds the client id of the record
                if (!ValidClientId(text) || !((MxEntityKey)property).Assign(text, 0))
                {
                    return ImportString.DATATYPE_CLIENTID_CHARS;
                }
                return null;
            }

            // Without a schema provider there are no items, so no list-backed field can match.
            List<object> items = (schemaProvider != null) ? schemaProvider.GetFieldItems(schema, field) : new List<object>();
            if (property is MxStringEnum)
            {
                // Each split value must match an item by display value or key; the first value
                // that matches nothing ends the call.
                var values = SplitValues(text, casing);
                foreach (var value in values)
                {
                    var item = items.OfType<MxStringItem>().FirstOrDefault(i => SameText(i, "DisplayValue", value) || SameText(i, "Key", value));
                    if (item == null)
                    {
                        // The multi message is chosen when the cell was split into more than one
                        // value.
                        return (values.Count > 1) ? ImportString.DATATYPE_UNKNOWN_TABLE_ITEM_MULTI : ImportString.DATATYPE_UNKNOWN_TABLE_ITEM;
                    }
                    ((MxStringEnum)property).Add(item);
                }
            }
            else if (property is MxUidKeyEnum)
            {
                foreach (var value in SplitValues(text, casing))
                {
                    // Users match by uid or display name; any unmatched value fails the whole
                    // cell.
                    var item = items.OfType<MxUidKey>().FirstOrDefault(i => Same(i.Uid, value) || Same(i.DisplayName, value));
                    if (item == null)
                    {
                        return ImportString.DATATYPE_NOT_USERID_MULTI;
                    }
                    ((MxUidKeyEnum)property).Add(item);
                }
            }
            else if (property is MxUidKey)
            {
                var item = items.OfType<MxUidKey>().FirstOrDefault(i => Same(i.Uid, text) || Same(i.DisplayName, text));
                // Assigns the matched item's uid; a refused assignment fails the same way as no
                // match.
                if (item == null || !((MxUidKey)property).Assign(item.Uid))
                {
                    return ImportString.DATATYPE_NOT_USERID;
                }
            }
            else if (property is SalesTeam)
            {
                // Teams match by name, display name or the numeric id of their key, so "12"
                // matches the team whose key id is 12.
                var item = items.OfType<SalesTeam>().FirstOrDefault(i => SameText(i, "Name", text) || SameText(i, "DisplayName", text) || (i.Key.HasValue && i.Key.Id.ToString() == text));
                if (item == null)
                {
                    return ImportString.DATATYPE_NOT_SALESTEAM;
                }
                ((SalesTeam)property).Key.Assign(item.Key.Id);
            }
            else if (property is LeadStatusField)
            {
                var item = items.OfType<LeadStatusField>().FirstOrDefault(i => SameText(i, "DisplayValue", text) || SameText(i, "Value", text));
                if (item == null)
                {
                    return ImportString.DATATYPE_NOT_LEADSTATUS;
                }
                var status = (LeadStatusField)property;
                // Both the stage key and the numeric value are copied from the matched status
                // item.
                status.Property<ProcessStageSetupKey>("Key").Assign(item.Property<ProcessStageSetupKey>("Key"));
                status.Property<MxInteger>("Value").Value = item.Property<MxInteger>("Value").Value;
            }
            else if (property is MxRefString || property is MxRefInteger || property is MxRefLong)
            {
                // Reference fields match an item by display value or by its stored value as text,
                // through RefValue.
                var item = items.OfType<MxValue>().FirstOrDefault(i => Same(i.DisplayValue, text) || Same(RefValue(i), text));
                if (item == null)
                {
                    return ImportString.DATATYPE_UNKNOWN_TABLE_ITEM;
                }
                // Cleared first so that CloneTo leaves only the matched item's content.
                property.Clear();
                item.CloneTo(property);
            }
            else if (property is MxString)
            {
                // Casing is applied only for options up to Lower in the enum's order; later
                // options leave the text as typed.
                string value = (casing <= ImportCasing.Lower) ? ApplyCasing(casing, text) : text;
                var maxLength = ((MxString)property).Schema != null ? ((MxString)property).Schema.MaxLength : null;
                // A null or negative maximum length means no length is checked.
                if (maxLength != null && maxLength >= 0 && value.Length > maxLength)
                {
                    return ImportString.DATATYPE_STRING_LENGTH;
                }
                ((MxString)property).Value = value;
            }
            else if (property is MxInteger || property is MxLong || property is MxNumeric)
            {
                double number;
                // Cells already typed as numbers are used directly; text is tried in the current
                // culture, then the invariant one, and NumberStyles.Any allows signs, thousands
                // separators and currency symbols.
                if (cell is double || cell is int || cell is long || cell is decimal)
                {
                    number = Convert.ToDouble(cell, CultureInfo.InvariantCulture);
                }
                else if (!Double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number) &&
                         !Double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                    return ImportString.DATATYPE_NOT_A_NUMBER;
                }

                if (property is MxInteger)
                {
                    // The number must be whole and within Int32, so "2.5" and "3000000000" both
                    // fail.
                    if (number < Int32.MinValue || number > Int32.MaxValue || number != Math.Floor(number))
                    {
                        return ImportString.DATATYPE_NUMBER_OUT_OF_RANGE;
                    }
                    ((MxInteger)property).Value = (int)number;
                }
                else if (property is MxLong)
                {
                    // The same whole-number check, against the Int64 range.
                    if (number < Int64.MinValue || number > Int64.MaxValue || number != Math.Floor(number))
                    {
                        return ImportString.DATATYPE_NUMBER_OUT_OF_RANGE;
                    }
                    ((MxLong)property).Value = (long)number;
                }
                else
                {
                    var numericSchema = ((MxNumeric)property).Schema;
                    // Either bound may be missing, and a missing bound is not checked.
                    if (numericSchema != null && ((numericSchema.MinValue != null && number < numericSchema.MinValue) || (numericSchema.MaxValue != null && number > numericSchema.MaxValue)))
                    {
                        return ImportString.DATATYPE_NUMBER_OUT_OF_RANGE;
                    }
                    ((MxNumeric)property).Value = number;
                }
            }
            else if (property is MxDateTime)
            {
                DateTime date;
                // A typed date cell is used as is; text is parsed in the current culture, then the
                // invariant one.
                if (cell is DateTime)
                {
                    date = (DateTime)cell;
                }
                else if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) &&
                         !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return ImportString.DATATYPE_NOT_A_DATE;
                }
                ((MxDateTime)property).Value = date;
            }
            else if (property is MxBoolean)
            {
                bool flag;
                // A typed bool cell is used as is; text must be "true" or "false" in any letter
                // case, so "yes" or "1" fail.
                if (cell is bool)
                {
                    flag = (bool)cell;
                }
                else if (!Boolean.TryParse(text, out flag))
                {
                    return ImportString.DATATYPE_NOT_BOOLEAN;
                }
                ((MxBoolean)property).Value = flag;
            }
            else if (property is MxKey)
            {
                // Any other key type parses the text itself.
                if (!((MxKey)property).TryParse(text))
                {
                    return ImportString.DATATYPE_UNKNOWN_TABLE_ITEM;
                }
            }
            else
            {
                // A property type that no branch handles is reported as an unrecognized field.
                return ImportString.FAIL_REASON_UNRECOGNIZED_FIELD;
            }
            // Null tells TransformRow the value was set.
            return null;
        }

        /// <summary>
        /// A multi-value cell is split at the separator its casing option names; without one it is one value.
        /// </summary>
        private static List<string> SplitValues(string text, ImportCasing casing)
        {
            char separator;
            switch (casing)
            {
                case ImportCasing.SepComma: separator = ','; break;
                case ImportCasing.SepSemicolon: separator = ';'; break;
                case ImportCasing.SepVertical: separator = '|'; break;
                case ImportCasing.SepColon: separator = ':'; break;
                default: return new List<string> { text };
            }
            // Parts are trimmed and empty ones dropped, so "a; b;;c" with SepSemicolon gives a, b
            // and c.
            return text.Split(separator).Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
        }

        /// <summary>
        /// Gives a reference item's stored value as text, with integers in invariant form; other
        /// types and empty numbers give null, which never matches.
        /// </summary>
        private static string RefValue(MxValue item)
        {
            if (item is MxString) return ((MxString)item).Value;
            if (item is MxInteger && item.HasValue) return ((MxInteger)item).Value.ToString(CultureInfo.InvariantCulture);
            if (item is MxLong && item.HasValue) return ((MxLong)item).Value.ToString(CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>
        /// Reads the named property as text (the string value, the key value, or ToString
        /// otherwise) and compares it; a missing or empty property never matches.
        /// </summary>
        private static bool SameText(MxMultiValue item, string property, string text)
        {
            MxObject value;
            return item.TryGetProperty(property, out value) && value.HasValue && Same(value is MxString ? ((MxString)value).Value : (value is MxKey ? ((MxKey)value).Value : value.ToString()), text);
        }

        /// <summary>
        /// Only the item side is trimmed, since the cell text arrives already trimmed; case is
        /// ignored under the current culture.
        /// </summary>
        private static bool Same(string a, string b)
        {
            return a != null && String.Equals(a.Trim(), b, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
