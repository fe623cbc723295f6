/*
 * A lead entry whose text form names it by the first of key, company name or last name that has a
 * value, falling back to the base text.
 */
namespace QuaneTec.Client.Object {
	public class Lead : MxEntry<LeadSchema, LeadKey> {
		public Lead(LeadSchema sch) : base(sch) {
		}

		public override string ToString() {

			if (HasValue) {
				if (HasPropertyValue("key")) {
					return "Key=" + Key.ToString();
				} else if (HasPropertyValue("companyName")) {
					return "CompanyName=" + Property("companyName").ToString();
				} else if (HasPropertyValue("lastName")) {
					return "LastName=" + Property("lastName").ToString();
				}
			}
			return base.ToString();
		}

	}
}
