/*
 * Holds two phone names, OutlookPhoneName and ValrariaPhoneName, as one mapping entry.
 */
using System.Web;
using System.Web.UI;
using Newtonsoft.Json.Linq;

namespace BrivoRia
{
	public class MaxPhoneMapEntry
	{
        public string OutlookPhoneName { get; set; }
        public string ValrariaPhoneName { get; set; }
    }
}
