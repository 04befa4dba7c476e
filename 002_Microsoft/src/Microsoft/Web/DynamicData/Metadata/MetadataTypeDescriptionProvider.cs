/*
 * Type description provider that gives TypeDescriptor a MetadataTypeDescriptor, built from an
 * IMetadataProvider and the descriptor the type already had. The constructor chains to the type's
 * current provider as parent, so the wrapped descriptor comes from whatever provider was
 * registered before this one.
 */
using System;
using System.ComponentModel;

namespace Microsoft.Web.DynamicData.Metadata {
	/// <summary>
	/// Provides a type description that is based upon a business class definitions and other custom attributes.
	/// </summary>
	internal class MetadataTypeDescriptionProvider : TypeDescriptionProvider {
		private MetadataTypeDescriptor _descriptor;
		private IMetadataProvider _metadataProvider;

		/// <summary>
		/// Provides type information based upon a business class definition and other custom attributes.
		/// </summary>
		/// <param name="t">The Type</param>
		/// <param name="metadataProvider">The metadataProvider</param>
		public MetadataTypeDescriptionProvider(Type t, IMetadataProvider metadataProvider)
			: base(TypeDescriptor.GetProvider(t)) {
			this._metadataProvider = metadataProvider;
		}

		/// <summary>
		/// Retrieves a custom type descriptor, created once and wrapping the parent provider's descriptor.
		/// </summary>
		/// <param name="objectType"></param>
		/// <param name="instance"></param>
		/// <returns></returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) {
			// Built on the first call and then returned for every later call, whatever objectType
			// or instance are passed.
			if(null == this._descriptor) {
				this._descriptor =	new MetadataTypeDescriptor(this._metadataProvider,
											base.GetTypeDescriptor(objectType, instance));
			}

			return this._descriptor;
		}
	}
}
