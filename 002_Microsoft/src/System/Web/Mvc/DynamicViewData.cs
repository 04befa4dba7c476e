/*
 * Per-view state object that a controller creates and a view page later picks up to render generic
 * record pages. The constructor stores the instance in the controller's ViewData under a fixed
 * slot. The view page then calls GetDynamicViewData, which fetches the instance back, binds it to
 * the page and pulls any form error info left in TempData. Every member that touches the page,
 * including the writer, the data context, the URL builders and the Render methods, needs that
 * binding first and fails on a null page otherwise. Rendering loads a field template user control
 * for each field and writes it straight to the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.DynamicData;
using System.Web.UI;
using System.ComponentModel;
using System.Web;
using System.Data.Linq.Mapping;
using System.Reflection;

namespace System.Web.Mvc
{
    /// <summary>
    /// Represents dynamically typed contents of the ViewData (in other words, anything which is not specific to
    /// a given type).
    /// 
    /// Should be used only by the DynamicData framework.
    /// 
    /// @deprecated Use DynamicViewData&lt;T&gt;
    /// </summary>
    public abstract class DynamicViewData
    {
        /// <summary>
        /// Key shared by the constructor, which writes the instance, and by GetDynamicViewData here
        /// and in the generic subclass, which read it.
        /// </summary>
        internal const string ViewDataSlot = "__DynamicViewData";

        ViewPage _viewPage;
        HtmlTextWriter _writer;
        DynamicFormErrorInfo _formErrorInfo;

        /// <summary>
        /// Called by the generated view page, to get a DynamicViewData instance, typed according the the view page's models.
        /// </summary>
        public static DynamicViewData GetDynamicViewData(ViewPage viewPage)
        {
            // Throws if the slot is empty or holds some other type, so the controller must have
            // constructed a DynamicViewData before the view renders.
            DynamicViewData dynamicViewData = (DynamicViewData)viewPage.ViewData[ViewDataSlot];

            // We can't set the ViewPage in the constructor, since we need to wait until it is set.
            dynamicViewData.SetViewPage(viewPage);

            return dynamicViewData;
        }

        /// <summary>
        /// Creates a new instance of DynamicViewData.
        /// </summary>
        protected DynamicViewData(Controller controller)
        {
            // Registering here means that constructing the object is enough to make it reachable
            // from the view.
            controller.ViewData[ViewDataSlot] = this;
        }

        /// <summary>
        /// Sets the ViewPage associated with this data.
        /// </summary>
        internal void SetViewPage(ViewPage viewPage)
        {
            _viewPage = viewPage;
            // Form error info is read once, at binding; later changes to TempData are not seen
            // through FormErrorInfo.
            _formErrorInfo = _viewPage.ViewContext.TempData.GetFormErrorInfo();
        }

        /// <summary>
        /// Gets an HtmlTextWriter for writing to the view's output stream.
        /// </summary>
        HtmlTextWriter Writer
        {
            get
            {
                // Created once and reused, so every field rendered in one view writes through the
                // same writer around the response output.
                if (_writer == null)
                {
                    _writer = new HtmlTextWriter(_viewPage.Response.Output);
                }

                return _writer;
            }
        }

        /// <summary>
        /// Gets the data context associated with the ViewPage.
        /// </summary>
        public System.Data.Linq.DataContext DataContext
        {
            get
            {
                // Goes through the per-request cache, so this is the same context the controller
                // used during this request.
                return _viewPage.ViewContext.HttpContext.GetDataContext();
            }
        }

        public DynamicMetaTable MetaTable { get; set; }

        public IQueryable Data { get; set; }

        public object DataItem
        {
            get
            {
                // Reads only the first row of Data; the typed subclass hides this with a version
                // that requires exactly one row.
                return this.Data.SingleUntyped();
            }
        }

        /// <summary>
        /// Returns the metatable's metamembers that should be displayed in auto mode.
        /// </summary>
        public IEnumerable<DynamicMetaMember> DisplayMetaMembers
        {
            get
            {
                foreach (DynamicMetaMember metaMember in this.MetaTable.MetaMembers)
                {
                    if (!metaMember.ShouldBeDisplayedInAutoMode)
                        continue;
                    yield return metaMember;
                }
            }
        }

        /// <summary>
        /// Returns the metatable's metamembers that should be displayed in auto mode, and are of a type
        /// that can fit on a single line (currently left filtered out IsLongString).
        /// </summary>
        public IEnumerable<DynamicMetaMember> DisplayShortMetaMembers
        {
            get
            {
                foreach (DynamicMetaMember metaMember in this.MetaTable.MetaMembers)
                {
                    if (!metaMember.ShouldBeDisplayedInAutoMode)
                        continue;
                    // Long strings are dropped so that each remaining value fits on one line, as
                    // in a grid row.
                    if (metaMember.IsLongString)
                        continue;
                    yield return metaMember;
                }
            }
        }

        /// <summary>
        /// Gets the form error info, which contains the exception message and the list of field errors (if any)
        /// we want to display next to the form (after a validation error).
        /// </summary>
        public DynamicFormErrorInfo FormErrorInfo
        {
            get
            {
                return _formErrorInfo;
            }
        }

        #region URL making
        /// <summary>
        /// Makes a URL to perform a action on a entity of the given type (rather than the default action's controller)
        /// </summary>
        /// <param name="action">The name of the action (List, or Details, or Edit, or Insert).</param>
        string MakeActionUrl(string controller, string action, string id)
        {
            object values;
            // When no controller is given, only action and id are passed and the URL helper is
            // left to supply the controller.
            if (!string.IsNullOrEmpty(controller))
                values = new { controller = controller, action = action, id = id };
            else
                values = new { action = action, id = id };
            return _viewPage.Url.Action(values);
        }

        /// <summary>
        /// Makes a URL to perform a action on the given entity instance.
        /// </summary>
        /// <param name="action">The name of the action (List, or Details, or Edit, or Insert).</param>
        /// <param name="includeReturnPath">
        /// True to add a String query string parameter named returnPath that indicates the URL of the current page.
        /// </param>
        public string MakeUrl(string action, object entityInstance, bool includeReturnPath)
        {
            Type tableType = entityInstance.GetType();
            DynamicMetaTable metaTable = DynamicDatabase.TheDatabase.GetMetaTable(tableType);

            // Only the first identity member forms the id, so for a composite key the other key
            // parts are left out of the URL.
            DynamicMetaMember keyMetaMember = metaTable.IdentityMetaMembers[0];

            object keyValue = DataBinder.GetPropertyValue(entityInstance, keyMetaMember.Name);

            // A null key value throws here; otherwise, for a Product entity with key 5 and action
            // Edit, the id is "5" and the controller is "Product", taken from the entity type's
            // name.
            string keyValueString = keyValue.ToString();

            string url = MakeActionUrl(tableType.Name, action, keyValueString);

            if (includeReturnPath)
                url += "?returnPath=" + HttpUtility.UrlEncode(_viewPage.Request.Path);

            return url;
        }

        /// <summary>
        /// Makes a URL to perform a action on the given entity instance, without a returnPath parameter.
        /// </summary>
        /// <seealso cref="MakeUrl(string action, object entityInstance, bool includeReturnPath)"/> for details.
        public string MakeUrl(string action, object entityInstance)
        {
            return MakeUrl(action, entityInstance, false);
        }

        /// <summary>
        /// Makes a URL back to this view.  The values from the route and querystring are in the anonymously
        /// typed object (pass null to use the existing route and querystring untouched).  The
        /// values from the query string (usually given by values are converted back into strings
        /// (via DynamicMvcUtil.GetEntityKeyString if they are entities).
        /// </summary>
        public string MakeUrl(string actionName, string controllerName, object values)
        {
            // The query string is built by hand from the properties of values, so values new {
            // page = 2 } gives the action URL followed by ?page=2&returnPath= and the current
            // path.
            string url = _viewPage.Url.Action(actionName, controllerName);
            bool first = true;
            foreach (PropertyValue p in GetProperties(values))
            {
                // A null value is left out of the query string.
                if (p.Value == null)
                    continue;

                // Add a ? before the first one, or & before the rest
                if (first)
                {
                    url += "?";
                    first = false;
                }
                else
                    url += "&";

                // Add the property name
                url += p.Name;

                url += "=";

                // Add the property value, calling GetEntityKey instead of ToString if possible (happens if the
                // value is an entity).
                string strValue = DynamicMvcUtil.GetEntityKeyString(p.Value);
                // A null from GetEntityKeyString means the value is not handled as an entity, so
                // its ToString is used; either way the text is URL-encoded.
                if (strValue == null)
                    strValue = p.Value.ToString();
                url += HttpUtility.UrlEncode(strValue);
            }

            // Set a returnPath parameter to the current URL, combining the context of the current
            // page with any changes selected as if the user navigated to the details page.
            url += first ? "?" : "&";
            url = url + "returnPath=" + HttpUtility.UrlEncode(_viewPage.Request.Path);
            return url;
        }

        /// <summary>
        /// Holds a property name/value pair.
        /// </summary>
        private sealed class PropertyValue
        {
            /// <summary>
            /// The proper name.
            /// </summary>
            public string Name;

            /// <summary>
            /// The property value.
            /// </summary>
            public object Value;
        }

        /// <summary>
        /// Gets the property values of an object.
        /// </summary>
        private static IEnumerable<PropertyValue> GetProperties(object o)
        {
            // Null yields an empty sequence rather than throwing, which is how MakeUrl accepts
            // null values.
            if (o != null)
            {
                // TypeDescriptor exposes the public properties of anonymous types, so new { id = 3
                // } yields one pair, id and 3.
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(o))
                {
                    object value = descriptor.GetValue(o);
                    yield return new PropertyValue
                    {
                        Name = descriptor.Name,
                        Value = value
                    };
                }
            }
        }
        #endregion

        #region RenderXYZ
        /// <summary>
        /// Actually renders the field.
        /// </summary>
        void RenderField(object entityInstance, Type entityType, string fieldName, DynamicTemplateMode templateMode)
        {
            DynamicMetaTable metaTable = DynamicDatabase.TheDatabase.GetMetaTable(entityType);
            // FindColumn is called directly, so an unknown field name is not turned into null the
            // way TryFindColumn does it.
            DynamicMetaMember metaMember = metaTable.FindColumn(fieldName);

            string fieldTemplatePath = FieldTemplateManager.GetFieldTemplatePath(null, metaMember, templateMode);
            // When no template exists for this member and mode, the field is skipped and nothing
            // is written.
            if (fieldTemplatePath == null)
                return;

            // The loaded control must derive from MvcFieldTemplateUserControlBase, or the cast
            // throws.
            MvcFieldTemplateUserControlBase fieldTemplate = (MvcFieldTemplateUserControlBase)_viewPage.LoadControl(fieldTemplatePath);
            fieldTemplate.DynamicViewData = this;
            fieldTemplate.MetaMember = metaMember;
            fieldTemplate.EntityInstance = entityInstance;
            // The template is given this object, the member and the instance, then renders at once
            // into the shared writer, so output order follows the order of calls.
            fieldTemplate.RenderControl(Writer);
        }

        /// <summary>
        /// Renders the given property expression, which must be that on an object that can be inferred in the lambda,
        /// for example Product.Name or Category.Description.
        /// 
        /// This should only be used with the new, typed ViewData.  Support for it is here, as it is unclear whether
        /// systems should store data like Data and MetaTable in DynamicViewData or DynamicViewData&lt;T&gt;, and I'd
        /// like to be able to support multiple sorts of DynamicViewData.
        /// 
        /// While this is very convenient semantically, it is inefficient: Don't use it if you're going to use the
        /// same property more than once!  (This isn't as bad as it sounds, as the generally mode to render an object
        /// would be use the automatic mode, which is efficient.)
        /// </summary>
        public void Render(System.Linq.Expressions.Expression<Property> property)
        {
            // The lambda body must be a member access; any other body, such as the conversion the
            // compiler adds around a value-type property so that it returns object, fails this
            // cast.
            System.Linq.Expressions.MemberExpression memberExpr = (System.Linq.Expressions.MemberExpression)property.Body;
            // The expression to the left of the member (for () => product.Name, the product) is
            // wrapped in its own lambda and compiled to get the owning object; this compile runs
            // on every call.
            System.Linq.Expressions.Expression<Func<object>> newExpr = System.Linq.Expressions.Expression.Lambda<Func<object>>(memberExpr.Expression);
            object entityInstance = newExpr.Compile()();

            Render(entityInstance, memberExpr.Member.Name);
        }

        public delegate object Property();

        /// <summary>
        /// Renders the given property using the default view template.
        /// 
        /// This is usually invoked by the web page or the automatic renderer.  Other code should not invoke this.
        /// </summary>
        public void Render(object entityInstance, string fieldName)
        {
            // The entity's runtime type selects the metatable, so entityInstance must not be null;
            // RenderInsert takes the type explicitly and passes no instance.
            RenderField(entityInstance, entityInstance.GetType(), fieldName, DynamicTemplateMode.ReadOnly);
        }

        /// <summary>
        /// Renders the given property using the Edit view (this is a web control that can be used to edit something).
        /// </summary>
        public void RenderEdit(object entityInstance, string fieldName)
        {
            RenderField(entityInstance, entityInstance.GetType(), fieldName, DynamicTemplateMode.Edit);
        }

        /// <summary>
        /// Renders the given property using the Insert view (this is a web control that can be used to edit something to create a new instnce)
        /// </summary>
        public void RenderInsert(Type entityType, string fieldName)
        {
            // No instance exists yet, so the template receives null as EntityInstance and has to
            // work from the member alone.
            RenderField(null, entityType, fieldName, DynamicTemplateMode.Insert);
        }
        #endregion
    }
}
