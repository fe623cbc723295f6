/*
 * Integer field that IntegerSchema.CreateObject returns when it is not asked for IIntegerValue; it
 * adds no behaviour to IntegerValue.
 */
using Valraria.Model.Serialization;
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	[ Serializable(), DataContract(Namespace="http://uri.w3.org/"

	)]
	public class IntegerField:IntegerValue
	{
		public IntegerField( IntegerSchema schema):base( schema)
		{
		}

	} 

}
