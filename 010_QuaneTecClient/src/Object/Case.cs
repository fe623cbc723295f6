namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Object constructed as a result of a Case request.
	/// </summary>
	public class Case : MxEntry<CaseSchema, CaseKey>
	{
		public Case(CaseSchema sch)
			: base(sch) { }

		public override string ToString()
		{
			if (HasValue)
			{
				// The key is used first, then the subject.
				if (HasPropertyValue("key")) return "Key=" + this.Key.ToString();
				if (HasPropertyValue("subject")) return "Subject=" + this.Property("subject").ToString();
			}
			return base.ToString();
		}
	}
}
