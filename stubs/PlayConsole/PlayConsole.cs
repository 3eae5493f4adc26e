// Stand-in for Google's sign-in page and the Google Play developer console, on http://127.0.0.1:PORT/ (PORT
// from the first argument, 8080 when none). It serves a sign-in form and a one-page console (console.html)
// shaped to what src/GooglePlay.cs looks up, keeps the developer account's apps in memory, prints one line per
// action and shows its state as JSON at GET /api/apps.
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
/// Any Email value signs in here and the password is never read, unlike Google's sign-in, which
/// checks the password; the other actions never look at signedIn either.
/// </summary>
public static class PlayConsole {

	static string signedIn;
	static readonly Dictionary<string, Dictionary<string, object>> apps = new ();
	static readonly string page = new StreamReader (typeof (PlayConsole).Assembly.GetManifestResourceStream ("console.html")).ReadToEnd ();

	public static void Main(string[] args)
	{
		Start (args.Length > 0 ? int.Parse (args[0]) : 8080);
		Thread.Sleep (Timeout.Infinite);
	}

	public static void Start(int port)
	{
		var listener = new HttpListener ();
		listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		listener.Start ();
		Console.WriteLine ("Play console stand-in on http://127.0.0.1:" + port + "/");
		new Thread (() => {
			while (true)
				Serve (listener.GetContext ());
		}) { IsBackground = true }.Start ();
	}

	static void Serve(HttpListenerContext context)
	{
		var request = context.Request;
		var action = request.HttpMethod + " " + request.Url.AbsolutePath;
		var key = request.QueryString["app"];
		var body = new MemoryStream ();
		request.InputStream.CopyTo (body);
		body.Position = 0;
		string answer = "", type = "text/html; charset=utf-8";
		try {
			// An unknown app key throws KeyNotFoundException and the request is answered with 400
			// by the catch below, where the real console would show its own error page.
			var app = key == null || action == "POST /api/create" ? null : apps[key];
			switch (action) {
			case "GET /ServiceLogin":
				answer = "<form method=post><input id=Email name=Email><input id=Passwd name=Passwd type=password><button>Sign in</button></form>";
				break;
			case "POST /ServiceLogin":
				signedIn = HttpUtility.ParseQueryString (Encoding.UTF8.GetString (body.ToArray ()))["Email"];
				Console.WriteLine ("signed in: " + signedIn);
				context.Response.Redirect ("/apps/publish/v2/");
				break;
			case "GET /apps/publish/v2/":
				answer = page;
				break;
			case "GET /api/apps":
				answer = JsonSerializer.Serialize (new { signedIn, apps });
				type = "application/json";
				break;
			case "POST /api/create":
				apps[key] = new () { ["title"] = key };
				Console.WriteLine ("created draft: " + key);
				break;
			case "POST /api/apk":
				var apk = new Dictionary<string, object> { ["name"] = request.QueryString["name"], ["size"] = body.Length };
				if (app.ContainsKey ("apk")) {
					app["newApk"] = apk;
					Console.WriteLine ("new APK for " + key + ": " + apk["name"] + ", " + body.Length + " bytes");
					break;
				}
				// The first APK names the app: from then on it is keyed by the APK's package.
				var manifest = new StreamReader (new ZipArchive (body).GetEntry ("AndroidManifest.xml").Open ()).ReadToEnd ();
				answer = Regex.Match (manifest, "package=\"([^\"]+)\"").Groups[1].Value;
				apps.Remove (key);
				apps[answer] = app;
				app["apk"] = apk;
				app["versions"] = 1;
				Console.WriteLine ("first APK for " + key + ": " + apk["name"] + ", " + body.Length + " bytes, package " + answer);
				break;
			case "POST /api/publishnow":
				app["apk"] = app["newApk"];
				app.Remove ("newApk");
				app["versions"] = (int) app["versions"] + 1;
				Console.WriteLine ("published APK version " + app["versions"] + " of " + key);
				break;
			case "POST /api/image":
				app[request.QueryString["slot"]] = body.Length;
				Console.WriteLine ("image " + request.QueryString["slot"] + " for " + key + ": " + body.Length + " bytes");
				break;
			case "POST /api/save":
				var fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (body);
				foreach (var field in fields)
					app[field.Key] = field.Value;
				Console.WriteLine ("saved " + string.Join (", ", fields.Keys) + " of " + key);
				break;
			default:
				context.Response.StatusCode = 404;
				break;
			}
		} catch (Exception e) {
			Console.WriteLine ("refused " + action + " for " + key + ": " + e.Message);
			context.Response.StatusCode = 400;
		}
		context.Response.ContentType = type;
		context.Response.OutputStream.Write (Encoding.UTF8.GetBytes (answer));
		context.Response.Close ();
	}
}
