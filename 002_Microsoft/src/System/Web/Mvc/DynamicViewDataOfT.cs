/*
 * Typed variant that keeps Data as an IQueryable<T> alongside the untyped base copy and lets
 * DataItem return a T.
 */
using System.Linq;
using System.Web.DynamicData;
using System.Web.UI;

namespace System.Web.Mvc
{
    /// <summary>
    /// Represents typed contents of the ViewData, which is the arbitrary information passed
    /// to the view by the controller.
    /// </summary>
    public class DynamicViewData<T> : DynamicViewData
    {
        IQueryable<T> _data;

        /// <summary>
        /// Called by the generated view page, to get a DynamicViewData instance, typed according the the view page's models.
        /// </summary>
        public static new DynamicViewData<T> GetDynamicViewData(ViewPage viewPage)
        {
            // The cast fails if the controller built the instance with a different element type
            // than the page expects.
            DynamicViewData<T> dynamicViewData = (DynamicViewData<T>)viewPage.ViewData[ViewDataSlot];

            // We can't set the ViewPage in the constructor, since we need to wait until it is set.
            dynamicViewData.SetViewPage(viewPage);

            return dynamicViewData;
        }

        /// <summary>
        /// Creates a new instance of DynamicViewData.
        /// </summary>
        public DynamicViewData(Controller controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Gets the data that is being manipulated in the view page.
        /// </summary>
        public new IQueryable<T> Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Both copies are set together so that base members reading the untyped Data, such
                // as the base DataItem, see the same query.
                base.Data = value;
                _data = value;
            }
        }

        public new T DataItem
        {
            get
            {
                // Queryable.Single throws unless the query returns exactly one row, which is
                // stricter than the base class's first-row read.
                return this.Data.Single();
            }
        }
    }
}
