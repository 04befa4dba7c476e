/*
 * Names, once per class and without inheritance, the type whose same-named properties carry that
 * class's metadata; a null type is rejected at construction.
 */
using System;

namespace Microsoft.Web.DynamicData.Metadata
{
    [AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple = false)]
	public class MetadataClassAttribute : Attribute
    {
        public Type MetadataClassType
        {
            get;
            private set;
        }

        public MetadataClassAttribute(Type metadataClassType)
        {
            if (null == metadataClassType)
            {
                throw new ArgumentNullException("metadataClassType");
            }

            MetadataClassType = metadataClassType;
        }
    }
}
