/*
 * Converts between Newtonsoft JSON tokens and CLR values, and between MxBase objects and JSON
 * text. The readers call JToken.ToObject<T> on the token they are given. The writers wrap a value
 * in a new JValue. The Int32 writers widen to long, so every integer token they make holds a long,
 * the same as Int64To.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public static class Json
    {
        /// <summary>
        /// A missing token (a C# null, as from an absent property) and an explicit JSON null both
        /// count as null.
        /// </summary>
        public static bool IsNull(JToken jt)
        {
            if (jt == null) { return true; }

            return jt.Type == JTokenType.Null;
        }

        public static Scope ToObject<T>(out T o, string json)
            where T : MxBase
        { 
            // The string argument converts implicitly to a JValue, so ToString(JToken) hands the
            // same text back before it is deserialized into T.
            o = JsonConvert.DeserializeObject<T>(ToString(json));
            return null;
        }
        public static bool ObjectTo<T> (out string json, T o)
            where T : MxBase
        {
            // The serialized text goes through the same string-to-JValue round trip as in
            // ToObject.
            json = ToString(JsonConvert.SerializeObject(o));
            return true;
        }

        public static T ToObject<T>(JToken jt)
        {
            return jt.ToObject<T>();
        }

        /// <summary>
        /// If ToObject throws, the assignment never happens, so value keeps what the caller passed
        /// in and false is returned.
        /// </summary>
        public static bool TryToObject<T>(ref T value, JToken jt)
        {
            bool ret = true;

            try
            {
                value = jt.ToObject<T>();
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        public static string ToString(JToken jt)
        {
            return jt.ToObject<string>();
        }

        public static bool TryToString(ref string value, JToken jt)
        {
            value = jt.ToObject<string>();
            return true;
        }

        public static bool ToBoolean(JToken jt)
        {
            return jt.ToObject<bool>();
        }

        public static bool ToBoolean(JToken jt, bool defaultValue)
        {
            // Any token that is not a JSON boolean gives defaultValue without a conversion
            // attempt. For example, the number 1 or the string "true" both return defaultValue.
            if (jt == null) return defaultValue;
            if( jt.Type != JTokenType.Boolean) return defaultValue;

            return jt.ToObject<bool>();
        }

        public static bool TryToBoolean(ref bool value, JToken jt)
        {
            value = jt.ToObject<bool>();
            return true;
        }

        public static int ToInteger(JToken jt)
        {
            return jt.ToObject<int>();
        }

        public static bool TryToInteger(ref int value, JToken jt)
        {
            value = jt.ToObject<int>();
            return true;
        }

        public static int ToInt32(JToken jt)
        {
            return jt.ToObject<int>();
        }

        public static bool TryToInt32(ref int value, JToken jt)
        {
            value = jt.ToObject<int>();
            return true;
        }

        public static long ToInt64(JToken jt)
        {
            return jt.ToObject<long>();
        }

        public static bool TryToInteger(ref long value, JToken jt)
        {
            value = jt.ToObject<long>();
            return true;
        }

        public static double ToNumeric(JToken jt)
        {
            return jt.ToObject<double>();
        }

        public static bool TryToNumeric(ref double value, JToken jt)
        {
            value = jt.ToObject<double>();
            return true;
        }

        /// <summary>
        /// Makes a value JToken out of a CLR value
        /// </summary>
        public static JToken ObjectTo<T>(T v)
        {
            // With an unconstrained T, only JValue's object constructor applies, so the token type
            // is picked from the boxed runtime value.
            return new JValue(v);
        }

        /// <summary>
        /// Makes a value JToken out of a string
        /// </summary>
        public static JToken StringTo(string v)
        {
            return new JValue(v);
        }

        /// <summary>
        /// Makes a value JToken out of a bool
        /// </summary>
        public static JToken BooleanTo(bool v)
        {
            return new JValue(v);
        }

        /// <summary>
        /// Makes a value JToken out of a number
        /// </summary>
        public static JToken IntegerTo(int v)
        {
            // Widened to long so that integer tokens carry the same CLR type as those from
            // Int64To. AddCompatibilityTo relies on Int32To, which does the same.
            return new JValue((long)v);
        }

        /// <summary>
        /// Makes a value JToken out of a number
        /// </summary>
        public static JToken Int32To(int v)
        {
            return new JValue((long)v);
        }

        /// <summary>
        /// Makes a value JToken out of a number
        /// </summary>
        public static JToken Int64To(long v)
        {
            return new JValue(v);
        }
        /// <summary>
        /// Makes a value JToken out of a number
        /// </summary>
        public static JToken NumericTo(double v)
        {
            return new JValue(v);
        }

    }
}
