/*
 * Tests the Dynamic Data MVC helpers in-process, without a web server: query filters run against
 * the SQLite model, metadata comes from both a buddy class and metadata.xml, and entity access
 * checks, HTML helpers, form error info, URL building and data binding are each covered.
 * ShopDatabase, the class fixture, fills a temporary folder with the schema. It registers the data
 * context, both metadata providers and a route, then seeds two categories and three products. Each
 * test opens its own ShopDataContext on that folder. The HTML helpers write through
 * ResponseContext into a StringWriter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.DynamicData;
using System.Web.Mvc;
using System.Web.SessionState;
using DynamicDataSite.Controllers;
using DynamicDataSite.Models;
using Microsoft.Web.DynamicData.Metadata;
using Xunit;

// The example site's model over SQLite, registered as the site's Global registers it, but with
// metadata.xml read outside a web request.
public class ShopDatabase
{
	/// <summary>
	/// Keeps its cache in a plain dictionary, ignoring dependencies, and reads the example site's
	/// file from the repository.
	/// </summary>
	private class SiteMetadataXml : XmlMetadataProvider
	{
		private class Memory : CacheWrapper
		{
			private readonly Dictionary<string, object> items = new Dictionary<string, object>();
			public Memory() : base(null) { }
			/// <summary>
			/// A missing key yields null rather than throwing.
			/// </summary>
			public override object this[string key] { get { object value; return items.TryGetValue(key, out value) ? value : null; } }
			public override void Insert(string key, object value, CacheDependency dependency) { items[key] = value; }
		}

		private readonly Memory memory = new Memory();
		protected override CacheWrapper Cache { get { return memory; } }
		protected override string XmlFilePath { get { return Path.Combine(SiteServer.RepositoryRoot, "examples/DynamicDataSite/metadata.xml"); } }
	}

	/// <summary>
	/// A new folder under the temp path for each fixture, so separate runs never share database
	/// files.
	/// </summary>
	public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

	public ShopDatabase()
	{
		File.Copy(Path.Combine(SiteServer.RepositoryRoot, "examples/DynamicDataSite/App_Data/schema.sql"), Path.Combine(Folder, "schema.sql"));
		DynamicDatabase.RegisterDataContext(typeof(ShopDataContext));
		TypeDescriptor.AddProvider(new MetadataTypeDescriptionProvider(typeof(Product), new SiteMetadataXml()), typeof(Product));
		// TypeDescriptor consults the most recently added provider first, so the buddy provider
		// sits in front of the XML one. BuddyClassAndXmlSettingsReachTheMembers expects settings
		// from both.
		TypeDescriptor.AddProvider(new MetadataTypeDescriptionProvider(typeof(Product), new BuddyMetadataProvider()), typeof(Product));
		// Route.Build traces the forms' URLs. For controller Account and action Authenticate, the
		// first two segments give Account.mvc/Authenticate, and [id] is missing but has a default,
		// so it is left out. Outside a host, HttpRuntime.AppDomainAppVirtualPath is null, so the
		// path starts at /.
		RouteTable.Routes.Add(new Route { Url = "[controller].mvc/[action]/[id]", Defaults = new { action = "Index", id = (string)null }, RouteHandler = typeof(MvcRouteHandler) });
		using (ShopDataContext shop = new ShopDataContext(Folder))
		{
			Category fruit = new Category { Id = 1, Name = "Fruit" };
			shop.Categories.InsertOnSubmit(fruit);
			// Nuts is the locked category that the access test refuses to write.
			shop.Categories.InsertOnSubmit(new Category { Id = 2, Name = "Nuts", Locked = true });
			shop.Products.InsertOnSubmit(new Product { Id = 1, Name = "Plum", Price = 3, Category = fruit });
			shop.Products.InsertOnSubmit(new Product { Id = 2, Name = "Pear", Price = 2, Category = fruit });
			// Walnut is linked through CategoryId rather than the Category object, so both ways of
			// setting the foreign key are stored.
			shop.Products.InsertOnSubmit(new Product { Id = 3, Name = "Walnut", Price = 9, CategoryId = 2 });
			shop.SubmitChanges();
		}
	}
}

public class DynamicDataTests : IClassFixture<ShopDatabase>
{
	private sealed class ResponseContext : IHttpContext
	{
		/// <summary>
		/// Form writes its opening and closing tags here, so FormsPostToTheActionThatTheyName reads
		/// the markup back from Output.
		/// </summary>
		public readonly StringWriter Output = new StringWriter();
		public System.Collections.IDictionary Items { get; } = new System.Collections.Hashtable();
		public HttpResponse Response { get; private set; }
		public ResponseContext() { Response = new HttpResponse(Output); }
	}

	private sealed class FieldTemplate : MvcFieldTemplateUserControlBase
	{
		/// <summary>
		/// Exposes the protected ForeignKeyPath so a test can read it.
		/// </summary>
		public string ParentLink { get { return ForeignKeyPath; } }
	}

	private readonly ShopDatabase database;
	private readonly DynamicMetaTable products = DynamicDatabase.TheDatabase.GetMetaTable(typeof(Product));
	/// <summary>
	/// xUnit builds a new test instance per test, so each test's Output starts empty.
	/// </summary>
	private readonly ResponseContext context = new ResponseContext();
	private readonly HtmlHelper html;

	public DynamicDataTests(ShopDatabase database)
	{
		this.database = database;
		RouteData route = new RouteData { Values = new Dictionary<string, object> { { "controller", "Product" } } };
		// The view context names Product as the current controller and has no temp data.
		html = new HtmlHelper(new ViewContext(context, route, new Dictionary<string, object>(), null));
	}

	[Fact]
	public void KeyAndForeignKeyFiltersOrderByAndKeyStringRunOnTheDatabase()
	{
		using (ShopDataContext shop = new ShopDataContext(database.Folder))
		{
			// Key string "2" selects Id 2, which is Pear.
			Assert.Equal("Pear", DynamicMvcUtil.ApplyPrimaryKeyWhereClause(products, shop.Products, "2").Single().Name);

			DynamicMetaForeignKeyMember category = (DynamicMetaForeignKeyMember)products.FindColumn("Category");
			IQueryable<Product> fruit = DynamicMvcUtil.ApplyForeignKeyWhereClause(products, category, shop.Products, "1");
			// Filtering on category "1" keeps Plum and Pear, and ordering by Name puts Pear first.
			Assert.Equal(new[] { "Pear", "Plum" }, DynamicMvcUtil.ApplyOrderByClause(fruit, "Name").Select(p => p.Name).ToArray());

			Assert.Equal("3", DynamicMvcUtil.GetEntityKeyString(shop.Products.Single(p => p.Name == "Walnut")));
			// A value that is not an entity of the model has no key string and yields null.
			Assert.Null(DynamicMvcUtil.GetEntityKeyString("not an entity"));
		}
	}

	[Fact]
	public void BuddyClassAndXmlSettingsReachTheMembers()
	{
		// "name" in lower case still finds the Name column.
		DynamicMetaMember name = products.FindColumn("name"), price = products.FindColumn("Price"), description = products.FindColumn("Description");

		Assert.True(name.IsRequired);
		Assert.Equal("A product needs a name", name.RequiredErrorMessage);
		System.Web.DynamicData.RangeAttribute range = (System.Web.DynamicData.RangeAttribute)price.GetMetaDataAttribute(typeof(System.Web.DynamicData.RangeAttribute));
		// The bounds come back as boxed ints, 1 and 10000.
		Assert.Equal(new object[] { 1, 10000 }, new[] { range.Minimum, range.Maximum });
		Assert.Equal("{0} EUR", price.DataFormatString);
		Assert.Equal("(no description)", description.NullDisplayText);
		Assert.Equal("What the product is", ((System.Web.DynamicData.DescriptionAttribute)description.GetMetaDataAttribute(typeof(System.Web.DynamicData.DescriptionAttribute))).Description);
		// A member without a Range setting returns null rather than throwing.
		Assert.Null(name.GetMetaDataAttribute(typeof(System.Web.DynamicData.RangeAttribute)));
	}

	[Fact]
	public void OnlyAnEntityThatRefusesIsRefused()
	{
		using (ShopDataContext shop = new ShopDataContext(database.Folder))
		{
			Category nuts = shop.Categories.Single(c => c.Id == 2);
			Assert.True(DynamicSecurityUtility.AllowRead(nuts));
			Assert.False(DynamicSecurityUtility.AllowWrite(nuts));
			// Assert.Throws matches the exact type, so the refusal must be a plain Exception. The
			// unlocked category, an object outside the model and null all pass.
			Assert.Throws<Exception>(() => DynamicSecurityUtility.EnsureWriteAccess(nuts));
			DynamicSecurityUtility.EnsureWriteAccess(shop.Categories.Single(c => c.Id == 1));
			DynamicSecurityUtility.EnsureWriteAccess(new object());
			DynamicSecurityUtility.EnsureReadAccess(null);
		}
	}

	[Fact]
	public void TextInputsEncodeTheirValuesAndAddTheirAttributes()
	{
		// The value is HTML-encoded, and with no further attributes, size defaults to 20 and two
		// spaces precede value.
		Assert.Equal("<input id=\"Name\" name=\"Name\" size=\"20\"  value=\"a&quot;b\">", html.TextBox("Name", "a\"b"));
		Assert.Equal("<input id=\"Name\" name=\"Name\" size=\"10\" maxlength=\"5\" value=\"x\">", html.TextBox("Name", "x", 10, 5));
		Assert.Equal("<input id=\"Id\" name=\"Id\" size=\"20\" type=\"hidden\"  value=\"5\">", html.Hidden("Id", 5));
		// TextArea trims " a<b " before encoding it, as the site test also shows for typed
		// descriptions.
		Assert.Equal("<textarea id=\"Text\" name=\"Text\" rows=\"3\" cols=\"4\" >a&lt;b</textarea>", html.TextArea("Text", " a<b ", 3, 4));
		// The anonymous object's members become attributes, so @class gives class="x".
		Assert.Equal("<input type=password id=\"password\" name=\"password\" size=20 class=\"x\"  value=\"\"/>", html.Password("password", 20, "", new { @class = "x" }));
	}

	[Fact]
	public void FormsPostToTheActionThatTheyName()
	{
		using (html.Form("Authenticate", "AccountController", new { id = "login" }))
		{
		}
		// The expression form takes the controller, action and argument from the call, giving
		// /Product.mvc/Show/5 with method get.
		using (html.Form<ProductController>(c => c.Show("5"), FormExtensions.FormMethod.get))
		{
		}

		// The expected action drops the Controller suffix from AccountController, and id="login"
		// comes from the anonymous object.
		Assert.Equal("<form action=\"/Account.mvc/Authenticate\" method=post id=\"login\" ></form>"
			+ "<form action=\"/Product.mvc/Show/5\" method=get ></form>", context.Output.ToString());
	}

	[Fact]
	public void FormErrorInfoKeepsWhatWasTypedForEachField()
	{
		// Built from the posted values alone, each field keeps what was typed and has no error
		// messages until one is added.
		DynamicFormErrorInfo info = new DynamicFormErrorInfo(new NameValueCollection { { "Price", "ten" } });

		Assert.Equal("ten", info["price"].PreviousValue);
		Assert.Empty(info["Price"].ErrorMessages);
		// Lookups ignore case, but a field that was not posted throws KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => info["Name"]);
	}

	[Fact]
	public void MakeUrlEncodesTheValuesAndTheReturnPathAndLeavesOutNulls()
	{
		ViewPage page = new ViewPage();
		// A fake request for /Product.mvc/list becomes HttpContext.Current, and the later steps
		// rely on it.
		HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Product.mvc/list", ""), new HttpResponse(TextWriter.Null));
		try
		{
			// Binds the request to the page, then fails outside a host.
			Assert.Throws<NullReferenceException>(() => page.ProcessRequest(HttpContext.Current));
			// TempDataDictionary is built over the session, so a session must be attached to the
			// context first.
			SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(), null, 1, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			ProductController controller = new ProductController();
			new DynamicViewData<Product>(controller);
			// ViewContext.Current reads this entry from Items under typeof(ViewContext).
			HttpContext.Current.Items[typeof(ViewContext)] = new ViewContext(context, html.ViewContext.RouteData, controller.ViewData, new TempDataDictionary(HttpContext.Current.Session));

			// Name is encoded with + for the space and %26 for &, the null Category is left out,
			// and returnPath is the current request's path, encoded.
			Assert.Equal("/Product.mvc/list?Name=a+b%26c&returnPath=%2fProduct.mvc%2flist",
				DynamicViewData.GetDynamicViewData(page).MakeUrl("list", "Product", new { Name = "a b&c", Category = (string)null }));
		}
		finally
		{
			// Cleared in finally so that no later test sees this context.
			HttpContext.Current = null;
		}
	}

	[Fact]
	public void ForeignKeyPathIsEmptyOnAFormForANewRow()
	{
		// A template with only MetaMember set, and no row bound, yields an empty path.
		Assert.Equal("", new FieldTemplate { MetaMember = products.FindColumn("Category") }.ParentLink);
	}

	[Fact]
	public void DataBinderKeepsTheOneFieldGiven()
	{
		List<Product> rows = new List<Product> { new Product { Id = 1, Name = "Plum" } };
		DataTable table = new DataTable();
		table.Columns.Add("Id");
		table.Columns.Add("Name");
		table.Rows.Add("1", "Plum");

		Assert.Equal(new object[] { "Plum" }, MvcControlDataBinder.EvalDataSource(rows, "Name", null).Rows[0].ItemArray);
		// With an empty first field, the second name picks the column, and the int Id 1 comes back
		// as the string "1".
		Assert.Equal(new object[] { "1" }, MvcControlDataBinder.EvalDataSource(rows, "", "Id").Rows[0].ItemArray);
		// A data reader is read by column name the same way as a list of objects.
		Assert.Equal(new object[] { "Plum" }, MvcControlDataBinder.EvalDataSource(table.CreateDataReader(), "Name", null).Rows[0].ItemArray);
	}
}
