using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Valraria.Web
{
    /// <summary>A JSON object built attribute by attribute, for page methods that return JSON text.</summary>
    public class jsonObject
    {
        internal readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();

        public void AddAttribute(string name, object value)
        {
            Attributes[name] = value;
        }

        public override string ToString()
        {
            return new JavaScriptSerializer().Serialize(Attributes);
        }
    }

    /// <summary>A JSON array of <see cref="jsonObject"/>s.</summary>
    public class jsonArray
    {
        private readonly List<Dictionary<string, object>> objects = new List<Dictionary<string, object>>();

        public void AddObject(jsonObject o)
        {
            objects.Add(o.Attributes);
        }

        public override string ToString()
        {
            return new JavaScriptSerializer().Serialize(objects);
        }
    }
}
