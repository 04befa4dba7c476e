using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mvc;

namespace ActionOnlyForControllers.Views.Home
{
    /// <summary>
    /// 默认首页
    /// </summary>
    public class Index : ViewPage
    {
        /// <summary>
        /// 默认首页 构造函数
        /// </summary>
        public Index()
        {
        }
    }
}
