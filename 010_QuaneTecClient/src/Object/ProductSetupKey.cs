namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Key for the Products.setup property - need product number, primary key for a product
	/// </summary>
	public class ProductSetupKey : MxEntityInt32Key
	{
		/// <summary>
		/// The entity type is set here and again in Clear so that it survives a reset.
		/// </summary>
		public ProductSetupKey() : base("ProductSetup")
		{
			EntityType = MX.EntityType.ProductSetup;
		}

		public ProductSetupKey(string id, int number, int recordId) : base("ProductSetup")
		{
			EntityType = MX.EntityType.ProductSetup;
			if (!Assign(id, number, recordId))
				throw new InvalidProgramException();
		}

		/// <summary>
		/// base.Clear runs first; setting EntityType afterwards keeps it from being left at
		/// whatever the base reset wrote.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.ProductSetup;
		}
	}
}
