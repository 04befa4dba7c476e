using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mvc;

namespace ActionOnlyForControllers.Views.Home
{
    /// <summary>
    /// 关于我们
    /// </summary>
    public class About : ViewPage
    {
        /// <summary>
        /// 关于我们 构造函数
        /// </summary>
        public About()
        {
        }
    }
}
