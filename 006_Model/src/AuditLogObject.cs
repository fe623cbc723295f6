/*
 * Wraps an audit log record as an object whose properties are built from its AuditLogSchema, with
 * its key held in the "Id" property. CopyTo moves property values into another AuditLogObject for
 * the codes in a scope. ResetKey overwrites or clears the key in place. ToString picks a label
 * from the first populated property in a fixed order. CreateFromScraps builds an object from
 * another schema and has the AuditEntry given to SetScrapProcessor fill it, so that processor has
 * to be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;

internal class AuditLogObject : MxObject, IAuditLogObject
{
    private AuditLogSchema schema;
    /// <summary>
    /// Read by CreateFromScraps; it stays null until SetScrapProcessor assigns it.
    /// </summary>
    protected AuditEntry scrapProcessor;

    public AuditLogSchema Schema
    {
        get
        {
            return this.schema;
        }
        protected set
        {
            this.schema = value;
        }
    }

    public AuditLogKey Key
    {
        get
        {
            return Property<AuditLogKey>("Id");
        }
    }

    public override string DisplayValue
    {
        get
        {
            return null;
        }
    }

    public AuditLogObject(AuditLogSchema c)
    {
        this.Schema = c;
    }

    public override MxKey GetKey()
    {
        return this.Key;
    }

    /// <summary>
    /// Copies into the existing Id property rather than replacing it, so holders of that property
    /// object see the change; a null key clears it instead.
    /// </summary>
    public void ResetKey(AuditLogKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<AuditLogKey>("Id"));
            return;
        }
        Property<AuditLogKey>("Id").Clear();
    }

    public override void CopyTo(IObject _to, IScope scope = null)
    {
        AuditLogObject auditLogObject = _to as AuditLogObject;
        if (auditLogObject == null)
        {
            throw new MxInvalidCastException(_to, this.Schema.ValrariaType, null);
        }
        auditLogObject.Schema = this.Schema;

        // Without a scope, the object's own scope supplies the codes. A code is skipped only when
        // it has no value here and its field is not nullable, so an empty nullable field still
        // copies over and can blank the target's value.
        foreach (string scode in (scope ?? this).GetScope())
        {
            if (!this.HasPropertyValue(scode) && !this.Schema[scode].Nullable)
            {
                continue;
            }
            Property<IValue>(scode).CopyTo(auditLogObject.Property<IValue>(scode));
        }
    }

    /// <summary>
    /// Accepts an AuditLogObject or any subclass, then leaves the comparison to the base
    /// multi-value equality.
    /// </summary>
    public override bool Equals(MxObject o)
    {
        if (o == null)
        {
            return false;
        }
        if (!typeof(AuditLogObject).IsAssignableFrom(o.GetType()))
        {
            return false;
        }
        return base.Equals((MxMultiValue)o);
    }

    /// <summary>
    /// The ref parameter hands the looked-up schema back to the caller; a code the schema does not
    /// know yields null instead of a property.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            fsch = Schema[scode];
            if (fsch == null)
            {
                return null;
            }
        }
        return fsch.CreateObject<IValue>();
    }

    public void SetScrapProcessor(AuditEntry processor)
    {
        this.scrapProcessor = processor;
    }

    /// <summary>
    /// Returns whatever sch creates; when that is null, nothing is populated and null comes back.
    /// </summary>
    public IObject CreateFromScraps(MxObjectSchema sch, IScope scope)
    {
        IObject auditLogObject = sch.CreateObject<IObject>();
        IObject obj = auditLogObject;
        if (obj != null)
        {
            this.scrapProcessor.Populate(obj, sch, scope);
        }
        return auditLogObject;
    }

    /// <summary>
    /// Label priority is FullName, then __ApptId__, then the first populated property in
    /// Properties.Keys order. For example, with no FullName and an __ApptId__ of 42 it gives
    /// "Appointment {42}". If HasValue is true but no property has a value, it still ends at
    /// "&lt;null&gt;".
    /// </summary>
    public override string ToString()
    {
        if (this.HasPropertyValue("FullName"))
        {
            return string.Concat("FullName {", this["FullName"].ToString(), "}");
        }
        if (this.HasPropertyValue("__ApptId__"))
        {
            return string.Concat("Appointment {", this["__ApptId__"].ToString(), "}");
        }
        if (this.HasValue)
        {
            foreach (string str1 in this.Properties.Keys)
            {
                if (!this.Properties[str1].HasValue)
                {
                    continue;
                }
                return string.Concat(str1, " {", this[str1].ToString(), "}");
            }
        }
        return "<null>";
    }

    /// <summary>
    /// Makes fcode relative to this schema's code ID, then parses the property code out of it;
    /// ParseScode gets fcode by reference and may rewrite it.
    /// </summary>
    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, this.Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
