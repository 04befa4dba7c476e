/*
 * Runs once per application start: registers the data context and the metadata of both entity
 * types, adds the routes, creates the database when it is missing, and makes sure the admin user
 * exists.
 */
using System;
using System.Web;
using System.Web.DynamicData;
using System.Web.Mvc;
using System.Web.Security;
using DynamicDataSite.Models;
using Microsoft.Web.DynamicData.Metadata;

namespace DynamicDataSite
{
	public class Global : HttpApplication
	{
		/// <summary>The site's one user, made at start when missing.</summary>
		public const string UserName = "admin", Password = "shop-admin-1";

		protected void Application_Start(object sender, EventArgs e)
		{
			DynamicDatabase.RegisterDataContext(typeof(ShopDataContext));
			MetadataRegistration.Register(typeof(Category));
			MetadataRegistration.Register(typeof(Product));

			RouteTable.Routes.Add(new Route
			{
				Url = "[controller].mvc/[action]/[id]",
				Defaults = new { action = "Index", id = (string)null },
				RouteHandler = typeof(MvcRouteHandler)
			});
			RouteTable.Routes.Add(new Route
			{
				Url = "",
				Defaults = new { controller = "Product", action = "Index" },
				RouteHandler = typeof(MvcRouteHandler)
			});

			// Makes the database from its schema when missing, before membership opens it.
			new ShopDataContext().Dispose();
			// The user is looked up first because Membership.CreateUser fails for a name that
			// already exists, which would stop every later start.
			if (Membership.GetUser(UserName) == null)
				Membership.CreateUser(UserName, Password);
		}
	}
}
