/*
 * Validation attribute that carries integer minimum and maximum bounds for a numeric field.
 */
using System;
using System.Data.Linq.Mapping;

namespace Microsoft.Web.DynamicData.Metadata
{
	/// <summary>
	/// This class is used for dynamically controlling the Range validation attribute of a field.
	/// It is meant for numeric types.
	/// </summary>
	/// <seealso cref="RequiredAttribute"/> for details.
    public class RangeAttribute : ValidationAttribute
    {
		private int _minimum;
		private int _maximum;
	    #region Public Constructors
		/// <summary>
		/// Constructor without parameters
		/// </summary>
        public RangeAttribute() : this(0, 0)
        {
        }
		/// <summary>
		/// Constructor with parameters
		/// </summary>
		/// <param name="minimum">The Minimum attribute</param>
		/// <param name="maximum">The Maximum attribute</param>
		public RangeAttribute(int minimum, int maximum) {
            // The bounds are stored as given and nothing checks that the minimum does not exceed
            // the maximum, so RangeAttribute(10, 1) is accepted; the parameterless constructor
            // leaves both bounds at 0.
            Minimum = minimum;
            Maximum = maximum;
        }
		public int Minimum {
			get{return this._minimum;}
			set{this._minimum = value;}
		}
		public int Maximum {
			get{return this._maximum;}
			set{this._maximum = value;}
		}
		#endregion
	}
}
