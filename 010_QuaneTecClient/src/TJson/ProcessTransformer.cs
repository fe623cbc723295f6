/*
 * Provides entity transformers for processes and their setup objects, each passing "Key" to the
 * generic entity base and supplying its own clause transformer.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

public class ProcessTransformer : MxEntityTransformer<ProcessSchema, ProcessObject> {

	public ProcessTransformer(ProcessSchema schema) : base(schema, "Key") 
    {
    }
    
    public override MxTransformer GetTransformer(string scode, MxObject fld) 
    {
        // The Setup field is routed to a ProcessSetupTransformer using the field's own schema, so
        // fld must be a ProcessSetupObject for the cast to succeed.
        if (MX.CaselessSysEqual(scode, "Setup"))    
            return new ProcessSetupTransformer(((ProcessSetupObject)fld).Schema);

        return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProcessClauseTransformer(Schema);
    }
}

public class ProcessSetupTransformer : MxEntityTransformer<ProcessSetupSchema, ProcessSetupObject> {

	public ProcessSetupTransformer(ProcessSetupSchema schema) : base(schema, "Key") 
    {
    }

    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProcessSetupClauseTransformer(Schema);
    }
}
}
