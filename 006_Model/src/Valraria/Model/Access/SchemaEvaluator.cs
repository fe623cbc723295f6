/*
 * Evaluates query clauses against SchemaObject items, each of which describes one field through
 * its FieldSchema. Clauses on alias code, alias, UDF name, applies-to and UDF folder are decided
 * here from the field schema and its UDF definition. Any other clause falls through to the base
 * QueryEvaluator. Folder clauses accept only the equals operator and throw when the named folder
 * or folder id does not exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model.Query;

namespace Valraria.Model.Access
{
    /// <summary>
    /// Typed to SchemaObject so each clause can read item.FieldSchema directly.
    /// </summary>
    public class SchemaEvaluator : QueryEvaluator<SchemaObject>
    {
        /// <summary>
        /// Initialize a new SchemaEvaluator from given IAccessContext.
        /// </summary>
        /// <param name="context"></param>
        public SchemaEvaluator(IAccessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Evaluates the given clause on the given SchemaObject
        /// </summary>
        /// <param name="c">A clause in this grammar for a field that has a string value.</param>
        /// <param name="item">The object upon which to evaluate the clause.</param>
        /// <returns>The boolean value indicating the result of the evaluated clause.</returns>
        protected override bool EvaluateStringClause(StringClause c, SchemaObject item)
        {
            MxFieldSchema fieldSchema = item.FieldSchema;

            // Matches when any alias equals the value caselessly. If the alias list is null or the
            // value is empty, it matches only when both are absent: no aliases with value "" gives
            // true, while aliases with value "" gives false.
            if (ModelHelpers.CaselessSysEqual(MtvSchema44.AliasCodeId.ID, c.Code.ID))
            {
                if (fieldSchema.Code.Alias != null &&
                    !String.IsNullOrEmpty(c.LowerValue))
                {
                    return fieldSchema.Code.Alias.Any(a =>
                        ModelHelpers.CaselessSysEqual(a, c.LowerValue));
                }
                else
                {
                    return fieldSchema.Code.Alias == null &&
                        String.IsNullOrEmpty(c.LowerValue);
                }
            }
            else if (ModelHelpers.CaselessSysEqual(MtvSchema44.AliasId.ID, c.Code.ID))
            {
                if (fieldSchema.Code.Alias != null &&
                    !String.IsNullOrEmpty(c.LowerValue))
                {
                    // The value is converted with Tag2Code before it is compared caselessly to
                    // each alias.
                    string cValue = UdfDefinitionRecord.Tag2Code(c.LowerValue);
                    return fieldSchema.Code.Alias.Any(a => ModelHelpers.CaselessSysEqual(a, cValue));
                }
                else
                {
                    return fieldSchema.Code.Alias == null && String.IsNullOrEmpty(c.LowerValue);
                }
            }
            else if (ModelHelpers.CaselessSysEqual(MtvSchema44.UdfNameId.ID, c.Code.ID))
            {
                // Compares the UDF name caselessly, with the same both-absent rule for a null name
                // and an empty value.
                if (fieldSchema.Name != null && !String.IsNullOrEmpty(c.LowerValue))
                {
                    return ModelHelpers.CaselessSysEqual(fieldSchema.Name, c.LowerValue);
                }
                else
                {
                    return fieldSchema.Name == null && String.IsNullOrEmpty(c.LowerValue);
                }
            }
            else if (c.Schema.Code.Any(MtvSchema44.AppliesTo.ID))
            {
                bool isMatched;
                List<string> newValues = new List<string>();
                // For =, the value All expands to Address, Product and Tag. The combined list is
                // evaluated once with the clause's operator against the item's applies-to
                // property, and a missing property gives false.
                if (c.OP == SgRelEq.ID)  // Use =
                {
                    foreach (var v in c.Items)
                    {
                        if (ModelHelpers.EqualSysCaseless(V2_0.Core.Restrict.All, v.Value))
                        {
                            newValues.Add(AppliesToCusXRefSchema.Address);
                            newValues.Add(AppliesToCusXRefSchema.Product);
                            newValues.Add(AppliesToCusXRefSchema.Tag);
                        }
                        else
                        {
                            newValues.Add(v.Value);
                        }
                    }

                    // Get the value from Item

                    IValue itemValue;
                    if (!item.TryGetProperty(c.Code.FID, out itemValue)) 
                        return false;
                    isMatched = this.EvaluateStringList<MetadataSchema.AppliesToEnumSchema, string>(
                        c.OP, newValues, itemValue as MetadataSchema.AppliesToEnumSchema.AppliesToEnum);
                }
                else if (c.OP == SgRelNEq.ID) // Use <>
                {
                    // For <>, each clause value, with All expanded, is tested separately using the
                    // equal-or-greater operator, and the loop stops at the first match. A missing
                    // property ends the loop with false, and any other operator yields false.
                    isMatched = false;
                    foreach (var v in c.Items)
                    {
                        // Cleared for each value so that each test sees only that value's
                        // expansion.
                        newValues.Clear();
                        if (ModelHelpers.EqualSysCaseless(V2_0.Core.Restrict.All, v.Value))
                        {
                            newValues.Add(AppliesToCusXRefSchema.Address);
                            newValues.Add(AppliesToCusXRefSchema.Product);
                            newValues.Add(AppliesToCusXRefSchema.Tag);
                        }
                        else
                        {
                            newValues.Add(v.Value);
                        }

                        // Get the value from Item
                        IValue itemValue;
                        if (!item.TryGetProperty(c.Code.FID, out itemValue))
                            break;
                        isMatched = this.EvaluateStringList<MetadataSchema.AppliesToEnumSchema, string>(
                            SgRelEqOrGrt.ID, newValues, itemValue as MetadataSchema.AppliesToEnumSchema.AppliesToEnum);
                        if (isMatched) break;
                    }
                }
                else
                {
                    isMatched = false;
                }

                return isMatched;
            }
            else if (c.Schema.Code.Any(MtvSchema44.UdfFolder_Id.ID))
            {
                if (c.OP != SgRelEq.ID)
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);

                // A null folder value matches fields that have no UDF definition or a system one.
                if (c.Value == null)
                {
                    return item.FieldSchema.UdfDefinition == null ? true : item.FieldSchema.UdfDefinition.IsSystem();
                }
                else if (c.Value == "")
                {
                    // An empty folder value matches only non-system UDF fields whose definition
                    // path is empty.
                    if (item.FieldSchema.UdfDefinition == null)
                    {
                        return false;
                    }
                    else
                    {
                        return item.FieldSchema.UdfDefinition.IsSystem() == false && item.FieldSchema.UdfDefinition.Path == "";
                    }
                }

                // This check runs before the existence check, so a field with no UDF definition
                // returns false even for an unknown folder name.
                if (item.FieldSchema.UdfDefinition == null)
                {
                    return false;
                }

                if (IsFolderExistByName(c.Value) == false)
                {
                    throw new MxInvalidFolderException(c.Value, "Accessing item with a non existing folder name");
                }

                // Otherwise it matches when the field's path equals the folder name.
                return ModelHelpers.SysString.Equal(item.FieldSchema.Path, c.Value);
            }

            // Any other string clause is evaluated by the base class.
            return base.EvaluateStringClause(c, item);                
        }

        /// <summary>
        /// True only when both lists hold exactly one element and those elements are equal: [a] and
        /// [a] gives true, and [a, b] and [a] gives false. A null second list gives false.
        /// </summary>
        protected bool StringListEQ(List<string> o, IEnumerable<string> o2)
        {
            if (o2 == null) return false;
            if (o2.Count() != 1) return false;
            if (o.Count == 1)
            {
                return o.Contains(o2.First());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when the lists share at least one element under the default string comparer.
        /// </summary>
        protected bool StringListIN(IEnumerable<string> o, IEnumerable<string> o2)
        {
            return o.Intersect(o2).Count() > 0;
        }

        /// <summary>
        /// Evaluates the given clause on the given SchemaObject
        /// </summary>
        /// <param name="c">A clause in this grammar for a field that has an MxInt32Key.</param>
        /// <param name="item">The object upon which to evaluate the clause.</param>
        /// <returns>The boolean value
        /// indicating the result of the evaluated clause.</returns>
        /// QueryEvaluatorFieldQueryException 
            /// ErrorCode = ErrorCode.QueryInvalidOperator. 
            /// Indicates when used a wrong operator other than equals(=).
        /// QueryNullValueException 
            /// When c.LowerItem is null.

        protected override bool EvaluateInt32KeyClause(MxInt32KeyClause c, SchemaObject item)
        {
            // A Udf Folder only can be used with '='.

            if (c.Code.AnyDescendant(MtvSchema44.UdfFolder.ID) || c.Code.Any(MtvSchema44.UdfFolder_Id.ID))
            {
                // Applies to UdfFolder descendants and to UdfFolder_Id: only = is allowed, and a
                // key without a value throws.
                if (c.OP != SgRelEq.ID)
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);

                if (c.LowerItem.HasValue == false)
                    throw new QueryNullValueException(c, "c.LowerItem is null.");

                // Fields without a UDF definition, or with a system one, never match, and they
                // return before the folder-existence check runs.
                if (item.FieldSchema.UdfDefinition == null)
                {
                    return false;
                }
                else
                {
                    if (item.FieldSchema.UdfDefinition.IsSystem() == true)
                    {
                        return false;
                    }
                }

                FolderKey key = c.LowerItem as FolderKey;

                if (IsFolderExistById(key.Id) == false)
                    throw new MxInvalidFolderException(key.Id, "Accessing item with a non existing folder id");

                // Matches when the folder key's Id equals the UDF definition's CodeId.
                return key.Id == item.FieldSchema.UdfDefinition.CodeId;
            }
            else return base.EvaluateInt32KeyClause(c, item);
        }
    }
}
