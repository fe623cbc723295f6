/*
 * Holds the view model for a dialog that prompts for the search field values of a search catalog,
 * together with a binder that rebuilds its mixed-type Fields list from the posted form and a
 * helper that renders one field. The binder reads a comma-separated SearchFieldIndex list and
 * looks up the posted FieldType for each index. It creates that SearchField subtype and lets
 * DefaultModelBinder fill it under the "Fields[index]" prefix. RenderPartialView uses the same
 * prefix when rendering, so the posted names line up with the indexes.
 */
using System;
using System.Collections.Generic;
using Valraria.Wireless.mvc.Classes.SearchField;
using System.Web.Script.Serialization;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web;

namespace Valraria.Wireless.mvc.Dialogs
{
    [Serializable()]
    [ModelBinder(typeof(SearchCatalogPromptValuesModelBinder))]
    public class SearchCatalogPromptValuesModel
    {
        // Post Only
        public string SearchCatalogDisplayName { get; set; }
        public string SpecifyValuesString { get; set; }
        public string Header { get; set; }

        public string SpecifyValuesForSavedSearchString { get; set; }

        // Page Control
        public List<SearchField> Fields { get; set; }

        // Associated Search Catalog Control
        public string OwnerType { get; set; }
        public string SearchCatalogKey { get; set; }
        public string Module { get; set; }
        public string MatchAllString { get; set; }

        public string LabelSearch { get; set; }
        public string LabelCancel { get; set; }
        public string FromAllCategories { get; set; }
        
        public string StrBackUrl { get; set; }
        public string StrResultUrl { get; set; }

        public string MVCDatePickerShortDayNames { get; set; }
        public string MVCDatePickerFullDayName { get; set; }
        public string MVCDatePickerFullMonthName { get; set; }
        public string MVCDatePickerheaderFormat { get; set; }
        public string MVCDatePickerFirstDayOfWeek { get; set; }
    }
    
    [Serializable()]
    public class SearchCatalogPromptValuesModelBinder : DefaultModelBinder
    {
        /// <summary>
        /// Only OwnerType, SearchCatalogKey, Module and Fields are set here; the other properties
        /// stay null on a bound model.
        /// </summary>
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string strFilterginIndex = "", strposition;

            if (bindingContext.ValueProvider.GetValue("SearchFieldIndex") != null)
            {
                strFilterginIndex = bindingContext.ValueProvider.GetValue("SearchFieldIndex").AttemptedValue;
            }

            // For example, "3,0,,1" gives "3", "0" and "1"; a missing key leaves an empty string,
            // which gives no fields.
            string[] arraySearchIndex = strFilterginIndex.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            SearchCatalogPromptValuesModel model = new SearchCatalogPromptValuesModel();
            // Initiate Associated SearchCatalog
            model.OwnerType = controllerContext.HttpContext.Request.Form["OwnerType"];
            model.SearchCatalogKey = controllerContext.HttpContext.Request.Form["SearchCatalogKey"];
            model.Module = controllerContext.HttpContext.Request.Form["Module"];

            // Initiate Search Field List
            model.Fields = new List<SearchField>();
            
            foreach (var index in arraySearchIndex)
            {
                //Get Fields
                string typeName = GetSearchFieldType(bindingContext, index);
                strposition = "Fields[" + index + "]";

                if (typeName != null)
                {
                    // Type.GetType returns null for a name it cannot resolve; null, abstract and
                    // non-SearchField types cause the index to be skipped.
                    Type searchFieldType = Type.GetType(typeName);
                    if (searchFieldType == null || searchFieldType.IsAbstract || !typeof(SearchField).IsAssignableFrom(searchFieldType))
                    {
                        continue;
                    }
                    // create an instance of the search field
                    object targetTypeInstance = Activator.CreateInstance(searchFieldType);

                    // Metadata built for the concrete type lets the base binder fill subclass
                    // properties. The variable is replaced, but later iterations still see the
                    // same value provider, model state and fallback flag.
                    bindingContext = new ModelBindingContext()
                    {
                        ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => targetTypeInstance, searchFieldType),
                        ModelState = bindingContext.ModelState,
                        FallbackToEmptyPrefix = bindingContext.FallbackToEmptyPrefix,
                        ModelName = bindingContext.FallbackToEmptyPrefix ? strposition : bindingContext.ModelName,
                        ValueProvider = bindingContext.ValueProvider
                    };

                    object boundField = base.BindModel(controllerContext, bindingContext);

                    if (boundField != null)
                    {
                        var field = (SearchField)boundField;
                        model.Fields.Add(field);
                    }
                }
            }            
            
            return model;
        }

        /// <summary>
        /// Tries "Fields[index].FieldType" first, then the bare "FieldType" when empty-prefix
        /// fallback is allowed; it returns null when neither exists.
        /// </summary>
        private string GetSearchFieldType(ModelBindingContext bindingContext, string index)
        {
            var val = bindingContext.ValueProvider.GetValue("Fields[" + index + "].FieldType");
            if (val == null && bindingContext.FallbackToEmptyPrefix)
            {
                val = bindingContext.ValueProvider.GetValue("FieldType");
            }
            if (val != null)   // The FieldType will not be available when running in unit test context
            {
                return val.AttemptedValue;
            }
            return null;
        }
    }

    [Serializable()]
    public static class SearchCatalogPromptForValuesHelper
    {
        /// <summary>
        /// The expression must point at a SearchField, which then renders itself under the
        /// "Fields[index]" prefix.
        /// </summary>
        public static void DisplayValueSet<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, int index)
        {
            ModelMetadata metadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            SearchField field = metadata.Model as SearchField;
            field.RenderPartialView(htmlHelper, index);
        }
    }
}
