/*
 * Drives a maximized Chrome browser through Selenium to publish or update an app in the Google
 * Play developer console, clicking, typing and uploading files the way a person would. Each public
 * entry point opens its own driver, calls Login first, runs its page steps in a fixed order and
 * quits the driver in a finally block. The steps share only the driver and the static settings.
 * Each step either navigates to a console page built from baseURl, a page fragment, appPrefix and
 * the app name, or relies on the page the previous step left open. Waits poll for page text, and
 * fixed pauses come from waits that can never succeed.
 */
using UnityEngine;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using System;


public class GooglePlay {

	/// <summary>
	/// Read once when the class is first used; the built-in default applies only when the
	/// environment variable is unset.
	/// </summary>
	static string loginPage = Environment.GetEnvironmentVariable ("PLAY_LOGIN_PAGE") ?? "https://accounts.google.com/ServiceLogin";
	static string baseURl = Environment.GetEnvironmentVariable ("PLAY_CONSOLE_URL") ?? "https://play.google.com/apps/publish/v2/?dev_acc=YOUR_DEVELOPER_ACCOUNT_ID&pli=1";
	/// <summary>
	/// The page fragments below are appended to baseURl and followed by appPrefix and the app name
	/// to select one console page for one app.
	/// </summary>
	static string apkPage = "#ApkPlace";
	static string marketPage = "#MarketListingPlace";
	static string pricingPage = "#PricingPlace";

	/// <summary>
	/// Typed into the login form by Login.
	/// </summary>
	static string username = "publisher@mail.example";
	static string password = "YOUR_PASSWORD";
	/// <summary>
	/// Joins a page fragment to an app name: for app name demo the APK page URL ends in
	/// #ApkPlace:p=demo.
	/// </summary>
	static string appPrefix = ":p=";

	string currentApp = "Autogenerate";

	/// <summary>
	/// Full first-time flow. UploadAPK is told it is already on the page because CreateApplication
	/// ends on the upload screen. GoLive does not navigate, so it depends on PopulateStoreListing
	/// leaving the saved listing page open.
	/// </summary>
	public static void Publish(string appName, string humanReadableName, string description)
	{
		var options = new ChromeOptions();
		options.AddArgument("--start-maximized");
		IWebDriver driver = new ChromeDriver(options);

		try
		{
			Login (driver);
			CreateApplication (driver, humanReadableName);
			UploadAPK (driver, appName, true);
			PricingAndDistribution (driver, appName);
			PopulateStoreListing (driver, appName, humanReadableName, description);
			GoLive (driver, appName);
		}
		finally
		{
			// Runs on success or on any exception, so the browser and driver process are closed
			// even when a step times out.
			driver.Quit ();
		}
	}

	/// <summary>
	/// Same as Publish but skips creating the app and uploading the APK, for reruns after an
	/// earlier run got that far.
	/// </summary>
	public static void ResumeAfterUploadSucceeded(string appName, string humanReadableName, string description)
	{
		var options = new ChromeOptions();
		options.AddArgument("--start-maximized");
		IWebDriver driver = new ChromeDriver(options);

		try
		{
			Login (driver);
			PricingAndDistribution (driver, appName);
			PopulateStoreListing (driver, appName, humanReadableName, description);
			GoLive (driver, appName);
		}
		finally
		{
			driver.Quit ();
		}
	}

	/// <summary>
	/// Uploads and publishes a new APK for an existing app, then rewrites its store listing;
	/// pricing and GoLive are not run.
	/// </summary>
	public static void Update(string appName, string humanReadableName, string description)
	{
		var options = new ChromeOptions();
		options.AddArgument("--start-maximized");
		IWebDriver driver = new ChromeDriver(options);

		try
		{
			Login (driver);
			NavigateToExistingApp (driver, humanReadableName, appName);
			PopulateStoreListing (driver, appName, humanReadableName, description);
		}
		finally
		{
			driver.Quit ();
		}
	}

	/// <summary>
	/// Fills the login form found by the element ids Email and Passwd. Submit on the password field
	/// submits its form, and the next step navigates straight away without waiting for the login to
	/// finish.
	/// </summary>
	public static void Login(IWebDriver driver)
	{
		driver.Navigate ().GoToUrl (loginPage);
		var username = driver.FindElement (By.Id ("Email"));
		username.SendKeys (GooglePlay.username);

		var password = driver.FindElement (By.Id ("Passwd"));
		password.SendKeys (GooglePlay.password);
		password.Submit ();
	}

	public static void NavigateToExistingApp(IWebDriver driver, string humanReadableName, string appName)
	{
		Debug.Log ("human r: " + humanReadableName + " appname: " + appName);
		// Opens the APK page of the existing app and waits up to 3 seconds for the upload button.
		driver.Navigate ().GoToUrl (baseURl + apkPage + appPrefix + appName);
		WaitForXpathExists ("(//button/div[contains(text(),'Upload new APK')])", driver, 3);
		var uploadNew = driver.FindElement (By.XPath ("(//button/div[contains(text(),'Upload new APK')])"));

		uploadNew.Click ();
		WaitForXpathExists ("(//input[@type='file'])[1]", driver, 3);
		 
		Debug.Log ("Unhiding inputs");

		// This makes the un-filled-in file inputs visible on the page, since they're listed in order
		String unhide = "var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );"
			+ "var thisNode = iterator.iterateNext();" +
			"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block'; " +
			"thisNode.style.height = \"200px\"; thisNode.style.width = \"10px\"; thisNode.style.opacity = 1; thisNode.style.border = '1px solid red';";

		Debug.Log (unhide);
		var js = driver as IJavaScriptExecutor;
		// Selenium only types into a file input the user could see, so the script makes the first
		// file input in document order visible and sized before the path is sent.
		js.ExecuteScript (unhide);

		WaitForXpathVisibleAndEnabled ("(//input[@type='file'])[1]", driver, 3);
		var apkInput = driver.FindElement(By.XPath("(//input[@type='file'])[1]"));
		// Turns the Unity data path into a Windows-style path: C:/Game/Assets becomes
		// C:\Game\Assets\AppStore\slots.apk.
		apkInput.SendKeys (Application.dataPath.Replace("/", "\\") + "\\AppStore\\slots.apk");

		// Allows up to 600 seconds for the upload to finish and the second matching Publish now
		// button to become usable. The button is then clicked through script on its inner div
		// rather than through a Selenium click.
		WaitForXpathVisibleAndEnabled ("(//button[div[contains(text(),'Publish now')]])[2]", driver, 600);
		js.ExecuteScript (JSToClickByXPath("(//button/div[contains(text(),'Publish now')])[2]"));
	}

	public static void CreateApplication(IWebDriver driver, string humanReadableName)
	{
		driver.Navigate ().GoToUrl (baseURl);

		//first wait for the "Add new" buttone to appear - we can't modify anything before that
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		// WebDriverWait ignores element-not-found errors while polling, so this returns once the
		// element exists or throws a timeout after 10 seconds.
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//button/div[contains(text(),'Add new')])"));
			});

		var addButton = driver.FindElement (By.XPath ("(//button/div[contains(text(),'Add new')])"));
		addButton.Click ();
				
		wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//button/div[contains(text(),'Add new')])"));
			});

		// A fixed 2-second pause: a condition that is always false makes the wait time out, and
		// the catch swallows the timeout.
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(2));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		
		
		// The first input matching this path is taken as the title box, so the result depends on
		// the dialog's layout after the pause.
		var titleBox = driver.FindElement(By.XPath("//div/div/input"));
		titleBox.Clear ();
		titleBox.SendKeys (humanReadableName);

		var uploadApkButton = driver.FindElement(By.XPath("(//button/div[contains(text(),'Upload APK')])"));
		uploadApkButton.Click ();

		wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//div[contains(text(),'Upload')])"));
			});

		Debug.Log ("Create application now");
	}

	/// <summary>
	/// Pass alreadyOnPage as true only when the browser already shows the new app's upload page, as
	/// it does after CreateApplication.
	/// </summary>
	public static void UploadAPK(IWebDriver driver, string app, bool alreadyOnPage = false)
	{
		//We don't always go to this URL - pass alreadyOnPage as true if you don't
		if (!alreadyOnPage) {
			driver.Navigate ().GoToUrl (baseURl + apkPage + appPrefix + app);

			//make sure we're on the page before doing anything
			WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
			wait.Until<IWebElement>((d) =>
				{
					return d.FindElement(By.XPath("(//button/div[contains(text(),'Upload your first')])"));
				});
		}

		//need to also wait here since on a new app this is the first place we come and the prior call will return
		//immediately since we're already on the page
		WebDriverWait wait3 = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		wait3.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//button/div[contains(text(),'Upload your first')])"));
			});

		// A fixed 4-second pause before clicking, so the button found above has time to respond.
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(4));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}

		var uploadFirst = driver.FindElement(By.XPath("(//button/div[contains(text(),'Upload your first')])"));
		uploadFirst.Click ();

		//once the upload button works, look for the inputs - they won't be visible below
		WebDriverWait wait2 = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		// Waits only for the file input to exist, because it is still hidden at this point.
		wait2.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//input[@type='file'])[1]"));
			});
			
		Debug.Log ("unhiding inputs");

		// This makes the un-filled-in file inputs visible on the page, since they're listed in order
		String unhide = "var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );"
			+ "var thisNode = iterator.iterateNext();" +
			"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block'; " +
			"thisNode.style.height = \"200px\"; thisNode.style.width = \"10px\"; thisNode.style.opacity = 1; thisNode.style.border = '1px solid red';";

		Debug.Log (unhide);
		var js = driver as IJavaScriptExecutor;
		js.ExecuteScript (unhide);

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(4));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		Debug.Log ("here");

		var apkInput = driver.FindElement(By.XPath("(//input[@type='file'])[1]"));
		// Sending a path to a file input starts the upload. The file is AppStore\slots.apk under
		// the Windows-style Unity data path.
		apkInput.SendKeys (Application.dataPath.Replace("/", "\\") + "\\AppStore\\slots.apk");
		
		//Also need to wait until this has uploaded or subsequent requests to modify the page will flake out
		wait2 = new WebDriverWait(driver, TimeSpan.FromSeconds(600));
		wait2.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//h4[contains(text(),'Current APK')])"));
			});
	}

	public static void PopulateStoreListing(IWebDriver driver, string app, string humanReadableName, string description)
	{
		driver.Navigate ().GoToUrl (baseURl + marketPage + appPrefix + app);
		
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		// The Not submitting label is used as the sign that the listing form has loaded.
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//label[contains(text(),'Not submitting')])"));
			});
			
		// Each CSS selector takes the first matching control on the page, so the order of fields
		// on the form decides which control gets which value.
		var enterAppName = driver.FindElement(By.CssSelector("input.gwt-TextBox"));
		enterAppName.Clear ();
		enterAppName.SendKeys (humanReadableName);

		var enterAppDescription = driver.FindElement(By.CssSelector("textarea.gwt-TextArea"));
		enterAppDescription.Clear ();
		enterAppDescription.SendKeys (description);

		var appType = driver.FindElement(By.CssSelector("select.gwt-ListBox"));
		// Sending text to a select element picks the option whose text matches what is typed,
		// which sets the list without opening it.
		appType.SendKeys ("Games");

		var category = driver.FindElement(By.XPath("//div[2]/div/select"));
		category.SendKeys ("Cards");

		var age = driver.FindElement(By.XPath("//div[2]/div/div/select"));
		age.SendKeys ("Medium");

		IWebElement ackBox = driver.FindElement(By.XPath("(//input[@type=\"checkbox\"])"));
		ackBox.Click ();
	
		// This makes the un-filled-in file inputs visible on the page, since they're listed in order
		String unhide = "var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );"
			+ "var thisNode = iterator.iterateNext();" +
			"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block'; " +
			"thisNode.style.height = \"200px\"; thisNode.style.width = \"10px\"; thisNode.style.opacity = 1; thisNode.style.border = '1px solid red';" +
				//disable the other languages - the browse buttons are hidden too
				JSToDisableByXPath("//div/div[div/div[div[button[div[contains(text(),'English')]]]]]");

		// Reveals the second file input, then the fifth, by calling iterateNext two and five times
		// on fresh iterators.
		String unhide2 = "var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );" +
				"var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );" +
				"var thisNode = iterator.iterateNext(); thisNode = iterator.iterateNext();" +
				"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block';" +
				"thisNode.style.height = \"200px\"; thisNode.style.width = \"200px\"; thisNode.style.opacity = 1; thisNode.style.border = '1px solid red';" +
				"var iterator = document.evaluate(\"//input[@type='file']\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );" +
				"var thisNode = iterator.iterateNext(); thisNode = iterator.iterateNext(); thisNode = iterator.iterateNext(); thisNode = iterator.iterateNext(); thisNode = iterator.iterateNext();" +
				"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block';" +
				"thisNode.style.height = \"200px\"; thisNode.style.width = \"200px\"; thisNode.style.opacity = 1; thisNode.style.border = '1px solid red';";
		
		Debug.Log (unhide);
		var js = driver as IJavaScriptExecutor;
		js.ExecuteScript (unhide);

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(4));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		
		Debug.Log ("here");
		
		// The XPath indexes here count file inputs in document order from 1.
		var screenshot0 = driver.FindElement(By.XPath("(//input[@type='file'])[1]"));
		screenshot0.SendKeys (Application.dataPath.Replace("/", "\\") + "\\AppStore\\shot1.png");

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(1));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		
		js.ExecuteScript (unhide2);
		var screenshot1 = driver.FindElement(By.XPath("(//input[@type='file'])[2]"));
		screenshot1.SendKeys (Application.dataPath.Replace("/", "\\") + "\\AppStore\\shot2.png");

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(1));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		// The sixth file input in document order receives the icon. The script that follows shows
		// the first h3 heading.
		var icon = driver.FindElement(By.XPath("(//input[@type='file'])[6]"));
		icon.SendKeys (Application.dataPath.Replace("/", "\\") + "\\AppStore\\icon.png");
		js.ExecuteScript (JSToEnableByXPath("//h3"));
		
		// Each of these three waits polls for up to 20 seconds until the src attribute of the
		// third, fifth and eleventh img in the page holds text, as a sign the uploads have shown
		// previews. A wait that times out is logged and the save goes ahead anyway.
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
			w.Until(d => {
				Debug.Log (driver.FindElement(By.XPath("(//img)[3]")).GetAttribute("src")); 
				return driver.FindElement(By.XPath("(//img)[3]")).GetAttribute("src") != String.Empty;
			});
		}
		catch
		{
			Debug.Log ("wait failed");
		}
		
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
			w.Until(d => {
				Debug.Log (driver.FindElement(By.XPath("(//img)[5]")).GetAttribute("src"));
				return driver.FindElement(By.XPath("(//img)[5]")).GetAttribute("src") != String.Empty;});
		}
		catch
		{
			Debug.Log ("wait failed");
		}

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
			w.Until(d => {
				Debug.Log (driver.FindElement(By.XPath("(//img)[11]")).GetAttribute("src"));
				return driver.FindElement(By.XPath("(//img)[11]")).GetAttribute("src") != String.Empty;
				
			});
		}
		catch
		{
			Debug.Log ("wait failed");
		}
		
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(3));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
	
		// Clicks the first button whose div contains Save, then waits up to 30 seconds for a span
		// containing Your application.
		var save = driver.FindElement(By.XPath("//button/div[contains(text(),'Save')]"));
		save.Click ();
		
		wait = new WebDriverWait(driver, TimeSpan.FromSeconds(30));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("//span[contains(text(),'Your application')]"));
			});

		Debug.Log ("Store listing done");
	}

	public static void PricingAndDistribution(IWebDriver driver, string app)
	{	
		driver.Navigate ().GoToUrl (baseURl + pricingPage + appPrefix + app);
		
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("(//label[contains(text(),'Select all countries')])"));
			});
		
		// Clicks Select all countries first and then the Korea label, so the Korea checkbox is
		// toggled from whatever state select-all left it in.
		var all = driver.FindElement(By.XPath("//label[contains(text(),'Select all countries')]"));
		all.Click ();

		var korea = driver.FindElement(By.XPath("//label[contains(text(),'Korea')]"));
		korea.Click ();

		// The 145th and 146th input elements in document order are clicked, so this depends on the
		// exact number of inputs above them on the page.
		var political = driver.FindElement(By.XPath("(//input)[145]"));
		political.Click ();

		var religion = driver.FindElement(By.XPath("(//input)[146]"));
		religion.Click ();

		var save = driver.FindElement(By.XPath("//button/div[contains(text(),'Save')]"));
		save.Click ();
		
		// Saving here is given up to 45 seconds to show the Your application confirmation.
		wait = new WebDriverWait(driver, TimeSpan.FromSeconds(45));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("//span[contains(text(),'Your application')]"));
			});

		Debug.Log ("pricing done");
	}

	/// <summary>
	/// Expects the page left by PopulateStoreListing's save; it does not navigate.
	/// </summary>
	public static void GoLive(IWebDriver driver, string app)
	{
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
		wait.Until<IWebElement>((d) =>
			{
				return d.FindElement(By.XPath("//button/div[contains(text(),'Ready to publish')]"));
			});
			
		//scroll our window to the top so the "Publish" button is visible to click on
		var js = driver as IJavaScriptExecutor;
		// Scrolls to the top so the Ready to publish button can be clicked, then pauses one second
		// before the click.
		js.ExecuteScript ("window.scrollTo(0,0);");

		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(1));
			w.Until(d => false);
		}
		catch
		{
			Debug.Log ("time's up");
		}
		
		var publish = driver.FindElement(By.XPath("//button/div[contains(text(),'Ready to publish')]"));
		publish.Click ();

		// The confirmation span is looked up right after the first click with no wait, so the
		// dialog must already be present.
		var publish2= driver.FindElement(By.XPath("//span[contains(text(),'Publish this app')]"));
		publish2.Click ();
		
		// A publish that does not confirm within 20 seconds is logged, and the timeout goes on to
		// the caller.
		try
		{
			var w = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
			w.Until<IWebElement>((d) =>
				{
					return d.FindElement(By.XPath("//span[contains(text(),'Your application has been')]"));
				});
		}
		catch
		{
			Debug.Log ("publish failed");
			throw;
		}

		Debug.Log ("done publishing");
	}

	/// <summary>
	/// Builds a script that hides the first node matching xpath. The xpath is placed inside double
	/// quotes in the script, so callers write string literals in it with single quotes.
	/// </summary>
	public static string JSToDisableByXPath(string xpath)
	{
		return "var iterator = document.evaluate(\"" + xpath + "\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );" +
		"var thisNode = iterator.iterateNext(); " +
		"thisNode.style.visibility = 'hidden'; thisNode.style.display = 'none';" ;
	}

	/// <summary>
	/// Builds a script that shows the first node matching xpath as a block. The same quoting rule
	/// as JSToDisableByXPath applies.
	/// </summary>
	public static string JSToEnableByXPath(string xpath)
	{
		return "var iterator = document.evaluate(\"" + xpath + "\", document, null, XPathResult.ORDERED_NODE_ITERATOR_TYPE, null );" +
		 "var thisNode = iterator.iterateNext(); " +
		"thisNode.style.visibility = 'visible'; thisNode.style.display = 'block';" ;
	}

	/// <summary>
	/// Builds a script that sets the size of the first matching node: width 200 and height 100 give
	/// 200px and 100px.
	/// </summary>
	public static string JSToResizeByXPath(string xpath, int width, int height)
	{
		return "var node= document.evaluate(\"" + xpath + "\", document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null ).singleNodeValue; node.style.width = '" + width + "px';  " + 
							"node.style.height = '" + height + "px';";
	}

	/// <summary>
	/// Builds a script that calls click() on the first matching node, which is not subject to
	/// Selenium's own visibility checks on clicks.
	/// </summary>
	public static string JSToClickByXPath(string xpath)
	{
		return "var node= document.evaluate(\"" + xpath + "\", document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null ).singleNodeValue; node.click();";
	}
	
	/// <summary>
	/// Returns once an element matches xpath, polling up to time seconds; a timeout is thrown
	/// otherwise.
	/// </summary>
	public static void WaitForXpathExists(string xpath, IWebDriver driver, int time)
	{
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(time));
		wait.Until<IWebElement>((d) =>
			{
				return driver.FindElement(By.XPath(xpath));
			});
	}

	/// <summary>
	/// Polls until the first match is displayed and enabled. Because not-found errors are ignored
	/// during the wait, this also waits for the element to exist.
	/// </summary>
	public static void WaitForXpathVisibleAndEnabled(string xpath, IWebDriver driver, int time)
	{
		WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(time));
		wait.Until<bool>((d) =>
			{
				return IsVisibleAndEnabledByXPath(xpath, driver);
			});
	}

	public static bool IsVisibleAndEnabledByXPath(string xpath, IWebDriver driver)
	{
		var element = driver.FindElement(By.XPath(xpath));
		return element.Displayed && element.Enabled;
	}
}
