/*
 * Location entity transformer: passes "value" in lower case to the base instead of "Key", and
 * offers no clause building.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
    public class LocationTransformer : MxEntityTransformer<LocationSchema, Location> {
        public LocationTransformer(LocationSchema sch)
            : base(sch, "value") {
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }
    }
}
