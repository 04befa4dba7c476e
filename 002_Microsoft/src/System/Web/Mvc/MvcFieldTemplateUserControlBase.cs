/*
 * Base class for user controls that render one member of one entity. The caller sets MetaMember,
 * EntityInstance and DynamicViewData before rendering. The value is read by name through
 * DataBinder and formatted for display with HTML encoding. For editing, the control prefers the
 * text posted last time when a form error was recorded for the field. It also builds links to the
 * related parent's show page and to the child table's list page.
 */
using System;
using System.Web.DynamicData;
using System.Web.UI;
using System.Web.Routing;

namespace System.Web.Mvc {
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class MvcFieldTemplateUserControlBase : ViewUserControl {

		private DynamicFormFieldErrorInfo _formFieldErrorInfo;
		/// <summary>
		/// Needed besides the cached value because a lookup that finds nothing leaves
		/// _formFieldErrorInfo null, and null must not trigger the lookup again.
		/// </summary>
		private bool _triedFormFieldErrorInfo;

		public DynamicMetaMember MetaMember { get; set; }
		public object EntityInstance { get; set; }
		public DynamicViewData DynamicViewData { get; set; }
		public DynamicMetaForeignKeyMember MetaForeignKeyMember
		{
			get {
				return MetaMember as DynamicMetaForeignKeyMember;
			}
		}
		
		/// <summary>
		/// Null when no entity is set, for example on a form for a new row.
		/// </summary>
		protected object DataValue {
			get {
				if(EntityInstance == null)
					return null;

				return DataBinder.GetPropertyValue(EntityInstance, this.MetaMember.Name);
			}
		}

		protected string DataValueString {
			get {
				return FormatDataValue(DataValue);
			}
		}

		/// <summary>
		/// After a failed post this returns what the user typed, not the stored value, and it is
		/// not HTML-encoded here.
		/// </summary>
		protected string DataValueEditString {
			get {
				if(FormFieldErrorInfo != null) {
					return FormFieldErrorInfo.PreviousValue;
				} else if(DataValue == null)
					return string.Empty;
				else
					return DataValue.ToString();
			}
		}

		private DynamicFormFieldErrorInfo FormFieldErrorInfo {
			get {
				// the field error info is looked up only once per control
				if(!_triedFormFieldErrorInfo) {
					// DynamicViewData must already be set. The error entry is looked up by the
					// member's name.
					if(DynamicViewData.FormErrorInfo != null) {
						DynamicViewData.FormErrorInfo.FieldErrors.TryGetValue(this.MetaMember.Name, out _formFieldErrorInfo);
					}
					_triedFormFieldErrorInfo = true;
				}
				return _formFieldErrorInfo;
			}
		}


		protected bool HasPreviousErrors {
			get {
				return FormFieldErrorInfo != null && FormFieldErrorInfo.ErrorMessages.Count > 0;
			}
		}

		protected string ForeignKeyPath {
			get {
				// For a foreign-key member this value is the related entity, which MakeUrl turns
				// into a link to its "show" page. It is empty when no entity or no parent is set.
				object data = DataValue;
				if(data == null)
					return string.Empty;

				return DynamicViewData.MakeUrl("show", data);

			}
		}

		protected string ChildrenPath {
			get {
				object row = EntityInstance;
				if(row == null)
					return string.Empty;

				// The cast throws unless the member is a children member. The result looks like
				// "/Child/list?ParentMember=5", where 5 is the value of this table's first key.
				DynamicMetaChildrenMember childrenMember = (DynamicMetaChildrenMember)MetaMember;
				string actionName = Url.Action("list",childrenMember.ChildMetaTable.EntityType.Name);
				DynamicMetaMember parentMetaMember = childrenMember.MetaTable.IdentityMetaMembers[0];
				object id = DataBinder.GetPropertyValue(row, parentMetaMember.Name);
				return string.Format("{0}?{1}={2}",actionName,
					childrenMember.MetaMemberInOtherTable.Name, HttpUtility.UrlEncode(Convert.ToString(id)));

			}
		}

		/// <summary>
		/// Null gives NullDisplayText. An empty string with ConvertEmptyStringToNull also gives
		/// NullDisplayText, unencoded. Any other value is formatted with DataFormatString against
		/// the original object in the current culture, then HTML-encoded. For example, 5 with
		/// "{0:N2}" becomes "5.00" in an English culture.
		/// </summary>
		protected virtual string FormatDataValue(object dataValue) {
			string retVal = String.Empty;
			if(dataValue != null) {
				// convert it to a string
				string s = dataValue.ToString();

				string dataFormatString = this.MetaMember.DataFormatString;

				
				int len = s.Length;
				if(len == 0 && this.MetaMember.ConvertEmptyStringToNull) {
					// the value is empty and we want it converted to null
					s = MetaMember.NullDisplayText;
				} else {
					
					if(!String.IsNullOrEmpty(dataFormatString)) {
						s = String.Format(System.Globalization.CultureInfo.CurrentCulture, dataFormatString, dataValue);
					}

					if(!String.IsNullOrEmpty(s)) {
						s = HttpUtility.HtmlEncode(s);
					}
				}
				retVal = s;
			} else {
				retVal = this.MetaMember.NullDisplayText;
			}
			return retVal;
		}
    }
}
