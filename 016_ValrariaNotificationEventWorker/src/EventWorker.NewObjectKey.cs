using QuaneTec.Client;
using QuaneTec.Client.Object;

namespace Valraria.Notification.EventWorker
{
    public partial class EventWorker
    {
        /// <summary>
        /// The key of the entry that an audit log entry changed, taken from its "New" object (its
        /// "Key" is always read, see RuleTraverser) and typed with the module's entity type.
        /// </summary>
        private MxEntityKey GetNewObjectKey(int EntityType, MxMutable newObject)
        {
            MxEntityKey key = ((MxMultiValue)newObject.Object).Property<MxEntityKey>("Key");
            return new MxEntityKey((MX.EntityType)EntityType, key.Id, key.Number);
        }
    }
}
