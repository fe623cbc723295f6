/*
 * Converts MxHyperlink values between JSON and objects. Deserialize reuses a supplied hyperlink,
 * or builds one from Schema when set and with the default constructor otherwise, then calls
 * TransformJson; Serialize calls TransformValue. A hyperlink is read either as a display value or
 * as a URL with optional text, from a bare string or from an object with Value, DisplayValue, URL
 * and Text members.
 */
namespace QuaneTec.Client.TJson
{

using global::QuaneTec.Client.Object;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MxHyperlinkTransformer : MxValueTransformer 
{
    //## CONSTRUCTOR
    public MxHyperlinkTransformer(MxHyperlinkSchema sch) : base()
    {
        Schema = sch;
    }

    //## PROPERTIES
    public MxHyperlinkSchema Schema { get; protected set; }

    //## base METHODS

    public override bool Deserialize(string code, JToken from, ref MxObject to)
    {
        MxHyperlink obj;

        if (to != null) {
            if ((obj = to as MxHyperlink) == null) throw new MxException("ERROR: invalid cast MxHyperlinkTransformer::Deserialize");
        }
        else if (Schema != null) {
            to = obj = Schema.CreateObject() as MxHyperlink;
        }
        else to = obj = new MxHyperlink();

        return TransformJson(code, from, ref obj);
    }

    public override bool Serialize(Scope scope, MxObject from, ref Newtonsoft.Json.Linq.JToken to)
    {
        var obj = from as MxHyperlink;
        if (obj == null) throw new MxException("ERROR: invalid cast MxHyperlinkTransformer::Serialize");
        return TransformValue(scope, obj, ref to);
    }

    //## OTHERS
    public bool TransformJson(string code, JToken from, ref MxHyperlink to)
    {
        var result  = true;
        string value   = null;
        string url = null;
        string text = null;

        if (!Json.IsNull(from))
        {
            if (from.Type == JTokenType.Object) foreach (var kp in (JObject)from) {
                // Value and DisplayValue fill the same variable, so when both appear the later
                // member wins; members with other names are ignored.
                if (MX.CaselessSysEqual("Value", kp.Key) || MX.CaselessSysEqual("DisplayValue", kp.Key)) value = Json.ToString(kp.Value);
                else if (MX.CaselessSysEqual("URL", kp.Key)) url = Json.ToString(kp.Value);
                else if (MX.CaselessSysEqual("Text", kp.Key)) text = Json.ToString(kp.Value);
            }
            else if (from.Type == JTokenType.String) 
            {
                // For a bare string the field code decides which part it fills: no code means the
                // display value, and an unknown code fails.
                if (code == null || MX.CaselessSysEqual("Value", code) || MX.CaselessSysEqual("DisplayValue", code)) value = Json.ToString(from);
                else if (MX.CaselessSysEqual("URL", code)) url = Json.ToString(from);
                else if (MX.CaselessSysEqual("Text", code)) text = Json.ToString(from);
                else result = false;
            }
            else result = false;
        }
        // Failure returns before Clear, so the target keeps its old content; a null token reaches
        // Clear and leaves an empty hyperlink.
        if (!result) return false;
        to.Clear();
        // The display value takes priority: when both Value and URL were read, only Value is
        // stored and the URL and text are dropped.
        if (value != null) to.Value = value; 
        else if (url != null) to.Assign(url, text);
        return true;
    }

    public bool TransformValue(Scope scope, MxHyperlink from, ref JToken to)
    {
        var result = true;

        if (from.HasValue) 
        {
            // With a valid scope each requested field is written under the caller's spelling;
            // without one only the display value is emitted as a string.
            if (Scope.IsValid(scope)) 
            {
                var obj = new JObject();
                foreach (var fld in scope.GetScope()) {
                    if (MX.CaselessSysEqual(fld, "Value") || MX.CaselessSysEqual(fld, "DisplayValue")) obj.Add(fld, Json.StringTo(from.Value));
                    else if (MX.CaselessSysEqual(fld, "URL")) obj.Add(fld, Json.StringTo(from.URL));
                    else if (MX.CaselessSysEqual(fld, "Text")) obj.Add(fld, Json.StringTo(from.Text));
                }    
                to = obj;
            }
            else to = Json.StringTo(from.Value);    
        }
        else to = null;
        return result;
    }
}
}
