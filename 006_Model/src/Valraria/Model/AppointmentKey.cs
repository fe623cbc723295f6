using System;

namespace Valraria.Model
{
    /// <summary>
    /// This key is used to uniquely identify an appointment.
    /// </summary>
    public class AppointmentKey : MxEntityKeyBase
    {
        /// <summary>
        /// Object name of an appointment.
        /// </summary>
        public const string ObjectName = "Appointment";
        /// <summary>
        /// Uid value.
        /// </summary>
        public string Uid { get; protected set; }
        /// <summary>
        /// True if uid is available.
        /// </summary>
        public bool HasUid { get { return !string.IsNullOrEmpty( Uid ); } }

        /// <summary>
        /// Constructor for AppointmentKey type.
        /// </summary>
        public AppointmentKey() : base(ObjectName) { EntityType = EntityType.Appointment; Uid = null; }
        /// <summary>
        /// Constructor for AppointmentKey type.
        /// </summary>
        /// <param name="schema">Field schema used as context for the key.</param>
        public AppointmentKey( MxFieldSchema schema ) : base( schema, ObjectName ) { EntityType = EntityType.Appointment; Uid = null; }
        /// <summary>
        /// See base.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.Appointment;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public override bool Assign( string id, int number )
        {
            // An empty id is rejected before the base assignment runs, so a failed call leaves the
            // key as it was.
            if( string.IsNullOrEmpty( id )) return false;
            if( !base.Assign( id, number )) return false;
            // Assigning without a uid drops any uid left over from before, so the encoded value
            // has three tokens: key type, id and number.
            Uid = null;
            Value = MxKey.JoinEncoded( new object[]{ keyType, id, number } );
            return true;
        }
        /// <summary>
        /// Assigns the key together with a uid.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="no"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool Assign( string id, int no, string uid )
        {
            // Both id and uid are required; if either is empty the call returns false and the key
            // is left unchanged.
            if( string.IsNullOrEmpty( id )) return false;
            if( string.IsNullOrEmpty( uid )) return false;
            // The base assignment sets number, which the encoding below reads instead of the
            // parameter no.
            if( !base.Assign( EntityType, id, no )) return false;
            Uid = uid;
            // This encoding has four tokens with the uid last, which TryParse reads back as its
            // four-token case.
            Value = MxKey.JoinEncoded( new object[]{ keyType, id, number.ToString(), uid } );
            return true;
        }

        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override bool TryParse( string value )
        {
            // Any conversion or decoding exception, such as a non-numeric number token, turns into
            // a false result.
            try 
            { 
                string[] data;
                if( !MxKey.TryDecodeTokens( out data, value )) return false;
                // Three tokens mean key type, id and number; four tokens add the uid. Any other
                // count is rejected, and the first token must match this key's type.
                switch( data.Length )
                {
                    case 4 :
                        if( !MxKey.FirstKeyEquals( data, keyType )) return false;
                        Value = value;
                        Id = data[ 1 ];
                        Number = Convert.ToInt32( data[ 2 ] );
                        Uid = data[ 3 ];
                        break;
                    case 3:
                        if( !MxKey.FirstKeyEquals( data, keyType )) return false;
                        Value = value; 
                        Id = data[ 1 ];
                        Number = Convert.ToInt32( data[ 2 ] );
                        // A three-token key clears any earlier uid, so parsing does not carry over
                        // the uid from a previous value.
                        Uid = null; 
                        break;
                    default: return false;
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The uid is appended in brackets only when the key has both a value and a uid.
            if( HasValue && HasUid ) return string.Format("{0}[{1}]", base.ToString(), Uid );
            return base.ToString();
        }
    }
}
