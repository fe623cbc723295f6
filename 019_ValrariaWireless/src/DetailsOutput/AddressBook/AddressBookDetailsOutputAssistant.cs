using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using RenvaZa;
using Valraria.Data;

namespace Valraria.Wireless.DetailsOutput.AddressBook
{
	/// <summary>
	/// The rows of an address book entry's details as the details pages show them: label and value pairs (empty when
	/// the value is), and the phone, e-mail, web site and address blocks. Title and field rows written with
	/// DisplayTitle/DisplayField go to the given container, or are kept in Output when there is none.
	/// </summary>
	public class AddressBookDetailsOutputAssistant
	{
		// the detail fields (user-defined field types) that hold an entry's e-mail addresses and web site
		private static readonly int[] EmailTypeIds = { 58850, 58852, 58853 };
		private const int WebsiteTypeId = 58851;

		private readonly AbEntry entry;
		private readonly Control container;
		private readonly StrResourceMgr strMgr;

		public AddressBookDetailsOutputAssistant(Page page, DetailFieldAccess detailFieldAccess, AbEntry entry, Control container, StrResourceMgr strMgr)
		{
			this.entry = entry;
			this.container = container;
			this.strMgr = strMgr;
			Output = new ArrayList();
		}

		/// <summary>Whether field rows show their label.</summary>
		public bool DisplayCaption { get; set; }

		/// <summary>The rows written when there is no container: a title as a string, a field as {label, value}.</summary>
		public ArrayList Output { get; private set; }

		public void DisplayTitle(string title)
		{
			Write(title, "<h3>" + HttpUtility.HtmlEncode(title) + "</h3>");
		}

		public void DisplayField(string name, string value)
		{
			ArrayList row = Pair(DisplayCaption ? name : "", value);
			if (container != null)
				container.Controls.Add(new LiteralControl("<p>" + HttpUtility.HtmlEncode(DisplayCaption ? name + ": " : "") + HttpUtility.HtmlEncode(value) + "</p>"));
			else
				Output.Add(row);
		}

		public void DisplayEnd()
		{
			Write(null, "<hr />");
		}

		private void Write(string row, string html)
		{
			if (container != null)
				container.Controls.Add(new LiteralControl(html));
			else if (row != null)
				Output.Add(row);
		}

		/// <summary>{label, value}; empty when the value is.</summary>
		public ArrayList getDisplayField(string label, string value)
		{
			return string.IsNullOrEmpty(value) ? new ArrayList() : Pair(label, value);
		}

		/// <summary>The field's label and its value in the pages' culture; empty when it has no value.</summary>
		public ArrayList getDisplayField(MxField field)
		{
			if (field == null)
				return new ArrayList();
			return getDisplayField(field.FieldLabel, field.ToFriendlyString(MaxData.GetPortalCulture()));
		}

		/// <summary>{label, yes or no}.</summary>
		public ArrayList getDisplayBooleanField(string label, int value)
		{
			return Pair(label, strMgr.GetString(-1, value != 0 ? "GEN_TXT_YES" : "GEN_TXT_NO", true));
		}

		/// <summary>
		/// A block of the entry's details: "Phones" and "Emails" give {description, value} rows, "Website" the web
		/// addresses and "Address" the address as lines (HTML), with <paramref name="addressInfo"/> set to the address
		/// on one line (for a map). Unknown blocks are empty.
		/// </summary>
		public ArrayList getDisplayFieldBlock(string block, UdfDefinitionList udfDefList, ref string addressInfo)
		{
			ArrayList rows = new ArrayList();
			switch (block)
			{
				case "Phones":
					AddPhone(rows, entry.Phone1, entry.Phone1Extension, entry.Phone1Description);
					AddPhone(rows, entry.Phone2, entry.Phone2Extension, entry.Phone2Description);
					AddPhone(rows, entry.Phone3, entry.Phone3Extension, entry.Phone3Description);
					AddPhone(rows, entry.Phone4, entry.Phone4Extension, entry.Phone4Description);
					break;
				case "Emails":
					MxString[] descriptions = { entry.EmailAddress1Description, entry.EmailAddress2Description, entry.EmailAddress3Description };
					for (int i = 0; i < EmailTypeIds.Length; i++)
					{
						string address = DetailValue(udfDefList, EmailTypeIds[i]);
						if (i == 0 && address.Length == 0)
							address = entry.EmailAddress1.Value;
						if (!string.IsNullOrEmpty(address))
							rows.Add(Pair(descriptions[i].Value, address));
					}
					break;
				case "Website":
					string website = DetailValue(udfDefList, WebsiteTypeId);
					if (website.Length > 0)
						rows.Add(website);
					break;
				case "Address":
					Address a = entry.CurrentAddress;
					if (a == null)
						break;
					string[] lines = { a.AddressLine1.Value, a.AddressLine2.Value, Join(" ", a.City.Value, a.StateProvince.Value, a.ZipCode.Value), a.Country.Value };
					string html = "";
					string oneLine = "";
					foreach (string line in lines)
						if (!string.IsNullOrEmpty(line) && line.Trim().Length > 0)
						{
							html += (html.Length > 0 ? "<br>" : "") + HttpUtility.HtmlEncode(line.Trim());
							oneLine += (oneLine.Length > 0 ? ", " : "") + line.Trim();
						}
					if (html.Length > 0)
					{
						rows.Add(html);
						addressInfo = oneLine;
					}
					break;
			}
			return rows;
		}

		private static void AddPhone(ArrayList rows, MxString number, MxString extension, MxString description)
		{
			if (number == null || string.IsNullOrEmpty(number.Value))
				return;
			string value = number.Value;
			if (extension != null && !string.IsNullOrEmpty(extension.Value))
				value += " x" + extension.Value;
			rows.Add(Pair(description == null ? "" : description.Value, value));
		}

		private static string DetailValue(UdfDefinitionList list, int typeId)
		{
			MyUdf udf = UdfManager.GetMyUdfByID(list, typeId);
			return udf == null ? "" : udf.DisplayValue;
		}

		private static string Join(string separator, params string[] parts)
		{
			string result = "";
			foreach (string part in parts)
				if (!string.IsNullOrEmpty(part))
					result += (result.Length > 0 ? separator : "") + part;
			return result;
		}

		private static ArrayList Pair(string label, string value)
		{
			ArrayList pair = new ArrayList();
			pair.Add(label ?? "");
			pair.Add(value ?? "");
			return pair;
		}
	}
}
