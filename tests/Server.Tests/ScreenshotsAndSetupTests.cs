/*
 * Exercises the screenshot-settings and setup endpoints over HTTP as the admin. Screenshot
 * settings are saved by a POST whose query string carries the fields. They are read back as a JSON
 * object of enabled, dir and keepDays. The setup tests read the deployment part of the Global
 * settings document and check client usernames, which are answered with a bare number code. They
 * also download the tracker settings file.
 */
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.Helpers;

namespace Server.Tests;

public class ScreenshotsAndSetupTests
{
    private static async Task<JObject> GetScreenshotsAsync(HttpClient client) => JObject.Parse(await client.GetStringAsync("/ui-api/screenshotsSettings"));

    private static async Task SaveScreenshotsAsync(HttpClient client, string query) =>
        (await client.PostAsync("/ui-api/screenshotsSettings?" + query, null)).EnsureSuccessStatusCode();

    /// <summary>
    /// The answer is a bare number. In the tests below, an empty name and an unknown name give 1, a
    /// locked match gives 2, and an unlocked match gives 0.
    /// </summary>
    private static async Task<int> CheckUserAsync(HttpClient client, string username) =>
        int.Parse(await client.GetStringAsync("/ui-api/setup/checkUser?clientUsername=" + Uri.EscapeDataString(username)));

    [Fact]
    public async Task Screenshots_AreSaved_AndDisablingKeepsTheFolderAndDays()
    {
        using var factory = new ServerFactory();
        var client = factory.ClientFor(ServerFactory.Admin);
        await SaveScreenshotsAsync(client, "screenshotsEnabled=true&path=/shots&isPathDefault=false&daysLimitValue=30");
        // The saved path and day limit come back as dir and keepDays.
        Assert.Equal(new JObject { ["enabled"] = true, ["dir"] = "/shots", ["keepDays"] = 30 }, await GetScreenshotsAsync(client), JToken.EqualityComparer);
        await SaveScreenshotsAsync(client, "screenshotsEnabled=false");
        // Sending only screenshotsEnabled=false turns screenshots off but keeps the folder and the
        // day count.
        Assert.Equal(new JObject { ["enabled"] = false, ["dir"] = "/shots", ["keepDays"] = 30 }, await GetScreenshotsAsync(client), JToken.EqualityComparer);
        await SaveScreenshotsAsync(client, "screenshotsEnabled=true&path=/shots&isPathDefault=true");
        // With isPathDefault=true no folder is stored, so dir reads null although a path was sent.
        Assert.Equal(JValue.CreateNull(), (await GetScreenshotsAsync(client))["dir"], JToken.EqualityComparer);
    }

    [Fact]
    public async Task Screenshots_UnderOpenIdConnect_ShowOnlyTheFlag_AndAreNotSaved()
    {
        using var factory = new ServerFactory();
        // Stored directly as the Global document: OpenIdConnect authentication with screenshots
        // on, a folder and five days.
        factory.Write("settings", "Global", new { authentication = new { type = "OpenIdConnect" }, screenshots = new { enabled = true, dir = "/shots", keepDays = 5 } });
        var client = factory.ClientFor(ServerFactory.Admin);
        // The disable request still succeeds.
        await SaveScreenshotsAsync(client, "screenshotsEnabled=false");
        // Only the flag is shown, still true, so the save changed nothing; dir and keepDays read
        // null although they are stored.
        Assert.Equal(new JObject { ["enabled"] = true, ["dir"] = null, ["keepDays"] = null }, await GetScreenshotsAsync(client), JToken.EqualityComparer);
    }

    [Fact]
    public async Task Setup_Get_AnswersTheStoredContentWithItsComment()
    {
        using var factory = new ServerFactory();
        // The deployment part of the Global settings.
        factory.Write("settings", "Global", new { deployment = new { server = new { url = "https://server" }, tracker = new { dataFolder = "x" } } });
        var content = JObject.Parse(await factory.ClientFor(ServerFactory.Admin).GetStringAsync("/ui-api/setup"));
        // The answer is the deployment object's content, with a _comment field set to
        // DeploymentFileHelper.Comment.
        Assert.Equal(("https://server", "x", DeploymentFileHelper.Comment), ((string?)content.SelectToken("server.url"), (string?)content.SelectToken("tracker.dataFolder"), (string?)content["_comment"]));
    }

    [Fact]
    public async Task CheckUser_IsInvalidForNoName_LockedWhenEveryMatchIsLocked_ValidForOneUnlockedMatch()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "carol@example.com", new { lockSecret = "l" });
        var client = factory.ClientFor(ServerFactory.Admin);
        Assert.Equal((1, 2, 0, 1), (await CheckUserAsync(client, ""), await CheckUserAsync(client, "carol@example.com"), await CheckUserAsync(client, "BOB@example.com"), await CheckUserAsync(client, "nobody")));
    }

    [Fact]
    public async Task CheckUser_OfAWindowsAccount_IsInvalidWithoutADomain()
    {
        using var factory = new ServerFactory();
        factory.Write("settings", "Global", new { authentication = new { type = "Windows" } });
        // Under Windows authentication, "DOMAIN\carol", with no such user stored, is answered with
        // 1.
        Assert.Equal(1, await CheckUserAsync(factory.ClientFor(ServerFactory.Admin), "DOMAIN\\carol"));
    }

    [Fact]
    public async Task Setup_Post_DownloadsTheTrackerSettings_WithTheServerUrl()
    {
        using var factory = new ServerFactory();
        var response = await factory.ClientFor(ServerFactory.Admin).PostAsync("/ui-api/setup", null);
        // Sent as a download under that file name.
        Assert.Equal("attachment; filename=ManicTimeTrackerSettings.json", response.Content.Headers.ContentDisposition?.ToString());
        var file = JObject.Parse(await response.Content.ReadAsStringAsync());
        Assert.Equal(new JObject { ["server"] = new JObject { ["url"] = "http://localhost" }, ["_override"] = "forbid" }, file, JToken.EqualityComparer);
    }
}
