namespace Microsoft.Web.DynamicData.Metadata
{
    /// <summary>
    /// The regular expression that a field's value must match.
    /// </summary>
    public class RegexAttribute : ValidationAttribute
    {
        public string Regex
        {
            get;
            set;
        }

        public RegexAttribute()
            : this(null)
        {
        }

        public RegexAttribute(string regex)
        {
            Regex = regex;
        }
    }
}
