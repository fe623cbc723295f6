/*
 * Renders a field's own partial view with the field as its model, prefixing input names with
 * "Fields[index]" to match what SearchCatalogPromptValuesModelBinder reads back.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using Valraria.Wireless.mvc.Classes.SearchField;

namespace Valraria.Wireless.mvc.Dialogs
{
	[Serializable()]
	public static class SearchFieldExtension
	{
		public static void RenderPartialView(this Valraria.Wireless.mvc.Classes.SearchField.SearchField field, HtmlHelper htmlHelper, int index)
		{
			htmlHelper.RenderPartial(field.ViewName, field, new ViewDataDictionary() { TemplateInfo = new TemplateInfo() { HtmlFieldPrefix = "Fields[" + index + "]" } });
		}
	}
}
