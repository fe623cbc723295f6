/*
 * Provides entity transformers for process stages and their setup objects, each passing "Key" to
 * the generic entity base and supplying its own clause transformer.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

public class ProcessStageTransformer : MxEntityTransformer<ProcessStageSchema, ProcessStageObject> {

	public ProcessStageTransformer(ProcessStageSchema schema) : base(schema, "Key") 
    {
    }
    
    public override MxTransformer GetTransformer(string scode, MxObject fld) 
    {
        // A field whose code matches Setup gets a setup transformer built from that field's own
        // schema; the cast requires the field to be a ProcessStageSetupObject.
        if (MX.CaselessSysEqual(scode, "Setup"))    
            return new ProcessStageSetupTransformer(((ProcessStageSetupObject)fld).Schema);

        return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProcessStageClauseTransformer(Schema);
    }
}

public class ProcessStageSetupTransformer : MxEntityTransformer<ProcessStageSetupSchema, ProcessStageSetupObject> {

	public ProcessStageSetupTransformer(ProcessStageSetupSchema schema) : base(schema, "Key") 
    {
    }
    public override ClauseTransformer CreateClauseTransformer() 
    {
        return new ProcessStageSetupClauseTransformer(Schema);
    }
}
}
