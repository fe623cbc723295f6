/*
 * Models opportunity keys, in two forms. OpportunityKey only pins the entity type to Opportunity,
 * including after Clear. OpportunityDefaultKey ties a key to a user: a user id u maps to the owner
 * id "@u.OPP", and UserId2Id and Id2UserId convert between the two forms. Assign and TryParse fill
 * Uid, Id, Number and Value together and report failure by returning false. Value is the encoded
 * triple of "Opportunity", Id and the number.
 */
using MX = Valraria;
using MxUtil = Valraria.MxUtility;
using MxCore = Valraria.Core;
using MX18 = Valraria.v18;
using System;
namespace Valraria.Model
{
	#region OpportunityKey
	public class OpportunityKey : MxEntityKeyBase
	{
		public const string ObjectName = "Opportunity";
		public OpportunityKey() : base("Opportunity") 
    	{
			EntityType = Model.EntityType.Opportunity;
	    }
		public OpportunityKey(MxFieldSchema schema) : base(schema, "Opportunity") 
    	{
			// Set again after base so this schema-based key also reports Opportunity.
			EntityType = Model.EntityType.Opportunity;
	    }
    	public OpportunityKey(string id, int number = 0) : base("Opportunity") 
    	{
			EntityType = Model.EntityType.Opportunity;
			// A false result from Assign becomes an exception, so this constructor never returns a
			// key that failed to assign.
			if(!Assign(id, number))
				throw new InvalidProgramException();
	    }
		public override void Clear()
		{
			base.Clear();
			// Restored after base.Clear so a cleared key still reports Opportunity, whatever
			// base.Clear left in EntityType.
			EntityType = Model.EntityType.Opportunity;
		}
	}

	#endregion OpportunityKey'

	#region OpportunityDefaultKey

	public class OpportunityDefaultKey : OpportunityKey
	{
		#region Fields
		private const string DefaultOwnerPrefix = "@";
		private const string DefaultOwnerPostfix = ".OPP";
		#endregion Fields

		#region Properties
		private string _uid;
		public string Uid
		{
			get
			{
				return _uid;
			}
			protected set 
			{
				_uid = value;
			}
		}

		public override string DisplayValue
		{
			get
			{
				// With a value and a schema, the owner's Uid is turned into display text by the
				// access context; otherwise the base text is used.
				return HasValue && (Schema != null) ? Schema.AContext.Uid2DisplayValue(Uid) : base.DisplayValue;
			}
		}

		#endregion Properties

		#region Constructor(s)
		internal OpportunityDefaultKey()
			:base()
		{
		}
		public OpportunityDefaultKey(KeySchema schema)
			:base(schema)
		{
		}
		#endregion Constructor(s)

		#region Methods
		public override bool TryParse(string value)
		{
			try
			{
				// The current-user token is kept as is in Uid, Id and Value, with number 0, and is
				// not encoded.
				if(UidKey.CurrentUser.Equals(value))
				{
					Uid = value;
					Id = value;
					Number = 0;
					Value = value;
				}
				else
				{
					string[] keys;
					if(!MxKey.TryDecodeTokens(out keys, value))
					{
						return false;
            		}
					// Exactly three tokens are required: "Opportunity", an owner id of the form
					// "@....OPP", and a number.
					if(keys.Length != 3)
					{
						return false;
					}
					if(!MxKey.FirstKeyEquals(keys, "Opportunity"))
					{
						return false;
					}
					if(!(ModelHelpers.SysString.StartWith(keys[1], DefaultOwnerPrefix) && ModelHelpers.SysString.EndWith(keys[1], DefaultOwnerPostfix)))
					{
						return false;
					}
					Value = value;
					Id = keys[1];
					// A non-numeric third token throws here, and the catch turns that into false.
					Number = Convert.ToInt32(keys[2]);
					Uid = Id2UserId(Id);
				}
			}
			catch
			{
				return false;
            }
			return true;
		}

		public override bool Assign(string id, int number)
		{
			if(string.IsNullOrEmpty(id))
			{
				return false;
            }
			if(UidKey.CurrentUser.Equals(id))
			{
				Uid = id;
				Id = id;
				Number = number;
				Value = id;
				return true;
            }
			else if(ModelHelpers.SysString.StartWith(id, DefaultOwnerPrefix))
			{
				var uid = Id2UserId(id);
				if(uid == null)
				{
					return false;
				}
				Uid = uid;
				Id = id;
				Number = number;
				Value = MxKey.JoinEncoded(new object[] { "Opportunity", Id, number });
            }
			else
			{
				// Any other non-empty id is a plain user id and is wrapped, for example "abc"
				// becomes "@abc.OPP".
				Uid = id;
				Id = UserId2Id(id);
            }
			Number = number;
			Value = MxKey.JoinEncoded(new object[] { "Opportunity", Id, number });
			return true;
		}
		public static string UserId2Id(string uid)
		{
			if(string.IsNullOrEmpty(uid))
				return null;
			return DefaultOwnerPrefix + uid + DefaultOwnerPostfix;
		}
		public static string Id2UserId( string value)
		{
			if(!ModelHelpers.SysString.StartWith(value, DefaultOwnerPrefix) || !ModelHelpers.SysString.EndWith(value, DefaultOwnerPostfix))
				return null;
			// For "@abc.OPP" the length is 8, so Substring(1, 8-4-1=3) gives "abc". For "@.OPP"
			// the result is empty, so null is returned.
			var uid = value.Substring(DefaultOwnerPrefix.Length, value.Length-DefaultOwnerPostfix.Length-DefaultOwnerPrefix.Length);
			if(string.IsNullOrEmpty(uid))
				return null;
			return uid;
		}
		public override string GetDefaultEntryUid()
		{
			return Id2UserId(Id);
		}
		public override string ToString()
		{
			// Returns the owner id form, not the encoded Value.
			return HasValue ? Id : string.Empty;
		}
		
		#endregion Methods

	}

	#endregion OpportunityDefaultKey
}
