using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client.Object;
using System.Collections.Generic;

namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// Field-by-field merge of an incoming record into an existing one, following each mapped
    /// field's update action.
    /// </summary>
    public class BuiltInMerge : IMerge
    {
        public BuiltInMerge()
        {
        }

        /// <summary>
        /// Returns true when any field was written; field paths missing from either record are not
        /// guarded against here.
        /// </summary>
        public bool MergeRecords(MxMultiValue target, MxMultiValue source, IEnumerable<MapField> map, bool skipAddressFields)
        {
            // take all values from the 'source' record and merge into the 'target' existing record.
            bool didUpdate = false;
            foreach (var f in map)
            {
                // Always exclude note fields as they're handled separately
                if (f.Field.StartsWith("Note/"))
                {
                    continue;
                }

                if (skipAddressFields && f.Field.StartsWith("Address/"))
                {
                    continue;
                }

                MxObject sourceField = source.Property(f.Field);
                MxObject targetField = target.Property(f.Field);

                // Replace writes every mapped field even when the source is empty, so an empty
                // import cell blanks the target.
                if (f.Options.UpdateAction == ImportUpdateAction.Replace)
                {
                    // default conditional to replace, as each field will
                    // be inserted regardless if there is a value or not. Empty string when emptied
                    // null value on tags or other fields.
                    if (sourceField.HasValue)
                    {
                        targetField.Clear();
                        MergeFieldLevel(sourceField, targetField);
                    }
                    else
                    {
                        // empty but is non-null -- not a tag or pipe seperated field
                        if (targetField is SalesTeam == false)
                        {
                            // String targets become "" rather than cleared, keeping the field
                            // present with an empty value.
                            if (targetField is MxString)
                            {
                                (targetField as MxString).Value = "";

                            } else
                            {
                                targetField.Clear();
                            }
                        }
                    }

                    didUpdate = true;
                }
                else if (f.Options.UpdateAction == ImportUpdateAction.ReplaceIfEmpty)
                {
                    // An empty-string target counts as empty: clearing it first lets HasValue
                    // report false so the fill below can apply.
                    if (targetField is MxString && string.IsNullOrEmpty((targetField as MxString).Value))
                    {
                        // clear empty strings only
                        targetField.Clear();
                    }

                    // Fills only empty targets, so existing data is never overwritten by this
                    // action.
                    if (targetField.HasValue == false && sourceField.HasValue)
                    {
                        MergeFieldLevel(sourceField, targetField);
                        didUpdate = true;
                    }
                } else if (f.Options.UpdateAction == ImportUpdateAction.Append)
                {
                    // Append merges without checking either side, so an empty source still reaches
                    // MergeFieldLevel and is reported as an update.
                    MergeFieldLevel(sourceField, targetField);
                    didUpdate = true;
                }
            }

            return didUpdate; // indicate AddOrUpdateRecord that it needs to save the record
        }

        /// <summary>
        /// Sales team and lead status copy only their key and value; every other type is cloned
        /// whole.
        /// </summary>
        private void MergeFieldLevel(MxObject sourceField, MxObject targetField)
        {

            // Apply field-level rules based on incoming field type
            // These are specific to Valraria (MxFramework) and this
            // auto update may have unintended consequences if used in other
            // MX projects
            if (sourceField is SalesTeam)
            {
                if (sourceField.HasValue)
                {
                    (targetField as SalesTeam).Key.Assign((sourceField as SalesTeam).Key.Id);
                }

                return;
            }
            else if (sourceField is LeadStatusField)
            {
                if (sourceField.HasValue)
                {
                    (targetField as LeadStatusField).Property<ProcessStageSetupKey>("key").Assign(
                        (sourceField as LeadStatusField).Property<ProcessStageSetupKey>("key"));
                    ((LeadStatusField)targetField).Property<MxInteger>("Value").Value = (sourceField as LeadStatusField).Property<MxInteger>("Value").Value;
                }

                return;
            }

            sourceField.CloneTo(targetField);
        }
    }
}
