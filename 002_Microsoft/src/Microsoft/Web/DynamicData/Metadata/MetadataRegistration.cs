using System;
using System.ComponentModel;

namespace Microsoft.Web.DynamicData.Metadata {
    /// <summary>
    /// Joins the settings of ~/metadata.xml and of an entity type's buddy class to that type.
    /// </summary>
    public static class MetadataRegistration {
        /// <summary>
        /// After this call TypeDescriptor gives the type's properties with their settings, and the type's
        /// attributes with those settings converted to type-level attributes that name their field.
        /// </summary>
        public static void Register(Type entityType) {
            TypeDescriptor.AddProvider(new MetadataTypeDescriptionProvider(entityType, new XmlMetadataProvider()), entityType);
            TypeDescriptor.AddProvider(new MetadataTypeDescriptionProvider(entityType, new BuddyMetadataProvider()), entityType);
        }
    }
}
