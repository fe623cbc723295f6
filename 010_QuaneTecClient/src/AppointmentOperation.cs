/*
 * Binds the generic read and save entity operations to the Appointment schema and entity type,
 * passing the fixed entity name "Appointment" to both base constructors.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class AppointmentReadOperation : ReadEntityOperation<AppointmentSchema, Appointment>
    {
        public AppointmentReadOperation(MxEntityTransformer<AppointmentSchema, Appointment> transformer,
                                         AppointmentSchema schema,
                                         Scope scope, Clause query)
            : base("Appointment", transformer, schema, scope, query)
        { }
    }

    public class AppointmentSaveOperation : SaveEntityOperation<AppointmentSchema, Appointment>
    {
        /// <summary>
        /// Only the transformer and the object come from the caller; the base constructor's last
        /// argument is always null here.
        /// </summary>
        public AppointmentSaveOperation(MxEntityTransformer<AppointmentSchema, Appointment> transformer, Appointment obj)
            : base("Appointment", transformer, obj, null)
        {
        }
    }
}
