/*
 * Common base for the metadata attributes, which apply only to properties, once per property.
 */
using System;

namespace Microsoft.Web.DynamicData.Metadata {
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public abstract class BaseMetadataAttribute: Attribute {
	    #region Protected Constructors

		/// <summary>
		/// Protected constructor.
		/// </summary>
		protected BaseMetadataAttribute() {
		}

	    #endregion
	}
}
