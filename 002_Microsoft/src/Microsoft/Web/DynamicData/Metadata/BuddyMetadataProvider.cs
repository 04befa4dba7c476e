using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Microsoft.Web.DynamicData.Metadata {
    class BuddyMetadataProvider : IMetadataProvider {
        public List<BaseMetadataAttribute> GetTableMetadata(Type tableType) {
            return new List<BaseMetadataAttribute>();
        }

        public List<BaseMetadataAttribute> GetFieldMetadata(PropertyDescriptor fieldProperty) {
            var result = new List<BaseMetadataAttribute>();

            // Determine if this type has a metadata buddy type
            var buddyType = GetMetadataBuddyType(fieldProperty.ComponentType);
            // if it doesn't, we give up already since we don't have metadata for the table
            if (null == buddyType) {
                return result;
            }

            // Retrieve the metadata attributes from the properties of the buddy type
            // that match the field by name and type
            foreach (PropertyInfo buddyProp in buddyType.GetProperties()) {
                if ( PropertyMatches(fieldProperty, buddyProp) ) {
                    foreach (BaseMetadataAttribute attribute in buddyProp.GetCustomAttributes(typeof(BaseMetadataAttribute), false)) {
                        result.Add(attribute);
                    }
                }
            }

            return result;
        }

        bool PropertyMatches(PropertyDescriptor propertyA, PropertyInfo propertyB) {
            // Ordinal comparison is intentional since C# identifiers are stored in the same way in metadata tokens
            return propertyA.Name.Equals(propertyB.Name, StringComparison.Ordinal)
                && (propertyA.PropertyType == propertyB.PropertyType);
                
        }

        Type GetMetadataBuddyType(Type type) {
            Type retType;
            if (!_buddyTypes.TryGetValue(type, out retType)) {
                var attr = (MetadataClassAttribute)Attribute.GetCustomAttribute(type, typeof(MetadataClassAttribute));
                if (attr != null && attr.MetadataClassType != null) {
                    retType = attr.MetadataClassType;
                }
                if (null == retType) {
                    retType = type.Assembly.GetType(type.FullName + _metadataBuddyTypeSuffix);
                }
                _buddyTypes[type] = retType;
            }
            return retType;
        }

        readonly string _metadataBuddyTypeSuffix = "_Metadata";

        Dictionary<Type, Type> _buddyTypes = new Dictionary<Type, Type>();
    }
} //Microsoft.Web.DynamicData.Metadata
