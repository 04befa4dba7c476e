using System.Web.Mvc;
using DynamicDataSite.Models;

namespace DynamicDataSite.Controllers
{
	// Named after their entity types, as DynamicViewData.MakeUrl and the children links expect.
	public class CategoryController : DynamicDataController<Category>
	{
	}

	public class ProductController : DynamicDataController<Product>
	{
	}

	public class AccountController : MembershipControllerBase
	{
	}
}
