using System.Web;
using System.Web.UI;
using System.Web.Mvc;

namespace ActionOnlyForControllers.Views.Layouts
{
    /// <summary>
    /// Site.master 的摘要说明
    /// </summary>
    public class Site : ViewMasterPage
	{
		/// <summary>
		/// Site.master 构造函数
		/// </summary>
		public Site()
		{
		}
	}
}
