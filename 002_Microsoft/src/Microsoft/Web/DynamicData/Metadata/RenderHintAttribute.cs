/*
 * Holds an optional render hint string for a property; the parameterless constructor leaves
 * RenderHint null.
 */
namespace Microsoft.Web.DynamicData.Metadata
{
    public class RenderHintAttribute : BaseMetadataAttribute
    {
        public string RenderHint
        {
            get;
            set;
        }

        public RenderHintAttribute()
            : this(null)
        {
        }

        public RenderHintAttribute(string renderHint)
        {
            RenderHint = renderHint;
        }
    }
}
