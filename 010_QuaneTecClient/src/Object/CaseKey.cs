namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents an Case record's unique key value and provides methods 
	/// to Assign and extract individual components of the key.
	/// </summary>
	public class CaseKey : MxEntityKeyBase
	{
		/// <summary>
		/// "CSCase" is the object name packed into every case key.
		/// </summary>
		internal const string ObjectName = "CSCase";

		public CaseKey()
			: base(ObjectName)
		{
			EntityType = MX.EntityType.CustomerService;
		}

		/// <summary>
		/// The number defaults to 0. If the base Assign rejects the input, the constructor throws.
		/// </summary>
		public CaseKey(string id, int number = 0)
			: base(ObjectName)
		{
			EntityType = MX.EntityType.CustomerService;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.CustomerService;
		}
	}
}
