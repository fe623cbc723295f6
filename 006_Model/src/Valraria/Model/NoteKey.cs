/*
 * Note keys pair an integer Id with a Value token that encodes "Note:" and that id.
 */
using System;
using System.Data.Common;

namespace Valraria.Model
{
	public class NoteKey : MxInt32KeyBase
	{
		protected const string ObjectType = "Note";
		
		public NoteKey(KeySchema schema) : base(schema, EntityType.Note)
		{
		}
		
		public NoteKey() : base(EntityType.Note)
		{
		}
		
		public void Assign(NoteKey key)
		{
			Value = key.Value;
			Id = key.Id;
		}
		
		public override void Assign(int recordId)
		{
			if(recordId > 0)
				Value = MxKey.EncodeUrlSafeBase64(ObjectType + ":" + recordId);
			else
				Clear();
			// Id is stored even when zero or negative, though Value is cleared then.
			Id = recordId;		
		}

	    public override bool TryParse(string key)
	    {
	        try
		    {
		        // Accepts only a token that decodes to exactly two parts, the first "Note" and the
		        // second a nonzero integer; a non-numeric part throws and is caught as false.
		        if(!MxKey.TryDecodeTokens(out var split, key))
		           return false;
	            
		        int l = split.Length;
		        if(l != 2)
		            return false;
		        if(!MxKey.FirstKeyEquals(split, ObjectType))
		            return false;

                int id = Convert.ToInt32( split[1] );
		        if( id == 0 )
	                return false;
	            
		        Id = id;
	            Value = key;
		    }
		    catch (Exception)
		    {
		        return false;
		    }
			return true;
	    }
	}
}
