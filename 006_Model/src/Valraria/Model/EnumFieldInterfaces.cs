using System.Collections.Generic;

namespace Valraria.Model
{
	/// <summary>A list field whose schema is an enum schema over item schemas SItem (MxEnum2List, AddressEnumField).</summary>
	public interface IMxEnum2List<S, SItem, T> : IValue, IEnumerable<T> where S : MxEnum2Schema<SItem> where SItem : MxFieldSchema where T : IValue
	{
		S Schema { get; }
		int Count { get; }
		T this[int idx] { get; }
		bool Add(T item);
		bool AddRange(IEnumerable<T> items);
	}

	/// <summary>The e-mail addresses of an entry (EmailEnumField).</summary>
	public interface IEmailEnumField : IEnum2Array<EmailEnumSchema, EmailSchema, IEmailField>
	{
	}

	/// <summary>The phone numbers of an entry (PhoneEnumArray).</summary>
	public interface IPhoneEnumField : IEnum2Array<PhoneEnumSchema, PhoneSchema, IPhoneField>
	{
	}

	/// <summary>The addresses of an entry (AddressEnumField).</summary>
	public interface IAddressEnumField : IListEnum<IAddressObject>
	{
		AddressEnumSchema Schema { get; }
	}

	/// <summary>A case status, a UDF item of the case status list (CaseStatus).</summary>
	public interface ICaseStatus : IUdfItem
	{
	}
}

namespace Valraria.Model.Security
{
	/// <summary>Root of the security descriptors the security handlers check.</summary>
	public interface ISecDescriptor
	{
	}
}

namespace Valraria.Model
{
	/// <summary>A clause value carrying the schema it was created from (ClauseField).</summary>
	public interface IClauseField : IClauseValue
	{
		ClauseSchema Schema { get; }
	}
}
