using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Web.DynamicData.Metadata {
    /// <summary>
    /// A source of metadata settings for a table and for each of its fields; an empty list means none.
    /// </summary>
    interface IMetadataProvider {
        List<BaseMetadataAttribute> GetTableMetadata(Type tableType);
        List<BaseMetadataAttribute> GetFieldMetadata(PropertyDescriptor fieldProperty);
    }
}
