/*
 * Entity transformer for opportunities that picks dedicated transformers for default keys, sales
 * teams, address book entries and partner keys.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson {
  public class OpportunityTransformer: MxEntityTransformer<OpportunitySchema, Opportunity> {
    public OpportunityTransformer(OpportunitySchema schema): base(schema, "Key") {}
    
    public override MxTransformer GetTransformer(string scode, MxObject fld) {
      // Checks run in order, type before name: an OpportunityDefaultKey is caught first, then a
      // SalesTeam name, then any AbEntry, then the PartnerKeys name.
      if (fld is OpportunityDefaultKey)
        return new DefaultKeyTransformer();
      if (MX.CaselessSysEqual(scode, "SalesTeam"))
        return new SalesTeamTransformer(((SalesTeam)fld).Schema);
      if (fld is AbEntry)
        return new AbEntryTransformer(((AbEntry)fld).Schema);
      if (MX.CaselessSysEqual(scode, "PartnerKeys")) {
      	// The enum schema for PartnerKeys supplies the item schema for each entity key
      	// transformer.
      	var veSchProp = Schema.Property<MxEnumSchema<MxEntityKeySchema, MxEntityKey>>(scode);
        return new MxEnumTransformer<MxEntityKeySchema, MxEntityKey>(
          veSchProp, new MxEntityKeyTransformer(veSchProp.Item)
        );
      }
      return base.GetTransformer(scode, fld);
    }

    public override ClauseTransformer CreateClauseTransformer() {
      return new OpportunityClauseTransformer(Schema);
    }
  }
}
