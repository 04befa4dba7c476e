/*
 * Holds the display settings read for one table: its name, the settings for the whole table, and
 * per-column setting lists. XmlMetadataProvider matches an instance to an entity type by Name and
 * hands out copies of these lists.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Web.DynamicData.Metadata {
    class XmlTableMetadataContainer {
        string _name;
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        List<BaseMetadataAttribute> _tableMetadata;
        public List<BaseMetadataAttribute> TableMetadata {
            get {
                return _tableMetadata;
            }
            set {
                _tableMetadata = value;
            }
        }

        /// <summary>
        /// Keyed by the property name of each column. A column with no settings has no entry, so
        /// the lookup fails rather than returning an empty list.
        /// </summary>
        Dictionary<String, List<BaseMetadataAttribute>> _columnMetadata;
        public Dictionary<String, List<BaseMetadataAttribute>> ColumnMetadata {
            get {
                return _columnMetadata;
            }
            set {
                _columnMetadata = value;
            }
        }
    }
}
