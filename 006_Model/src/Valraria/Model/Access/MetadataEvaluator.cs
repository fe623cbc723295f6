using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model.Query;

namespace Valraria.Model.Access
{
    public class MetadataEvaluator : QueryEvaluator<IMetadataObject>
    {
        /// <summary>
        /// Initialize a new MetadataEvaluator from given IAccessContext.
        /// </summary>
        /// <param name="context"></param>
        public MetadataEvaluator(IAccessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Evaluates the given clause on the given metadata object
        /// </summary>
        /// <param name="c">A clause in this grammar for a field that has a string value.</param>
        /// <param name="item">The object upon which to evaluate the clause.</param>
        /// <returns>The boolean value indicating the result of the evaluated clause.</returns>
        protected override bool EvaluateStringClause(StringClause c, IMetadataObject item)
        {
            bool isMatched;
            if (c.Schema.Code.Any(MtvSchema44.AppliesTo.ID))
            {
                List<string> newValues = new List<string>();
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

                IValue itemValue;
                if (!(item as IMultiValue).TryGetProperty(c.Code.FID, out itemValue))
                    return false;
                // '<>' is evaluated as EqualOrGreater, so an inequality query matches items whose
                // list contains any requested value, the same as the schema evaluator's per-item
                // loop.
                isMatched = this.EvaluateStringList<StringEnum2Schema, string>(
                    ModelHelpers.SysString.Equals(c.OP, MtvSchema44.SgRelNEq.ID) ? SgRelEqOrGrt.ID : c.OP,
                    newValues, itemValue as IEnum2List<StringEnum2Schema, string>);
            }
            else if (c.Schema.Code.Any(MtvSchema44.AliasCodeId.ID))
            {
                // Get the value from Item

                IValue itemValue;
                if (!(item as IMultiValue).TryGetProperty(c.Code.FID, out itemValue))
                    return false;
                // Alias codes are compared as given, with no "All" expansion and no Tag2Code
                // conversion.
                isMatched = this.EvaluateStringList<StringEnum2Schema, string>(
                    ModelHelpers.SysString.Equals(c.OP, MtvSchema44.SgRelNEq.ID) ? SgRelEqOrGrt.ID : c.OP,
                    c.Items.Select(v=>v.Value).ToList(), itemValue as IEnum2List<StringEnum2Schema, string>);
            }
            else if (c.Schema.Code.Any(MtvSchema44.AliasId.ID))
            {
                // Alias-id clauses never match metadata objects.
                isMatched = false;
            }
            else if (c.Schema.Code.Any(MtvSchema44.UdfFolder_Id.ID))
            {
                if (c.OP != SgRelEq.ID)
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);

                // Folder existence is checked before reading the property, so an unknown name
                // throws even when the item lacks the field.
                if (IsFolderExistByName(c.Value) == false)
                {
                    throw new MxInvalidFolderException(c.Value, "Accessing item with a non existing folder name");
                }

                IValue itemValue;
                // Looks up by c.Code.ID here, whereas the other branches use c.Code.FID.
                if ((item as IMultiValue).TryGetProperty(c.Code.ID, out itemValue))
                {
                    isMatched = ModelHelpers.SysString.Equal((itemValue as IStringValue).Value, c.LowerItem.Value);
                }
                else
                {
                    isMatched = false;
                }
            }
            else
            {
                isMatched = base.EvaluateStringClause(c, item);
            }

            return isMatched;
        }

        /// <summary>
        /// Evaluates the given clause on the given metadata object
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
        protected override bool EvaluateInt32KeyClause(MxInt32KeyClause c, IMetadataObject item)
        {
            // A Udf Folder only can be used with '='.

            if (c.Code.AnyDescendant(MtvSchema44.UdfFolder.ID) || c.Code.Any(MtvSchema44.UdfFolder_Id.ID))
            {
                if (c.OP != SgRelEq.ID)
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);

                if (c.LowerItem.HasValue == false)
                    throw new QueryNullValueException(c, "c.LowerItem is null.");

                FolderKey key = c.LowerItem as FolderKey;
                if (IsFolderExistById(key.Id) == false)
                    throw new MxInvalidFolderException(key.Id, "Accessing item with a non existing folder id");

                // A clause on a UdfFolder descendant is redirected to the folder-id property;
                // otherwise the clause's own code is looked up.
                string searchStr;
                if (c.Code.AnyDescendant(MtvSchema44.UdfFolder.ID))
                    searchStr = MtvSchema44.UdfFolder_Id.ID;
                else
                    searchStr = c.Code.ID;

                IValue itemValue;
                if ((item as IMultiValue).TryGetProperty(searchStr, out itemValue))
                {
                    return (itemValue as FolderKey).Value == c.LowerItem.Value;
                }
                else
                    return false;
            }
            else return base.EvaluateInt32KeyClause(c, item);
        }
    }
}
