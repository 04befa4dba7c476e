/*
 * Turns metadata attributes from this namespace into the matching System.Web.DynamicData
 * attributes, stamping each one with the name of the property it belongs to. A single instance is
 * created lazily and finds its converters by reflection: the private constructor scans the class's
 * own non-public nested types and registers every concrete one that implements
 * IAttributeConverter. ConvertFromNewToOld then picks the converter whose source type equals the
 * attribute's exact runtime type. Each converter derives from AttributeConverter<TNew, TOld>,
 * which casts the untyped attribute to TNew and forwards it to a strongly typed Convert override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Web.DynamicData.Metadata {
    /// <summary>
    /// Handles the conversion from new-style metadata attributes 
    /// to old-style Dynamic Data attributes.
    /// </summary>
    class MetadataAttributeConverter {
        #region Singleton instance

        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        static MetadataAttributeConverter s_instance;

        MetadataAttributeConverter() {
            foreach (Type type in this.GetType().GetNestedTypes(System.Reflection.BindingFlags.NonPublic)) {
                // The IsAbstract test skips both the generic base class and the
                // IAttributeConverter interface, because reflection reports interfaces as
                // abstract; the six converter classes below pass it.
                if (type.IsAbstract || !typeof(IAttributeConverter).IsAssignableFrom(type))
                    continue;

                // Each converter needs a public parameterless constructor, which the nested
                // converter classes get by default.
                var ctor = type.GetConstructor(new Type[] { });
                AddConverter((IAttributeConverter) ctor.Invoke(new object[] { }));
            }
        }

        public static MetadataAttributeConverter Instance {
            get {
                if (s_instance == null) {
                    s_instance = new MetadataAttributeConverter();
                }
                return s_instance;
            }
        }

        #endregion

        /// <summary>
        /// Filled once by the constructor in whatever order GetNestedTypes returns; the order does
        /// not matter because every converter has a different source type.
        /// </summary>
        List<IAttributeConverter> _converters = new List<IAttributeConverter>();

        void AddConverter(IAttributeConverter converter) {
            _converters.Add(converter);
        }

        public System.Web.DynamicData.BaseMetadataAttribute ConvertFromNewToOld(string propertyName, BaseMetadataAttribute attribute) {
            if (null == propertyName) {
                throw new ArgumentNullException("propertyName");
            }
            if (null == attribute) {
                throw new ArgumentNullException("attribute");
            }

            var attributeType = attribute.GetType();
            foreach (IAttributeConverter converter in _converters) {
                // This is an equality test, not IsAssignableFrom, so a subclass of a supported
                // attribute finds no converter and ends in the exception below.
                if (converter.ConvertFromType == attributeType) {
                    return converter.Convert(propertyName, attribute);
                }
            }
            throw new InvalidOperationException(string.Format("No converter found for type {0}", attribute.GetType().FullName));
        }

        /// <summary>
        /// Lets one list hold converters of different generic instantiations and match them by
        /// ConvertFromType.
        /// </summary>
        interface IAttributeConverter {
            System.Web.DynamicData.BaseMetadataAttribute Convert(string propertyName, BaseMetadataAttribute attribute);
            Type ConvertFromType { get; }
            Type ConvertToType { get; }
        }

        abstract class AttributeConverter<TNew, TOld> : IAttributeConverter
            where TNew : BaseMetadataAttribute
            where TOld : System.Web.DynamicData.BaseMetadataAttribute {

            public abstract TOld Convert(string propertyName, TNew attribute);

            public System.Web.DynamicData.BaseMetadataAttribute Convert(string propertyName, BaseMetadataAttribute attribute) {
                // Bridges the untyped call to the typed override; the cast holds because
                // ConvertFromNewToOld only calls a converter whose ConvertFromType equals the
                // attribute's type.
                return Convert(propertyName, (TNew)attribute);
            }

            public Type ConvertFromType {
                get { return typeof(TNew); }
            }

            public Type ConvertToType {
                get { return typeof(TOld); }
            }
        }

        class DescriptionConverter : AttributeConverter<DescriptionAttribute, System.Web.DynamicData.DescriptionAttribute> {
            public override System.Web.DynamicData.DescriptionAttribute Convert(string propertyName, DescriptionAttribute attribute) {
                return new System.Web.DynamicData.DescriptionAttribute(propertyName, attribute.Description);
            }
        }

        class DisplayFormatConverter : AttributeConverter<DisplayFormatAttribute, System.Web.DynamicData.DisplayFormatAttribute> {
            public override System.Web.DynamicData.DisplayFormatAttribute Convert(string propertyName, DisplayFormatAttribute attribute) {
                // The old attribute keeps the property name plus the three formatting settings,
                // each copied one to one.
                return new System.Web.DynamicData.DisplayFormatAttribute(propertyName) {
                    ConvertEmptyStringToNull = attribute.ConvertEmptyStringToNull,
                    DataFormatString = attribute.DataFormatString,
                    NullDisplayText = attribute.NullDisplayText,
                };
            }
        }

        class RangeConverter : AttributeConverter<RangeAttribute, System.Web.DynamicData.RangeAttribute> {
            public override System.Web.DynamicData.RangeAttribute Convert(string propertyName, RangeAttribute attribute) {
                // Since the type of the min and max values is variable, we need to construct the attribute via reflection
                Type dataType = attribute.Maximum.GetType();
                // For example, a Maximum boxed as int looks up a (string, int, int) constructor; a
                // type with no such overload leaves ctor null and throws below.
                System.Reflection.ConstructorInfo ctor = typeof(System.Web.DynamicData.RangeAttribute).GetConstructor(new Type[] { typeof(string), dataType, dataType });
                if (null != ctor) {
                    var result = (System.Web.DynamicData.RangeAttribute)ctor.Invoke(new object[] { propertyName, attribute.Minimum, attribute.Maximum });
                    // ErrorMessage is copied after construction because the reflected constructor
                    // does not take it.
                    result.ErrorMessage = attribute.ErrorMessage;
                    return result;
                }
                throw new InvalidOperationException();
            }
        }

        class RenderHintConverter : AttributeConverter<RenderHintAttribute, System.Web.DynamicData.RenderHintAttribute> {
            public override System.Web.DynamicData.RenderHintAttribute Convert(string propertyName, RenderHintAttribute attribute) {
                return new System.Web.DynamicData.RenderHintAttribute(propertyName, attribute.RenderHint);
            }
        }

        class RegexConverter : AttributeConverter<RegexAttribute, System.Web.DynamicData.RegexAttribute> {
            public override System.Web.DynamicData.RegexAttribute Convert(string propertyName, RegexAttribute attribute) {
                return new System.Web.DynamicData.RegexAttribute(propertyName, attribute.Regex) {
                    ErrorMessage = attribute.ErrorMessage,
                };
            }
        }

        class RequiredConverter : AttributeConverter<RequiredAttribute, System.Web.DynamicData.RequiredAttribute> {
            public override System.Web.DynamicData.RequiredAttribute Convert(string propertyName, RequiredAttribute attribute) {
                return new System.Web.DynamicData.RequiredAttribute(propertyName) {
                    ErrorMessage = attribute.ErrorMessage,
                };
            }
        }
    }
}
