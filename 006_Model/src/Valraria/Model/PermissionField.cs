/*
 * Holds a create/read/update/delete permission as four independent nullable flags, where null
 * means the flag is unset rather than false. Copying, equality, hashing and text all treat the
 * four flags as the whole state. The value counts as set as soon as any one flag is non-null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class PermissionField : MxValue, IPermissionField, IValue
    {
        private PermissionSchema schema;
        protected bool? CreateValue;
        protected bool? ReadValue;
        protected bool? UpdateValue;
        protected bool? DeleteValue;

        public PermissionSchema Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        public override bool HasValue
        {
            get { return CreateValue.HasValue || ReadValue.HasValue || UpdateValue.HasValue || DeleteValue.HasValue; }
        }

        public bool? Create
        {
            get { return CreateValue; }
            set { CreateValue = value; }
        }

        public bool? Read
        {
            get { return ReadValue; }
            set { ReadValue = value; }
        }

        public bool? Update
        {
            get { return UpdateValue; }
            set { UpdateValue = value; }
        }

        public bool? Delete
        {
            get { return DeleteValue; }
            set { DeleteValue = value; }
        }

        public override string DisplayValue
        {
            // Returns an empty string rather than the unset text that ToString would give.
            get { return HasValue ? ToString() : ""; }
        }

        public PermissionField(PermissionSchema schema)
        {
            Schema = schema;
            CreateValue = ReadValue = UpdateValue = DeleteValue = null;
        }

        /// <summary>
        /// The flags are nulled here, and base.Clear handles whatever state MxValue keeps.
        /// </summary>
        public override void Clear()
        {
            CreateValue = ReadValue = UpdateValue = DeleteValue = null;
            base.Clear();
        }

        /// <summary>
        /// Only another PermissionField is accepted, and other targets throw. The flags are copied
        /// before base.CopyTo runs.
        /// </summary>
        public override void CopyTo(IValue obj)
        {
            PermissionField target = obj as PermissionField;
            if (target == null)
                throw new MxInvalidCastException(obj, Schema.ValrariaType, null);

            target.CreateValue = CreateValue;
            target.ReadValue = ReadValue;
            target.UpdateValue = UpdateValue;
            target.DeleteValue = DeleteValue;
            base.CopyTo(obj);
        }

        /// <summary>
        /// Reports every scode as having a value, and ClearPropertyValue ignores its argument,
        /// because the flags are plain fields rather than separate properties.
        /// </summary>
        public bool HasPropertyValue(string scode)
        {
            return true;
        }

        public void ClearPropertyValue(string scode)
        {
        }

        public override void Compact(IValue o)
        {
            throw new NotSupportedException();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PermissionField);
        }

        /// <summary>
        /// Starts at 19 and, only for flags that are set, multiplies by 31 and adds 1 or 0.
        /// Create=true alone gives 19*31+1 = 590, and adding Read=false gives 590*31+0 = 18290.
        /// Values that Equals treats as equal always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            if (CreateValue.HasValue)
                hash = hash * 31 + (CreateValue.Value ? 1 : 0);
            if (ReadValue.HasValue)
                hash = hash * 31 + (ReadValue.Value ? 1 : 0);
            if (UpdateValue.HasValue)
                hash = hash * 31 + (UpdateValue.Value ? 1 : 0);
            if (DeleteValue.HasValue)
                hash = hash * 31 + (DeleteValue.Value ? 1 : 0);
            return hash;
        }

        public bool Equals(IValue obj)
        {
            return Equals(obj as PermissionField);
        }

        /// <summary>
        /// Nullable comparison means two unset flags match, while unset and false do not.
        /// </summary>
        public bool Equals(PermissionField o)
        {
            if (o == null)
                return false;
            return CreateValue == o.CreateValue
                && ReadValue == o.ReadValue
                && UpdateValue == o.UpdateValue
                && DeleteValue == o.DeleteValue;
        }

        /// <summary>
        /// Builds four segments in Create, Read, Update, Delete order. Each is picked from a true
        /// text, a false text, or one unset text shared by all four flags.
        /// </summary>
        public override string ToString()
        {
            if (!HasValue)
                return StringTable.GetString(17741);

            string text = CreateValue.HasValue
                ? (CreateValue.Value ? StringTable.GetString(23439) : StringTable.GetString(59990))
                : StringTable.GetString(59988);

            return text
                + (ReadValue.HasValue ? (ReadValue.Value ? StringTable.GetString(59986) : StringTable.GetString(59984)) : StringTable.GetString(59988))
                + (UpdateValue.HasValue ? (UpdateValue.Value ? StringTable.GetString(59998) : StringTable.GetString(59996)) : StringTable.GetString(59988))
                + (DeleteValue.HasValue ? (DeleteValue.Value ? StringTable.GetString(24716) : StringTable.GetString(59992)) : StringTable.GetString(59988));
        }
    }
}
