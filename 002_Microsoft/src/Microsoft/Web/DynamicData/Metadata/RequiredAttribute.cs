using System.Data.Linq.Mapping;

namespace Microsoft.Web.DynamicData.Metadata {
    /// <summary>
    /// A simple attribute allowing to specify that a field is Required
    /// </summary>
    public class RequiredAttribute : ValidationAttribute {
	    #region Public Constructors
		/// <summary>
		/// Constructor without parameters
		/// </summary>
        public RequiredAttribute() {

        }
		#endregion
	}
}
