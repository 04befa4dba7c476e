/*
 * Reads metadata.xml: <metadata> holds a <table name="Product"> for each entity type, which holds
 * settings for the table and a <column name="Price"> for each field with settings. A setting is one
 * element named after its attribute class less "Attribute", whose XML attributes set the properties
 * of the same names: <DisplayFormat DataFormatString="{0:C}" />, <Range Minimum="1" Maximum="9" />.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Microsoft.Web.DynamicData.Metadata {
    static class XmlMetadataReader {
        public static List<XmlTableMetadataContainer> ReadAllMetadata(XmlDocument document) {
            var tables = new List<XmlTableMetadataContainer>();
            foreach (XmlElement table in document.DocumentElement.GetChildrenByName("table")) {
                var container = new XmlTableMetadataContainer {
                    Name = table.GetAttribute("name"),
                    TableMetadata = table.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName != "column").Select(ReadAttribute).ToList(),
                    ColumnMetadata = new Dictionary<string, List<BaseMetadataAttribute>>(),
                };
                foreach (XmlElement column in table.GetChildrenByName("column")) {
                    container.ColumnMetadata[column.GetAttribute("name")] = column.ChildNodes.OfType<XmlElement>().Select(ReadAttribute).ToList();
                }
                tables.Add(container);
            }
            return tables;
        }

        static BaseMetadataAttribute ReadAttribute(XmlElement element) {
            Type type = typeof(BaseMetadataAttribute).Assembly.GetType(typeof(BaseMetadataAttribute).Namespace + "." + element.LocalName + "Attribute");
            if (type == null || !typeof(BaseMetadataAttribute).IsAssignableFrom(type))
                throw new XmlException("Unknown metadata setting " + element.LocalName);
            var attribute = (BaseMetadataAttribute)Activator.CreateInstance(type);
            foreach (XmlAttribute setting in element.Attributes) {
                PropertyInfo property = type.GetProperty(setting.LocalName);
                property.SetValue(attribute, Convert.ChangeType(setting.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
            return attribute;
        }
    }
}
