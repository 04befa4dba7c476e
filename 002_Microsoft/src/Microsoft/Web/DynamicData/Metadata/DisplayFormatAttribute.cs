namespace Microsoft.Web.DynamicData.Metadata
{
    /// <summary>
    /// How a field's value is shown: its format string, the text for a null value, and whether an
    /// empty string counts as null (it does unless set otherwise).
    /// </summary>
    public class DisplayFormatAttribute : BaseMetadataAttribute
    {
        public bool ConvertEmptyStringToNull
        {
            get;
            set;
        }

        public string DataFormatString
        {
            get;
            set;
        }

        public string NullDisplayText
        {
            get;
            set;
        }

        public DisplayFormatAttribute()
        {
            ConvertEmptyStringToNull = true;
        }
    }
}
