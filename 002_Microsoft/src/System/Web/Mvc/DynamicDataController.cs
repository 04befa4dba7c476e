/*
 * Serves list, show, new, create, edit, update and destroy actions for the LINQ to SQL table of
 * entity type T, whose meta table the constructor resolves once. Reads start from the overridable
 * ListQuery and ViewQuery and are narrowed by primary-key or foreign-key values from the request.
 * Writes copy request values onto an entity through FillEntityPropertiesFromRequest and gather
 * problems in a lazily created DynamicFormErrorInfo that is also put in TempData. They then submit
 * through DataContext and redirect to an accepted returnPath or to a named action.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.DynamicData;
using System.Linq;
using System.Collections.Specialized;
using System.Data.Linq;
using System.ComponentModel;
using System.Reflection;

namespace System.Web.Mvc {
    public abstract class DynamicDataController<T> : Controller {
        private DynamicMetaTable _metaTable;
        private DynamicViewData<T> _dynamicViewData;
        private DynamicFormErrorInfo _formErrorInfo;

        public DynamicDataController() {
            _metaTable = DynamicDatabase.TheDatabase.GetMetaTable(typeof(T));
        }

        [ControllerAction]
        public virtual void Index() {
            InvokeAction("list");
        }

        [ControllerAction]
        public virtual void List(string sort) {
            IQueryable<T> query = ListQuery;

            // Each query-string key that names a foreign-key column narrows the query with that
            // key's value; keys naming no column, or a plain column, are skipped.
            foreach (string key in Request.QueryString) {
                var column = MetaTable.TryFindColumn(key) as DynamicMetaForeignKeyMember;
                if (column == null) continue;
                query = DynamicMvcUtil.ApplyForeignKeyWhereClause<T>(MetaTable, column, query, Request.QueryString[key]);
            }

            if (!String.IsNullOrEmpty(sort)) {
                query = DynamicMvcUtil.ApplyOrderByClause<T>(query, sort);
            }

            DynamicViewData.Data = query;

            RenderView("list");
        }

        [ControllerAction]
        public virtual void Show(string id) {
            DynamicViewData.Data = GetItemQuery(id);

            RenderView("show");
        }

        [ControllerAction]
        public virtual void New() {
            EnsureDynamicViewData();

            RenderView("new");
        }

        [ControllerAction]
        public virtual void Create() {
            // Only a post that includes a non-empty formSubmit field creates anything; otherwise
            // the action just redirects to the list.
            if (!String.IsNullOrEmpty(Request.Form["formSubmit"])) {
                // Query-string values are applied before posted fields, so a form field with the
                // same name is set last and wins.
                object dataObject = Activator.CreateInstance(MetaTable.EntityType);

                // Fill in any mapping (e.g. for FK columns) present in the querystring
                FillEntityPropertiesFromRequest(dataObject, Request.QueryString);

                // Fill the form values
                if (!FillEntityPropertiesFromForm(dataObject)) {
                    RedirectToActionOrReturnPath("new");
                }

                ITable tableDC = (ITable)MetaTable.DataContextProperty.GetValue(DataContext, null);
                tableDC.InsertOnSubmit(dataObject);
                SubmitChanges("new");

                TempData.SetStatusMessage("The item was successfully created!");
            }

            RedirectToActionOrReturnPath("list");
        }

        [ControllerAction]
        public virtual void Edit(string id) {
            EnsureDynamicViewData();

            DynamicViewData.Data = GetItemQuery(id);

            RenderView("edit");
        }

        [ControllerAction]
        public virtual void Update(string id) {
            if (!String.IsNullOrEmpty(Request.Form["formSubmit"])) {
                var dataObject = GetItem(id);
                DynamicSecurityUtility.EnsureWriteAccess(dataObject);
                if (!FillEntityPropertiesFromForm(dataObject)) {
                    RedirectToActionWithID("edit", id);
                }
                SubmitChanges("edit");

                TempData.SetStatusMessage("The update was successful!");
            }

            RedirectToActionWithID("show", id);
        }

        [ControllerAction]
        public virtual void Destroy(string id) {
            object dataObject = GetItem(id);
            DynamicSecurityUtility.EnsureWriteAccess(dataObject);

            ITable tableDC = (ITable)MetaTable.DataContextProperty.GetValue(DataContext, null);
            tableDC.DeleteOnSubmit(dataObject);
            // This calls DataContext.SubmitChanges directly, so a failure here propagates instead
            // of becoming an entity error as it does in the private SubmitChanges.
            DataContext.SubmitChanges();

            TempData.SetStatusMessage("The item was successfully deleted!");

            RedirectToActionOrReturnPath("list");
        }

        protected void RedirectToActionOrReturnPath(string actionName) {
            string returnPath = Request.QueryString["returnPath"];
            if (!String.IsNullOrEmpty(returnPath) && IsLocalReturnPath(returnPath))
                Response.Redirect(returnPath);
            else
                RedirectToAction(actionName);
        }

        /// <summary>
        /// Refuses paths with control characters or paths starting with //, /\ or \, which browsers
        /// may treat as another host, and anything Uri cannot parse. Relative paths such as
        /// /Products/List pass; absolute ones pass only with an http or https scheme and the
        /// request's own host, compared case-insensitively.
        /// </summary>
        private bool IsLocalReturnPath(string path) {
            foreach (char c in path) {
                if (Char.IsControl(c)) return false;
            }
            if (path.StartsWith("//") || path.StartsWith("/\\") || path.StartsWith("\\"))
                return false;
            Uri uri;
            if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out uri))
                return false;
            if (!uri.IsAbsoluteUri)
                return true;
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && String.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        protected bool FillEntityPropertiesFromForm(object dataObject) {
            return FillEntityPropertiesFromRequest(dataObject, Request.Form);
        }

        /// <summary>
        /// Returns true only while no form error has been recorded on this controller, so errors
        /// from the earlier query-string call in Create also make the form call fail.
        /// </summary>
        protected bool FillEntityPropertiesFromRequest(object dataObject, NameValueCollection parameters) {
            foreach (string key in parameters) {

                var column = MetaTable.TryFindColumn(key);
                if (column == null)
                    continue;

                string value = parameters[key];

                // For example, an empty text box for a column with ConvertEmptyStringToNull
                // becomes null; a required column then gets its RequiredErrorMessage, or a default
                // message, and is skipped.
                if (value == String.Empty && column.ConvertEmptyStringToNull) {
                    value = null;
                }

                if (value == null && column.IsRequired) {
                    string message = column.RequiredErrorMessage;
                    if (String.IsNullOrEmpty(message)) {
                        message = String.Format("The field '{0}' is required", column.Name);
                    }
                    AddFormFieldError(column, message);
                    continue;
                }

                var fkColumn = column as DynamicMetaForeignKeyMember;
                object newValue = null;

                if (fkColumn != null) {
                    // The value is taken as the parent table's primary key, and the single parent
                    // entity it selects, not the key string, is assigned to the property.
                    IQueryable query = DynamicMvcUtil.ApplyPrimaryKeyWhereClause(fkColumn.ParentMetaTable, fkColumn.ParentMetaTable.GetQuery(DataContext), value);
                    newValue = query.SingleUntyped();
                }
                else if (value != null) {
                    TypeConverter tc = TypeDescriptor.GetConverter(column.Type);
                    try {
                        // Other columns convert through the TypeConverter for the column type, so
                        // "42" becomes the int 42; a failure records the exception message and
                        // skips the field.
                        newValue = tc.ConvertFromString(value);
                    }
                    catch (Exception e) {
                        AddFormFieldError(column, e.Message);
                        continue;
                    }
                }

                if (value != null) {
                    // For example, 150 checked against a range of 1 to 100 records "Must be
                    // between 1 and 100" and leaves the property unset.
                    RangeAttribute range = (RangeAttribute)column.GetMetaDataAttribute(typeof(RangeAttribute));
                    if (range != null) {
                        if (Convert.ToDouble(newValue) < (int)range.Minimum || Convert.ToDouble(newValue) > (int)range.Maximum) {
                            AddFormFieldError(column, String.Format("Must be between {0} and {1}", range.Minimum, range.Maximum));
                            continue;
                        }
                    }
                }

                try {
                    // Setter exceptions arrive wrapped in TargetInvocationException, so the inner
                    // exception's message is what gets reported.
                    column.MemberPropertyInfo.SetValue(dataObject, newValue, null);
                }
                catch (TargetInvocationException e) {
                    AddFormFieldError(column, e.InnerException.Message);
                }
            }

            return _formErrorInfo == null;
        }

        /// <summary>
        /// Any submit failure becomes an entity-level error and redirects to nextAction, which,
        /// together with TempData, lets that page show the message.
        /// </summary>
        private void SubmitChanges(string nextAction) {
            try {
                DataContext.SubmitChanges();
            }
            catch (Exception e) {
                AddEntityError(e.Message);
                RedirectToActionOrReturnPath(nextAction);
            }
        }

        private void AddFormFieldError(DynamicMetaMember member, string message) {
            EnsureFormErrorInfo();
            // The member is looked up by name in FieldErrors, which holds one entry per posted
            // form key; a name absent from Request.Form makes the dictionary indexer throw
            // KeyNotFoundException.
            _formErrorInfo[member.Name].ErrorMessages.Add(message);
        }

        private void AddEntityError(string message) {
            EnsureFormErrorInfo();
            _formErrorInfo.ErrorMessages.Add(message);
        }

        /// <summary>
        /// Created lazily, so null means no error so far; the same object is stored in TempData,
        /// and later messages are added to it after it is stored.
        /// </summary>
        private void EnsureFormErrorInfo() {
            if (_formErrorInfo == null) {
                _formErrorInfo = new DynamicFormErrorInfo(Request.Form);
                TempData.SetFormErrorInfo(_formErrorInfo);
            }
        }

        /// <summary>
        /// With a null or empty id the unfiltered ViewQuery comes back, so GetItem then succeeds
        /// only if the table holds exactly one row.
        /// </summary>
        protected virtual IQueryable<T> GetItemQuery(string id) {
            var query = ViewQuery;

            // Apply the filter on the primary key(s)
            if (!String.IsNullOrEmpty(id)) {
                query = DynamicMvcUtil.ApplyPrimaryKeyWhereClause<T>(MetaTable, query, id);
            }

            return query;
        }

        protected T GetItem(string id) {
            return GetItemQuery(id).Single();
        }

        protected DynamicViewData<T> DynamicViewData {
            get {
                EnsureDynamicViewData();

                return _dynamicViewData;
            }
        }

        /// <summary>
        /// Creates the view data on first use, bound to this controller and the meta table, so the
        /// view for New gets the meta table even though no Data is set.
        /// </summary>
        private void EnsureDynamicViewData() {
            if (_dynamicViewData == null) {
                _dynamicViewData = new DynamicViewData<T>(this);
                _dynamicViewData.MetaTable = MetaTable;
            }
        }

        protected virtual IQueryable<T> ListQuery {
            get {
                return (IQueryable<T>)MetaTable.GetQuery(DataContext);
            }
        }

        protected virtual IQueryable<T> ViewQuery {
            get {
                return (IQueryable<T>)MetaTable.GetQuery(DataContext);
            }
        }

        public DataContext DataContext {
            get {
                return HttpContext.GetDataContext();
            }
        }

        protected DynamicMetaTable MetaTable {
            get {
                return _metaTable;
            }
        }

        protected void RedirectToActionWithID(string actionName, string ID) {
            RedirectToAction(new {
                action = actionName,
                ID = ID
            });
        }
    }
}
