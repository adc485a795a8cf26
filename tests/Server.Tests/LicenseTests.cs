/*
 * Drives the /ui-api/license endpoints over HTTP, as the admin and as Bob. GetLicenseAsync reads
 * the stored licence and treats an empty body as none. The tests post a trial, a name and key, and
 * an unknown type, and they call the check endpoint. They also show that only a user allowed
 * EditSettings can read or write the licence. That includes Bob once a role written into
 * serverRoles gives him that operation.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Server.Licensing;

namespace Server.Tests;

public class LicenseTests
{
    private static async Task<JObject?> GetLicenseAsync(HttpClient client)
    {
        var text = await client.GetStringAsync("/ui-api/license");
        // An empty body means no licence is stored; StartTests shows the admin gets 204 No Content
        // in that case.
        return text == "" ? null : JObject.Parse(text);
    }

    [Fact]
    public async Task License_IsEmpty_ThenTrial_ThenLicenceWithItsHash()
    {
        using var factory = new ServerFactory();
        var client = factory.ClientFor(ServerFactory.Admin);
        // A fresh data folder starts with no licence.
        Assert.Null(await GetLicenseAsync(client));

        (await client.PostAsJsonAsync("/ui-api/license", new { licenseType = "trial" })).EnsureSuccessStatusCode();
        var trial = await GetLicenseAsync(client);
        Assert.Equal("trial", (string?)trial!["licenseType"]);
        // A trial's quantity is LicenseReader.TrialUserCount.
        Assert.Equal(LicenseReader.TrialUserCount, (int?)trial["quantity"]);

        (await client.PostAsJsonAsync("/ui-api/license", new { licenseType = "license", licenseName = "Name", licenseKey = "KEY" })).EnsureSuccessStatusCode();
        var license = await GetLicenseAsync(client);
        // The post stores the type, name and key as sent.
        Assert.Equal(("license", "Name", "KEY"), ((string?)license!["licenseType"], (string?)license["licenseName"], (string?)license["licenseKey"]));
        // The answer also carries a hash of the key, equal to what LicenseKeyHashGenerator gives
        // for "KEY".
        Assert.Equal(LicenseKeyHashGenerator.GenerateHash("KEY"), (string?)license["licenseKeyHash"]);
    }

    [Fact]
    public async Task Check_RefusesTheKey()
    {
        using var factory = new ServerFactory();
        var result = JObject.Parse(await factory.ClientFor(ServerFactory.Admin).GetStringAsync("/ui-api/license/check?licenseName=a&licenseKey=b"));
        // For name "a" and key "b", the check answers a JSON object whose errorMessage is
        // "Invalid".
        Assert.Equal("Invalid", (string?)result["errorMessage"]);
    }

    [Fact]
    public async Task License_WithoutEditSettings_GivesNothingAndWritesNothing()
    {
        using var factory = new ServerFactory();
        var bob = factory.ClientFor(ServerFactory.Bob);
        // Bob has no role, so the read gives an empty body, the same as when no licence is stored.
        Assert.Null(await GetLicenseAsync(bob));
        var check = JObject.Parse(await bob.GetStringAsync("/ui-api/license/check?licenseName=a&licenseKey=b"));
        // For Bob the check still answers 200, but with every property null.
        Assert.All(check.Properties(), p => Assert.Equal(JTokenType.Null, p.Value.Type));
        // Writing, unlike reading, is refused with 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.PostAsJsonAsync("/ui-api/license", new { licenseType = "trial" })).StatusCode);
        // Read as the admin to prove Bob's refused post stored nothing.
        Assert.Null(await GetLicenseAsync(factory.ClientFor(ServerFactory.Admin)));
    }

    [Fact]
    public async Task Post_OfAnUnknownType_WritesNothing()
    {
        using var factory = new ServerFactory();
        var client = factory.ClientFor(ServerFactory.Admin);
        (await client.PostAsJsonAsync("/ui-api/license", new { licenseType = "other" })).EnsureSuccessStatusCode();
        // An unknown type is answered with success but stores nothing.
        Assert.Null(await GetLicenseAsync(client));
    }

    [Fact]
    public async Task Role_AuthorizesItsOperationsOnly()
    {
        using var factory = new ServerFactory();
        // The role gives user 2 (Bob) EditSettings and no other operation.
        factory.Write("serverRoles", "settings", new { roleId = "settings", name = "Settings", users = new[] { 2 }, operations = new[] { "EditSettings" } });
        var bob = factory.ClientFor(ServerFactory.Bob);
        Assert.Equal(HttpStatusCode.OK, (await bob.PostAsJsonAsync("/ui-api/license", new { licenseType = "trial" })).StatusCode);
        // Screenshot settings and setup need other operations (the admin role holds
        // EditScreenshotsSettings and CreateSetup), so Bob is refused both.
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.GetAsync("/ui-api/screenshotsSettings")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.PostAsync("/ui-api/setup", null)).StatusCode);
    }
}
