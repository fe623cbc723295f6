/*
 * Holds one process setup entry as a property bag driven by its schema. Values come from the
 * ProcessSetupSchema given at construction, and the key lives in the KEY_ID property. ResetKey
 * overwrites or clears that key in place, Equals compares values in the base class only against
 * ProcessSetupObject instances, and ToString labels the entry by name or code.
 */
using Valraria.Collections;
using Valraria.Data;
using System;

namespace Valraria.Model
{
    public class ProcessSetupObject : MxObject, IProcessSetupObject
    {
        #region Section

        public ProcessSetupSchema Schema { get; protected set; }

        #endregion
        #region Key

        public ProcessSetupKey Key => Property<ProcessSetupKey>(FieldName.KEY_ID);

        #endregion
        public ProcessSetupObject(ProcessSetupSchema sch) { Schema = sch; }
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// A null fsch is replaced by the schema's entry for scode, and the caller receives that
        /// schema through the ref parameter.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch) { fsch = fsch ?? Schema[scode]; return fsch.CreateObject<IValue>(); }
        #region Key

        public void ResetKey(ProcessSetupKey key) 
        { 
            if (key != null) key.CopyTo(Property<ProcessSetupKey>(FieldName.KEY_ID)); 
            else Property<ProcessSetupKey>(FieldName.KEY_ID).Clear(); 
        }

        #endregion
        public override bool Equals(MxObject o)
        {
            if (o == null)
                return false;

            if (!typeof(ProcessSetupObject).IsAssignableFrom(o.GetType()))
                return false;

            // Reached only for a non-null argument whose type is ProcessSetupObject or derives
            // from it.
            return base.Equals((MxMultiValue)o);
        }

        public override string ToString()
        {
            string res;
            if (HasValue)
            {
                // Label priority is NAME, then CODE, then 'undefined'; an object with no value at
                // all gives "(empty)".
                if (HasPropertyValue(FieldName.NAME))
                    res = "'" + this[FieldName.NAME].ToString();
                else
                    if (HasPropertyValue(FieldName.CODE))
                    res = "'" + this[FieldName.CODE].ToString();
                else
                    res = "'undefined'";
            }
            else
            {
                res = "(empty)";
            }
            return res;
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Makes the code relative to Schema.Code.ID, then returns the scode part and leaves
            // the rest in fcode.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);

            return FieldCode.ParseScode(ref fcode);            
        }
    }
}
