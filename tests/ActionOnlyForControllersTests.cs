/*
 * Starts the site once behind a shared SiteServer and checks, through real HTTP requests, how a
 * path picks a controller and action, when the ao route redirects or renders About, what answers
 * 404 and how links are built. Each test only sends requests and inspects the status, body or
 * Location of the answer.
 */
using System;
using Xunit;

/// <summary>
/// xUnit builds this fixture once for the class and disposes it after the class's last test, so
/// every test talks to the same running server.
/// </summary>
public class ActionOnlyForControllersSite : IDisposable
{
	public readonly SiteServer Site = new SiteServer("003_ActionOnlyForControllers/src");
	public void Dispose() { Site.Dispose(); }
}

public class ActionOnlyForControllersTests : IClassFixture<ActionOnlyForControllersSite>
{
	private const string ControllerText = "我在Controller中输出了一串字符";
	private readonly SiteServer site;

	public ActionOnlyForControllersTests(ActionOnlyForControllersSite fixture)
	{
		site = fixture.Site;
	}

	/// <summary>
	/// The controller writes its text before the view renders, so the body must begin with that
	/// text followed at once by the doctype.
	/// </summary>
	private void AssertAboutView(SiteServer.Answer answer)
	{
		Assert.Equal(200, answer.Status);
		Assert.StartsWith(ControllerText + "<!DOCTYPE html>", answer.Body);
		Assert.Contains("<h2>About</h2>", answer.Body);
	}

	[Theory]
	[InlineData("/Default.aspx")]
	[InlineData("/Home.mvc")]
	[InlineData("/Home.mvc/Index")]
	public void HomePageRendersTheIndexViewInTheMaster(string path)
	{
		SiteServer.Answer answer = site.Send(path);

		Assert.Equal(200, answer.Status);
		Assert.Contains("<div id=\"menu\">", answer.Body);
		Assert.Contains("<h2>Index</h2>", answer.Body);
	}

	[Fact]
	public void AboutWritesTheTextThenTheView()
	{
		AssertAboutView(site.Send("/Home.mvc/About"));
	}

	[Fact]
	public void AoRouteRedirectsToALocalPath()
	{
		// With 1 in the first parameter and an escaped local path as the last segment, the request
		// is redirected to that path, decoded.
		SiteServer.Answer answer = site.Send("/Home.mvc/1.html/About/0/%2FHome.mvc%2FIndex");

		Assert.Equal(302, answer.Status);
		Assert.Equal("/Home.mvc/Index", answer.Location);
	}

	[Fact]
	public void AoRouteWithoutAPathRedirectsToTheReferrerOfEachRequest()
	{
		// The third request carries no referrer and renders About, so the referrer of one request
		// does not carry over to the next.
		Assert.Equal("/Home.mvc/Index", site.Send("/Home.mvc/1.html/About", referrer: site.Url + "/Home.mvc/Index").Location);
		Assert.Equal("/Default.aspx?x=1", site.Send("/Home.mvc/1.html/About", referrer: site.Url + "/Default.aspx?x=1").Location);
		AssertAboutView(site.Send("/Home.mvc/1.html/About"));
	}

	[Theory]
	[InlineData("/Home.mvc/1.html/About/0/http%3A%2F%2Fexample.com%2F")]
	[InlineData("/Home.mvc/1.html/About/0/%2F%2Fexample.com%2F")]
	[InlineData("/Home.mvc/0.html/About/0/%2FHome.mvc%2FIndex")]
	public void AoRouteRendersAboutForAForeignPathOrAoZero(string path)
	{
		AssertAboutView(site.Send(path));
	}

	[Fact]
	public void AboutWithoutRenderViewWritesOnlyTheText()
	{
		SiteServer.Answer answer = site.Send("/Home.mvc/About_WithoutRV");

		Assert.Equal(200, answer.Status);
		Assert.Equal(ControllerText + ",但是不执行RenderView/RedirectToAction", answer.Body);
	}

	[Fact]
	public void RouteValuesAreMatchedWithoutRegardToCase()
	{
		AssertAboutView(site.Send("/home.MVC/about"));
	}

	[Theory]
	[InlineData("/Home.mvc/Missing")]
	[InlineData("/Nobody.mvc/Index")]
	[InlineData("/Home.mvc/About/1/extra")]
	public void WhatNoRouteControllerOrActionAnswersIsNotFound(string path)
	{
		// Each path fails at a different step: an action the controller lacks, a name with no
		// Controller type, or more segments than a route takes.
		Assert.Equal(404, site.Send(path).Status);
	}

	[Fact]
	public void UrlsAreBuiltFromTheFirstRouteThatTheValuesFill()
	{
		// UrlHelper.Action returns the first route whose Build accepts the values, and trailing
		// segments left at their defaults are dropped, so nothing follows About in the link.
		Assert.Contains("<a href=\"/Home.mvc/About\">", site.Send("/Home.mvc").Body);
	}
}
