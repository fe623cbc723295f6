/*
 * A process setup entry that prints "Key =" with its key when set, otherwise "Name =" with its
 * name, otherwise the base text.
 */
namespace QuaneTec.Client.Object {
	public class ProcessSetupObject : MxEntry<ProcessSetupSchema, ProcessSetupKey> {
		public ProcessSetupObject(ProcessSetupSchema sch) : base(sch) {
		}

		public override string ToString() {
			if (HasValue) {
				if (HasPropertyValue("key"))
					return "Key =" + Key.ToString();
				else if (HasPropertyValue("Name"))
					return "Name =" + Property("Name").ToString();
			}
			return base.ToString();
		}
	}
}
