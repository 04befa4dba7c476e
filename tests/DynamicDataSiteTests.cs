/*
 * Drives the example Dynamic Data site over HTTP, end to end. The forms create categories and
 * products, then the tests check lists, detail pages, login, validation messages, return paths,
 * edits and locked rows through status codes, Location headers and rendered HTML. Every test in
 * the class shares one server and its stored rows. Each test therefore uses its own category id
 * and product ids derived from it, so rows never collide. Messages set by one action show on the
 * next page requested.
 */
using System;
using System.Net;
using Xunit;

public class DynamicDataSiteServer : IDisposable
{
	public readonly SiteServer Site = new SiteServer("examples/DynamicDataSite", copy: true);
	public void Dispose() { Site.Dispose(); }
}

public class DynamicDataSiteTests : IClassFixture<DynamicDataSiteServer>
{
	private readonly SiteServer site;

	public DynamicDataSiteTests(DynamicDataSiteServer fixture)
	{
		site = fixture.Site;
	}

	private SiteServer.Answer Post(string path, string form)
	{
		// Every post adds formSubmit=1, the hidden field the site's New form carries, so each post
		// matches what the site's own forms send.
		return site.Send(path, form + "&formSubmit=1");
	}

	/// <summary>Creates a category and a product in it through the forms.</summary>
	private void Create(int category, bool locked, params string[] products)
	{
		// Product ids are category × 10 + index, so category 1 gets 10, 11 and 12, and category
		// 3's Pear gets 30, which the show tests request. Prices run 1, 2, 3 in order. Each create
		// must redirect to its list, which asserts that it succeeded.
		Assert.Equal("/Category.mvc/list", Post("/Category.mvc/Create", "Id=" + category + "&Name=C" + category + "&Locked=" + locked).Location);
		for (int i = 0; i < products.Length; i++)
			Assert.Equal("/Product.mvc/list", Post("/Product.mvc/Create", "Id=" + (category * 10 + i) + "&Name=" + products[i] + "&Price=" + (i + 1) + "&Category=" + category).Location);
	}

	[Fact]
	public void ListSortsAndFiltersWhatTheFormsCreated()
	{
		Create(1, false, "Plum", "Apple", "Fig");
		Create(2, false, "Almond");

		// Category=1 leaves out Almond from category 2. Sorting by Name puts Apple, Fig and Plum
		// in order, though they were created as Plum, Apple, Fig. The [^$]* runs only skip text
		// between the names, so the regex checks just their order.
		string list = site.Send("/Product.mvc/list?sort=Name&Category=1").Body;

		Assert.Contains("The item was successfully created!", list);
		Assert.Matches("Apple[^$]*Fig[^$]*Plum", list);
		Assert.DoesNotContain("Almond", list);
	}

	[Fact]
	public void ShowRendersTheFieldsWithTheParentAndChildrenLinks()
	{
		Create(3, false, "Pear");

		string product = site.Send("/Product.mvc/show/30").Body, category = site.Send("/Category.mvc/show/3").Body;

		Assert.Contains("<th>Name</th><td>Pear", product);
		// The product page links to its parent category's show page, and the category page links
		// to the product list filtered by its own id.
		Assert.Contains("<a href=\"/Category.mvc/show/3\">C3</a>", product);
		Assert.Contains("<a href=\"/Product.mvc/list?Category=3\">Products</a>", category);
	}

	[Fact]
	public void NewPageRendersItsFormThroughTheHelpers()
	{
		string page = site.Send("/Product.mvc/new").Body;

		Assert.Contains("<form action=\"/Product.mvc/Create\" method=post >", page);
		Assert.Contains("<input id=\"Name\" name=\"Name\" size=\"20\"  value=\"\">", page);
		Assert.Contains("<textarea id=\"Description\" name=\"Description\"", page);
		Assert.Contains("<input id=\"formSubmit\" name=\"formSubmit\" size=\"20\" type=\"hidden\"  value=\"1\">", page);
	}

	[Fact]
	public void LoginSetsTheCookieAndLogoutClearsIt()
	{
		Assert.Contains("<input type=password id=\"password\"", site.Send("/Account.mvc/Login").Body);
		// A wrong password sends the browser back to Login without a cookie.
		Assert.Equal("/Account.mvc/Login", site.Send("/Account.mvc/Authenticate", "Username=admin&password=wrong").Location);

		SiteServer.Answer login = site.Send("/Account.mvc/Authenticate", "Username=admin&password=shop-admin-1");
		Assert.Equal("/", login.Location);
		// The page at / shows the user name only when the login cookie is sent back, so the
		// server's client must carry cookies from one request to the next.
		Assert.Contains("admin <a href=\"/Account.mvc/Logout\">", site.Send("/").Body);

		Assert.Equal("/", site.Send("/Account.mvc/Logout").Location);
		Assert.Contains("Log in</a>", site.Send("/").Body);
	}

	[Fact]
	public void BuddyAndXmlMetadataShowOnThePage()
	{
		Create(4, false, "Kiwi");

		string page = site.Send("/Product.mvc/show/40").Body;

		// Price 1 shows through the "{0} EUR" format, and the empty Description shows the null
		// display text; both settings come from the site's metadata.
		Assert.Contains("<th>Price</th><td>1 EUR", page);
		Assert.Contains("<th>Description</th><td>(no description)", page);
	}

	[Fact]
	public void InvalidFieldsBringTheFormBackWithTheMessageAndWhatWasTyped()
	{
		Create(5, false);
		// An empty name and a non-numeric price send the form back to New. There the message
		// shows, the typed description comes back trimmed and HTML-encoded, and category 5 stays
		// selected.
		Assert.Equal("/Product.mvc/new", Post("/Product.mvc/Create", "Id=50&Name=&Description=+x+%3E+y+&Price=abc&Category=5").Location);
		string page = site.Send("/Product.mvc/new").Body;
		Assert.Contains("A product needs a name", page);
		Assert.Contains("value=\"abc\">\n<span class=\"error\">abc is not a valid value for Decimal.", page);
		Assert.Contains(">x &gt; y</textarea>", page);
		Assert.Contains("<option value=\"5\" selected>", page);

		Post("/Product.mvc/Create", "Id=51&Name=Fig&Price=10000.5&Category=5");
		// 10000.5 lies above the allowed 1 to 10000, so the product is not stored and showing id
		// 51 fails with 500.
		Assert.Contains("value=\"10000.5\">\n<span class=\"error\">Must be between 1 and 10000</span>", site.Send("/Product.mvc/new").Body);
		Assert.Equal(500, site.Send("/Product.mvc/show/51").Status);
	}

	[Fact]
	public void ReturnPathIsFollowedOnlyWhenLocal()
	{
		Create(6, false);

		// A local returnPath is followed. An absolute URL and a path starting with two slashes are
		// ignored, and the create falls back to the product list.
		Assert.Equal("/Category.mvc/show/6", Post("/Product.mvc/Create?returnPath=%2FCategory.mvc%2Fshow%2F6", "Id=60&Name=Lime&Price=1&Category=6").Location);
		Assert.Equal("/Product.mvc/list", Post("/Product.mvc/Create?returnPath=http%3A%2F%2Fexample.com%2F", "Id=61&Name=Date&Price=1&Category=6").Location);
		Assert.Equal("/Product.mvc/list", Post("/Product.mvc/Create?returnPath=%2F%2Fexample.com%2F", "Id=62&Name=Date&Price=1&Category=6").Location);
	}

	[Fact]
	public void EditUpdateAndDestroySayWhatTheyDid()
	{
		Create(7, false, "Quince");

		Assert.Contains("value=\"Quince\"", site.Send("/Product.mvc/edit/70").Body);
		// Update takes the id in the query string and the fields in the body, then redirects to
		// the row's show page.
		Assert.Equal("/Product.mvc/show/70", Post("/Product.mvc/Update?id=70", "Name=Quinces&Description=Sour&Price=5&Category=7").Location);
		string shown = site.Send("/Product.mvc/show/70").Body;
		Assert.Contains("The update was successful!", shown);
		Assert.Contains("<th>Description</th><td>Sour", shown);

		// Destroy runs on a plain GET, redirects to the list with its message, and afterwards the
		// row's show page fails with 500.
		Assert.Equal("/Product.mvc/list", site.Send("/Product.mvc/destroy/70").Location);
		Assert.Contains("The item was successfully deleted!", site.Send("/Product.mvc/list").Body);
		Assert.Equal(500, site.Send("/Product.mvc/show/70").Status);
	}

	[Fact]
	public void ALockedEntityRefusesUpdateAndDestroy()
	{
		Create(8, true);

		// The locked category answers 500 to both update and destroy, and its name stays C8.
		Assert.Equal(500, Post("/Category.mvc/Update?id=8", "Name=Changed&Locked=false").Status);
		Assert.Equal(500, site.Send("/Category.mvc/destroy/8").Status);
		Assert.Contains("<th>Name</th><td>C8", site.Send("/Category.mvc/show/8").Body);
	}
}
