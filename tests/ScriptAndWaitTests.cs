/*
 * Checks GooglePlay's script builders and wait helpers in a real Chrome against small pages passed
 * as data URLs. xUnit creates a new instance, and so a new driver, for each test, and Dispose
 * quits that driver.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Xunit;

public class ScriptAndWaitTests : IDisposable {

	readonly IWebDriver driver = new ChromeDriver ();

	public void Dispose()
	{
		driver.Quit ();
	}

	void Open(string html)
	{
		// The HTML is escaped so that characters such as # and % stay part of the page.
		driver.Navigate ().GoToUrl ("data:text/html," + Uri.EscapeDataString (html));
	}

	[Fact]
	public void ScriptBuildersChangeTheFirstNodeOfTheXPath()
	{
		Open ("<p>a</p><p>b</p><p id=h style=display:none>c</p><button onclick=\"this.textContent='hit'\">go</button>");
		var js = (IJavaScriptExecutor) driver;
		js.ExecuteScript (GooglePlay.JSToDisableByXPath ("//p"));
		js.ExecuteScript (GooglePlay.JSToEnableByXPath ("//p[@id='h']"));
		js.ExecuteScript (GooglePlay.JSToResizeByXPath ("//p[2]", 200, 100));
		js.ExecuteScript (GooglePlay.JSToClickByXPath ("//button"));
		var p = driver.FindElements (By.TagName ("p"));
		// The assertions expect each builder to act on the first match only: //p hides just the
		// first paragraph. The enable script on h shows the hidden third one.
		Assert.False (p[0].Displayed);
		Assert.True (p[1].Displayed);
		Assert.True (p[2].Displayed);
		Assert.Equal ("200px 100px", js.ExecuteScript ("var s = document.getElementsByTagName('p')[1].style; return s.width + ' ' + s.height;"));
		Assert.Equal ("hit", driver.FindElement (By.TagName ("button")).Text);
	}

	[Fact]
	public void WaitForXpathExistsWaitsForALateNodeAndTimesOutWithoutOne()
	{
		// The b node appears after about one second, within the 5-second wait. No i node ever
		// appears, so the 1-second wait throws.
		Open ("<script>setTimeout(function () { document.body.innerHTML = '<b>late</b>'; }, 1000);</script>");
		GooglePlay.WaitForXpathExists ("//b", driver, 5);
		Assert.Throws<WebDriverTimeoutException> (() => GooglePlay.WaitForXpathExists ("//i", driver, 1));
	}

	[Fact]
	public void VisibleAndEnabledWaitsForAnEnabledButtonAndIsFalseForHiddenOrDisabled()
	{
		Open ("<button id=d disabled>d</button><button id=h style=display:none>h</button>"
			+ "<script>setTimeout(function () { document.getElementById('d').disabled = false; }, 1000);</script>");
		// A hidden button and a disabled button both count as not visible and enabled. The
		// disabled one is enabled after about one second, so the 5-second wait then succeeds.
		Assert.False (GooglePlay.IsVisibleAndEnabledByXPath ("//button[@id='h']", driver));
		Assert.False (GooglePlay.IsVisibleAndEnabledByXPath ("//button[@id='d']", driver));
		GooglePlay.WaitForXpathVisibleAndEnabled ("//button[@id='d']", driver, 5);
		Assert.True (GooglePlay.IsVisibleAndEnabledByXPath ("//button[@id='d']", driver));
	}
}
