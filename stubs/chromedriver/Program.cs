// Stand-in for Chrome on the Windows desktop: an executable named chromedriver that Selenium finds before
// Debian's. It starts /usr/bin/chromedriver on another port and passes every request and answer through
// unchanged, but for two things: a send-keys text that is a Windows-style absolute path gets its backslashes
// turned into slashes, and, when run as root, a new session gets --no-sandbox among its chrome args.
// It ends, with Debian's chromedriver and its Chromium, on /shutdown and when the process that started it is gone.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var port = args.First (a => a.StartsWith ("--port=")).Substring ("--port=".Length);
var free = new TcpListener (IPAddress.Loopback, 0);
free.Start ();
var innerPort = ((IPEndPoint) free.LocalEndpoint).Port;
free.Stop ();

var client = new HttpClient { BaseAddress = new Uri ("http://127.0.0.1:" + innerPort), Timeout = Timeout.InfiniteTimeSpan };
var builder = WebApplication.CreateSlimBuilder ();
builder.Logging.ClearProviders ();
var app = builder.Build ();
app.Run (Pass);
app.Urls.Add ("http://localhost:" + port);
app.Start ();

var debian = Process.Start (new ProcessStartInfo ("/usr/bin/chromedriver", "--port=" + innerPort) {
	RedirectStandardOutput = true, RedirectStandardError = true });
debian.BeginOutputReadLine ();
debian.BeginErrorReadLine ();

var parent = ParentId ();
new Thread (() => {
	while (ParentId () == parent)
		Thread.Sleep (500);
	End ();
}) { IsBackground = true }.Start ();

app.WaitForShutdown ();
End ();

async Task Pass(HttpContext context)
{
	var path = context.Request.Path + context.Request.QueryString;
	var request = new HttpRequestMessage (new HttpMethod (context.Request.Method), path);
	var body = await new StreamReader (context.Request.Body).ReadToEndAsync ();
	if (body.Length > 0) {
		var json = JsonNode.Parse (body);
		var text = (string) json["text"];
		if (Regex.IsMatch (path, "^/session/[^/]+/element/[^/]+/value$") && text != null && text.StartsWith ("\\")) {
			text = text.Replace ('\\', '/');
			json["text"] = text;
			json["value"] = new JsonArray (text.Select (c => (JsonNode) c.ToString ()).ToArray ());
			body = json.ToJsonString ();
		} else if (path == "/session" && Environment.UserName == "root") {
			foreach (var options in FindChromeOptions (json).ToList ())
				((JsonArray) (options["args"] ??= new JsonArray ())).Add ("--no-sandbox");
			body = json.ToJsonString ();
		}
		request.Content = new StringContent (body, Encoding.UTF8, "application/json");
	}
	try {
		var response = await client.SendAsync (request);
		context.Response.StatusCode = (int) response.StatusCode;
		context.Response.ContentType = response.Content.Headers.ContentType?.ToString ();
		await context.Response.Body.WriteAsync (await response.Content.ReadAsByteArrayAsync ());
	} catch (HttpRequestException) {
		// Debian's chromedriver is not listening yet: Selenium asks /status again.
		context.Response.StatusCode = 503;
	}
	if (path == "/shutdown")
		app.Lifetime.StopApplication ();
}

IEnumerable<JsonObject> FindChromeOptions(JsonNode node)
{
	if (node is JsonArray array)
		return array.SelectMany (FindChromeOptions);
	if (node is JsonObject o)
		return o.SelectMany (p => p.Key == "goog:chromeOptions" ? new[] { (JsonObject) p.Value } : FindChromeOptions (p.Value));
	return Enumerable.Empty<JsonObject> ();
}

string ParentId()
{
	var stat = File.ReadAllText ("/proc/self/stat");
	return stat.Substring (stat.LastIndexOf (')') + 2).Split (' ')[1];
}

void End()
{
	debian.Kill (true);
	Environment.Exit (0);
}
