/*
 * A process stage entry that names itself by its key when set, otherwise by its Name, otherwise by
 * the base text.
 */
namespace QuaneTec.Client.Object {
	public class ProcessStageObject : MxEntry<ProcessStageSchema, ProcessStageKey> {
		public ProcessStageObject(ProcessStageSchema sch) : base(sch) {
		}
		public override string ToString() {
			if (HasValue) {
				if (HasPropertyValue("key"))
					return "Key=" + Key.ToString();
				else if (HasPropertyValue("Name"))
					return "Name=" + Property("Name").ToString();
			}
			return base.ToString();
		}

	}
}
