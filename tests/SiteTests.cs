/*
 * Starts the site once for the test class and drives its grid actions over HTTP the way the grid
 * does, with each HttpClient acting as a separate visitor. Each test client sends the ajax header,
 * so the grid filter answers with JSON. Rows flattens that JSON into short strings, which are
 * compared with the two seeded rows. The last test starts a second nginx from a rewritten copy of
 * the configuration to check what other hosts see when an action fails.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Xunit;

namespace NullableDate.Tests;

// Starts the site with ./run, as a visitor does, and ends it with its whole process tree.
public class Site : IDisposable
{
    /// <summary>
    /// Four levels above the test output folder; both run and nginx.conf are looked up here.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly Process run = Process.Start(new ProcessStartInfo(Path.Combine(Root, "run")) { WorkingDirectory = Root })!;

    /// <summary>
    /// Blocks until the home page answers with success, so no test runs before the site is up.
    /// </summary>
    public Site() => WaitForAnswer("http://127.0.0.1:8080/");

    public static void WaitForAnswer(string url)
    {
        using var client = new HttpClient();
        // Retries once a second, swallowing failed connections and non-success statuses until
        // three minutes have passed. After that the filter no longer matches, so the next
        // exception propagates and the fixture fails.
        for (var deadline = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
            try { client.GetAsync(url).Result.EnsureSuccessStatusCode(); return; }
            catch (Exception) when (DateTime.Now < deadline) { }
    }

    public void Dispose() => run.Kill(true);
}

// Each test calls the site as the grid does; each HttpClient keeps its own cookies, so it is a visitor of its own.
public class SiteTests : IClassFixture<Site>
{
    static HttpClient Visitor(int port = 8080)
    {
        var visitor = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/Home/") };
        // This header makes IsAjaxRequest true, so GridAction replaces the view result with JSON
        // of the GridModel.
        visitor.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
        return visitor;
    }

    static Task<HttpResponseMessage> Send(HttpClient visitor, string action, string fields) =>
        visitor.PostAsync(action, new StringContent(fields, Encoding.UTF8, "application/x-www-form-urlencoded"));

    // The rows that the action answers with, each as "Id Name yyyy-mm-dd", the date left out when there is none.
    static async Task<string[]> Rows(HttpClient visitor, string action, string fields = "")
    {
        using var json = JsonDocument.Parse(await (await Send(visitor, action, fields)).Content.ReadAsStringAsync());
        return json.RootElement.GetProperty("Data").EnumerateArray().Select(row =>
        {
            var date = row.GetProperty("BirthDate").GetString();
            // The slice drops the first six and last two characters of the serialized date,
            // leaving the milliseconds. For "/Date(0)/" that leaves "0". The local day is taken
            // from those milliseconds.
            var day = date == null ? "" : DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(date[6..^2])).LocalDateTime.ToString(" yyyy-MM-dd");
            return $"{row.GetProperty("Id")} {row.GetProperty("Name").GetString()}{day}";
        }).ToArray();
    }

    static readonly string[] Seeded = ["1 One 1972-08-22", "2 Two 1950-05-15"];

    [Fact]
    public async Task PageShowsTheGrid()
    {
        var page = await new HttpClient().GetStringAsync("http://127.0.0.1:8080/");
        Assert.Contains("<table>", page);
        foreach (var action in new[] { "_Select", "_Insert", "_Update", "_Delete" })
            Assert.Contains($"'/Home/{action}'", page);
    }

    [Fact]
    public async Task NewVisitorListsTheSeededRows() =>
        Assert.Equal(Seeded, await Rows(Visitor(), "_Select"));

    [Fact]
    public async Task InsertTakesTheHighestIdPlusOneAndShowsFirst()
    {
        var visitor = Visitor();
        // The new row gets 3, one above the highest seeded Id of 2, and is listed before the
        // seeded rows.
        Assert.Equal(Seeded.Prepend("3 Three 2000-01-02"), await Rows(visitor, "_Insert", "Name=Three&BirthDate=2000-01-02"));
        // A blank BirthDate gives a row with no date.
        Assert.Equal("4 Four", (await Rows(visitor, "_Insert", "Name=Four&BirthDate="))[0]);
    }

    [Fact]
    public async Task UpdateChangesNameAndDateAndABlankDateClearsItAndIgnoresAnUnknownId()
    {
        var visitor = Visitor();
        // An Id that matches no row leaves the list as it was.
        Assert.Equal(Seeded, await Rows(visitor, "_Update", "Id=99&Name=Nobody"));
        Assert.Equal<string>(["1 Uno", Seeded[1]], await Rows(visitor, "_Update", "Id=1&Name=Uno&BirthDate="));
        Assert.Equal<string>(["1 Uno 1999-12-31", Seeded[1]], await Rows(visitor, "_Update", "Id=1&Name=Uno&BirthDate=1999-12-31"));
    }

    [Fact]
    public async Task DeleteRemovesTheRowAndIgnoresAnUnknownId()
    {
        var visitor = Visitor();
        Assert.Equal<string>([Seeded[0]], await Rows(visitor, "_Delete/2"));
        Assert.Equal<string>([Seeded[0]], await Rows(visitor, "_Delete/99"));
    }

    [Fact]
    public async Task EachVisitorHasAListOfTheirOwn()
    {
        await Rows(Visitor(), "_Delete/1");
        // A fresh client brings no cookie, so it still sees both seeded rows after the other
        // visitor's delete.
        Assert.Equal(Seeded, await Rows(Visitor(), "_Select"));
    }

    // Custom errors are on for other hosts: a copy of nginx.conf on another port hands on another REMOTE_ADDR.
    [Fact]
    public async Task AnActionExceptionShowsTheErrorViewToOtherHosts()
    {
        var conf = Path.Combine(Path.GetTempPath(), "nullabledate-remote.conf");
        // The copy listens on 8081 and writes its own pid file. It sets REMOTE_ADDR just before
        // fastcgi_pass, so the app sees a host other than the local one.
        File.WriteAllText(conf, File.ReadAllText(Path.Combine(Site.Root, "nginx.conf")).Replace("8080", "8081")
            .Replace("nginx.pid", conf + ".pid").Replace("fastcgi_pass", "fastcgi_param REMOTE_ADDR 192.0.2.1; fastcgi_pass"));
        // The -p prefix resolves relative paths in the configuration against Root. With daemon
        // off, nginx stays in the foreground, so the Kill in finally stops it.
        using var nginx = Process.Start("nginx", ["-p", Site.Root + "/", "-c", conf, "-g", "daemon off;"]);
        try
        {
            Site.WaitForAnswer("http://127.0.0.1:8081/");
            // _Delete without an id is expected to throw in the action, which is answered with
            // status 500 and the error view's text.
            var response = await Send(Visitor(8081), "_Delete", "");
            Assert.Equal(500, (int)response.StatusCode);
            Assert.Contains("could not be completed", await response.Content.ReadAsStringAsync());
        }
        finally { nginx.Kill(true); }
    }
}
