/*
 * Presents a type's properties with extra attributes taken from an IMetadataProvider. Every
 * property from the parent descriptor is passed to the provider. A property with settings is
 * replaced by a MetadataPropertyDescriptorWrapper carrying those attributes, and the rest are
 * passed through unchanged, keeping their original order. The type's attributes gain those settings,
 * converted to the runtime's type-level attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Web.DynamicData;

namespace Microsoft.Web.DynamicData.Metadata {
	internal class MetadataTypeDescriptor : CustomTypeDescriptor {

		private IMetadataProvider _metadataProvider;

		public MetadataTypeDescriptor(IMetadataProvider metadataProvider, ICustomTypeDescriptor parent)
			: base(parent) {
			_metadataProvider = metadataProvider;
		}

		/// <summary>
		/// Augments PropertyDescriptors if configured by the IMetadataProvider
		/// </summary>
		/// <returns>Collection of augmented PropertyDescriptors representing the corresponding metadata</returns>
		public override PropertyDescriptorCollection GetProperties() {
			// A new collection is needed because the one the base returns is read-only.
			PropertyDescriptorCollection baseProperties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

			foreach(PropertyDescriptor baseProperty in base.GetProperties()) {

				List<BaseMetadataAttribute> fieldMetadata = _metadataProvider.GetFieldMetadata(baseProperty);
				// An empty list means no settings, so the original descriptor is kept rather than
				// being wrapped with nothing.
				if(fieldMetadata.Count > 0) {
					baseProperties.Add(new MetadataPropertyDescriptorWrapper(baseProperty, fieldMetadata.ToArray()));
				}
				else {
					baseProperties.Add(baseProperty);
				}
			}

			return baseProperties;
		}

		/// <summary>
		/// Adds each property's settings, converted to type-level attributes that name the property.
		/// </summary>
		public override AttributeCollection GetAttributes() {
			List<Attribute> attributes = base.GetAttributes().Cast<Attribute>().ToList();
			foreach(PropertyDescriptor baseProperty in base.GetProperties()) {
				foreach(BaseMetadataAttribute attribute in _metadataProvider.GetFieldMetadata(baseProperty)) {
					attributes.Add(MetadataAttributeConverter.Instance.ConvertFromNewToOld(baseProperty.Name, attribute));
				}
			}
			return new AttributeCollection(attributes.ToArray());
		}

	}
}
