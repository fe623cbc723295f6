/*
 * Holds one Process entry as a property bag driven by its schema. Each property value is built
 * from the ProcessSchema passed to the constructor, and the key is kept in the KEY_ID property.
 * ResetKey fills or clears that key in place, Equals compares values in the base class only for
 * ProcessObject instances, and ToString gives a short label from the name.
 */
using Valraria.Collections;
using Valraria.Data;
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Process Entry Data Class.
    /// </summary>
    public class ProcessObject : MxObject, IProcessObject
    {
        #region Section

        public ProcessSchema Schema { get; protected set; }
        #endregion
        #region Key

        public ProcessKey Key => Property<ProcessKey>(FieldName.KEY_ID);
        #endregion
        public ProcessObject(ProcessSchema sch) { Schema = sch; }

        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Uses the field schema it is given, or else looks it up in Schema by scode, and writes
        /// the schema it used back through the ref parameter before creating the value from it.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch) { fsch = fsch ?? Schema[scode]; return fsch.CreateObject<IValue>(); }
        #region Key

        public void ResetKey(ProcessKey key)
        {
            // The existing key property is overwritten or cleared rather than replaced, so a null
            // argument empties the key instead of removing it.
            if (key != null) key.CopyTo(Property<ProcessKey>(FieldName.KEY_ID));
            else Property<ProcessKey>(FieldName.KEY_ID).Clear();
        }
        #endregion

        public override bool Equals(MxObject o)
        {
            if (o == null)
                return false;

            if (!typeof(ProcessObject).IsAssignableFrom(o.GetType()))
                return false;

            // Subclasses pass the type check because IsAssignableFrom is used, and the cast sends
            // the comparison to the base value comparison.
            return base.Equals((MxMultiValue)o);
        }

        public override string ToString()
        {
            string res;
            if (HasValue)
            {
                if (HasPropertyValue(FieldName.NAME))
                    res = "'" + this[FieldName.NAME].ToString();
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
            // The code is first made relative to this schema's code ID, and fcode keeps that
            // relative form for the caller through the ref parameter.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);

            return FieldCode.ParseScode(ref fcode);            
        }
    }
}
