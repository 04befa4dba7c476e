/*
 * Base for validation attributes; all it adds is an error message that validators can use.
 */
namespace Microsoft.Web.DynamicData.Metadata {
	/// <summary>
	/// Abstract class.
	/// </summary>
	public abstract class ValidationAttribute: BaseMetadataAttribute {
		/// <summary>
		/// Null until it is set; nothing here checks or formats the message.
		/// </summary>
		private string _errorMessage;
		public string ErrorMessage {
			get{ return this._errorMessage;}
			set{ this._errorMessage = value; }
		}
		/// <summary>
		/// Abstract constructor, declared explicitly as protected to prevent automatic declaration of an implicit public constructor
		/// To see why this is needed, Compile with Fxcop, and look at the documentation for CA1012: AbstractTypesShouldNotHaveConstructors
		/// </summary>
		protected ValidationAttribute(){}
	}
}
