using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class ConsoleTests {

	static string console;

	// Starts the console stand-in on a free loopback port and points GooglePlay at it before GooglePlay is used.
	[ModuleInitializer]
	internal static void StartConsole()
	{
		// Binding port 0 lets the system pick a free port, which is read and released so the
		// console can listen on it.
		var free = new TcpListener (IPAddress.Loopback, 0);
		free.Start ();
		var port = ((IPEndPoint) free.LocalEndpoint).Port;
		free.Stop ();
		PlayConsole.Start (port);
		console = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable ("PLAY_LOGIN_PAGE", console + "/ServiceLogin");
		Environment.SetEnvironmentVariable ("PLAY_CONSOLE_URL", console + "/apps/publish/v2/?dev_acc=1&pli=1");
		// The UnityEngine stub builds Application.dataPath from the current directory, so this
		// makes Assets resolve to the Assets folder under the test output directory.
		Directory.SetCurrentDirectory (AppContext.BaseDirectory);
	}

	// GooglePlay always uploads Assets/AppStore/slots.apk: this writes it with the given package.
	static void WriteApk(string package, string filler = "")
	{
		// ZipArchiveMode.Create fails on an existing file, so the previous test's APK is removed
		// first.
		File.Delete ("Assets/AppStore/slots.apk");
		using var zip = ZipFile.Open ("Assets/AppStore/slots.apk", ZipArchiveMode.Create);
		using var manifest = new StreamWriter (zip.CreateEntry ("AndroidManifest.xml").Open ());
		// The filler makes a later APK a different size, so size checks can tell a new upload from
		// the old one.
		manifest.Write ("<manifest package=\"" + package + "\" />" + filler);
	}

	static string State()
	{
		return new HttpClient ().GetStringAsync (console + "/api/apps").Result;
	}

	static JsonElement? App(string package)
	{
		// Gives null when no app is stored under that package. The console keys an app by its
		// APK's package only after the first upload.
		return JsonDocument.Parse (State ()).RootElement.GetProperty ("apps").TryGetProperty (package, out var app) ? app : null;
	}

	static long Size(string file)
	{
		return new FileInfo ("Assets/AppStore/" + file).Length;
	}

	static void AssertPublished(string package, string title, string description)
	{
		var app = App (package).Value;
		string Text(string name) => app.GetProperty (name).ToString ();
		// JsonElement.ToString gives "True" for a JSON true.
		Assert.Equal ("True", Text ("published"));
		Assert.Equal (new[] { title, description, "Games", "Cards", "Medium maturity", "True", "True" },
			new[] { "title", "description", "type", "category", "rating", "political", "religion" }.Select (Text));
		Assert.Equal (new[] { Size ("shot1.png"), Size ("shot2.png"), Size ("icon.png") },
			new[] { "screenshot1", "screenshot2", "icon" }.Select (image => app.GetProperty (image).GetInt64 ()));
		var countries = app.GetProperty ("countries").EnumerateArray ().Select (c => c.GetString ()).ToList ();
		// Expects exactly 142 countries, none of them Korea.
		Assert.Equal (142, countries.Count);
		Assert.DoesNotContain (countries, c => c.Contains ("Korea"));
		Assert.Equal ("slots.apk", app.GetProperty ("apk").GetProperty ("name").GetString ());
		Assert.Equal (Size ("slots.apk"), app.GetProperty ("apk").GetProperty ("size").GetInt64 ());
	}

	[Fact]
	public void PublishTwoApps()
	{
		WriteApk ("com.example.alpha");
		GooglePlay.Publish ("com.example.alpha", "Alpha", "The first game");
		AssertPublished ("com.example.alpha", "Alpha", "The first game");
		WriteApk ("com.example.beta", "<!-- a larger APK -->");
		GooglePlay.Publish ("com.example.beta", "Beta", "The second game");
		AssertPublished ("com.example.beta", "Beta", "The second game");
		// The second publish must leave the first app's stored fields as they were.
		Assert.Equal ("Alpha", App ("com.example.alpha").Value.GetProperty ("title").GetString ());
	}

	[Fact]
	public void PublishOfAnotherPackageThanTheApksStopsAtPricing()
	{
		WriteApk ("com.example.gamma");
		// Here the APK's package is gamma, not the package passed in, so the flow times out. The
		// console then has no app under the passed package, and the gamma draft is never
		// published.
		Assert.Throws<WebDriverTimeoutException> (() => GooglePlay.Publish ("com.example.other", "Gamma", "Not this one"));
		Assert.Null (App ("com.example.other"));
		Assert.False (App ("com.example.gamma").Value.TryGetProperty ("published", out _));
	}

	[Fact]
	public void ResumeAfterStepCallsUploadedTheApk()
	{
		WriteApk ("com.example.delta");
		// Runs the flow's first steps by hand up to the APK upload, so that the resume flow starts
		// from a draft that already has its APK.
		var driver = new ChromeDriver ();
		GooglePlay.Login (driver);
		GooglePlay.CreateApplication (driver, "Delta");
		driver.Navigate ().GoToUrl (console + "/apps/publish/v2/");
		GooglePlay.UploadAPK (driver, "Delta");
		driver.Quit ();
		GooglePlay.ResumeAfterUploadSucceeded ("com.example.delta", "Delta", "A resumed game");
		AssertPublished ("com.example.delta", "Delta", "A resumed game");
	}

	[Fact]
	public void UpdateUploadsANewApkAndTheListing()
	{
		WriteApk ("com.example.epsilon");
		GooglePlay.Publish ("com.example.epsilon", "Epsilon", "Before the update");
		// A second APK with the same package goes to newApk and publishnow moves it to apk, which
		// makes versions 2 and the size the new file's size.
		WriteApk ("com.example.epsilon", "<!-- the second version -->");
		GooglePlay.Update ("com.example.epsilon", "Epsilon", "After the update");
		var app = App ("com.example.epsilon").Value;
		Assert.Equal (2, app.GetProperty ("versions").GetInt32 ());
		Assert.Equal (Size ("slots.apk"), app.GetProperty ("apk").GetProperty ("size").GetInt64 ());
		Assert.Equal ("After the update", app.GetProperty ("description").GetString ());
	}

	[Fact]
	public void UpdateOfAPackageTheAccountLacksStopsAtTheApkPage()
	{
		var before = State ();
		var timeout = Assert.Throws<WebDriverTimeoutException> (() => GooglePlay.Update ("com.example.unknown", "Unknown", "Nothing"));
		// The timeout must come from the wait in WaitForXpathExists, and the whole console state
		// must be unchanged.
		Assert.Contains ("WaitForXpathExists", timeout.StackTrace);
		Assert.Equal (before, State ());
	}
}
