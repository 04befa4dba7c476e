// Stand-in for the early Dynamic Data runtime (no registry serves it): the type-level metadata attributes,
// each naming the field it describes, and the property descriptor that carries extra attributes.
using System.ComponentModel;

namespace System.Web.DynamicData
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public abstract class BaseMetadataAttribute : Attribute
	{
		protected BaseMetadataAttribute(string fieldName)
		{
			FieldName = fieldName;
		}

		public string FieldName { get; private set; }

		// One attribute of a kind for each field, so that TypeDescriptor keeps them all.
		public override object TypeId { get { return this; } }
	}

	public class DescriptionAttribute : BaseMetadataAttribute
	{
		public DescriptionAttribute(string fieldName, string description) : base(fieldName)
		{
			Description = description;
		}

		public string Description { get; private set; }
	}

	public class DisplayFormatAttribute : BaseMetadataAttribute
	{
		public DisplayFormatAttribute(string fieldName) : base(fieldName)
		{
			ConvertEmptyStringToNull = true;
		}

		public bool ConvertEmptyStringToNull { get; set; }
		public string DataFormatString { get; set; }
		public string NullDisplayText { get; set; }
	}

	public class RangeAttribute : BaseMetadataAttribute
	{
		public RangeAttribute(string fieldName, int minimum, int maximum) : base(fieldName)
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public object Minimum { get; private set; }
		public object Maximum { get; private set; }
		public string ErrorMessage { get; set; }
	}

	public class RenderHintAttribute : BaseMetadataAttribute
	{
		public RenderHintAttribute(string fieldName, string renderHint) : base(fieldName)
		{
			RenderHint = renderHint;
		}

		public string RenderHint { get; private set; }
	}

	public class RegexAttribute : BaseMetadataAttribute
	{
		public RegexAttribute(string fieldName, string regex) : base(fieldName)
		{
			Regex = regex;
		}

		public string Regex { get; private set; }
		public string ErrorMessage { get; set; }
	}

	public class RequiredAttribute : BaseMetadataAttribute
	{
		public RequiredAttribute(string fieldName) : base(fieldName)
		{
		}

		public string ErrorMessage { get; set; }
	}

	/// <summary>A property with extra attributes; its value is read and written through the wrapped one.</summary>
	public class MetadataPropertyDescriptorWrapper : PropertyDescriptor
	{
		private readonly PropertyDescriptor wrapped;

		public MetadataPropertyDescriptorWrapper(PropertyDescriptor descriptor, Attribute[] attributes)
			: base(descriptor, attributes)
		{
			wrapped = descriptor;
		}

		public override Type ComponentType { get { return wrapped.ComponentType; } }
		public override bool IsReadOnly { get { return wrapped.IsReadOnly; } }
		public override Type PropertyType { get { return wrapped.PropertyType; } }
		public override bool CanResetValue(object component) { return wrapped.CanResetValue(component); }
		public override object GetValue(object component) { return wrapped.GetValue(component); }
		public override void ResetValue(object component) { wrapped.ResetValue(component); }
		public override void SetValue(object component, object value) { wrapped.SetValue(component, value); }
		public override bool ShouldSerializeValue(object component) { return wrapped.ShouldSerializeValue(component); }
	}
}
