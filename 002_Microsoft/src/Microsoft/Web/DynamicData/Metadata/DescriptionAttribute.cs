/*
 * Metadata attribute that holds a free description text for a field.
 */
using System;
using System.Data.Linq.Mapping;

namespace Microsoft.Web.DynamicData.Metadata {
    /// <summary>
    /// A Description Attribute, to use instead of LINQ to SQL's Description Attribute (that has issues with localization)
    /// </summary>
    public class DescriptionAttribute : BaseMetadataAttribute
    {
        #region Public Constructors
		private string _description;
		
		public string Description {
			get{return this._description;}
			set{this._description = value;}
		}
		/// <summary>
		/// Constructor without parameters - should not be used
		/// </summary>
        public DescriptionAttribute() : this(null) {
        }
        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="description"></param>
		public DescriptionAttribute(string description) {
            // Stored without checks; the parameterless constructor passes null, so Description
            // stays null unless it is set afterwards.
            Description = description;
        }
		#endregion
	}
}
