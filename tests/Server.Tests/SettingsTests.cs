/*
 * Tests the settings store, the user database and what survives a restart. The first test commits
 * a value through an updater and compares snapshots from before and after. The second seeds a
 * Windows user and saves a new user. The third runs two factories, one after the other, on the
 * same data folder.
 */
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Users;

namespace Server.Tests;

public class SettingsTests
{
    [Fact]
    public async Task CommittedSetting_IsInANewSnapshot_AndReachesSubscribers()
    {
        using var factory = new ServerFactory();
        var settings = factory.Get<GlobalAppSettings>();
        // Taken before the update; as checked below, it stays unchanged afterwards.
        var before = settings.GetSnapshot();
        IGlobalAppSettingsSnapshot? seen = null;
        // The subscriber is handed the new snapshot once the commit is done.
        using var subscription = settings.Subscribe(s => seen = s);
        using (var updater = await settings.GetUpdaterAsync(CancellationToken.None))
        {
            // The dotted path "a.b" names the nested value b inside a.
            updater.Set("a.b", 5);
            await updater.CommitAsync();
        }

        Assert.Equal(5, settings.GetSnapshot().Get<int?>("a.b"));
        Assert.Equal(5, seen!.Get<int?>("a.b"));
        Assert.Null(before.Get<int?>("a.b"));
    }

    [Fact]
    public async Task UserDatabase_GivesNewUsersTheNextId_AndQueriesByIdsAndByTypeAndKey()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(7, "carol@example.com", userType: "Windows");
        var users = factory.Get<IUserDatabase>();
        var saved = await users.SaveAsync(ServerUser.CreateNew("ManicTime", "dave", "dave", "Dave", null, null, null, null, null, null), CancellationToken.None);
        // Users 1, 2 and 7 are on disk, so the next id after the highest is 8.
        Assert.Equal(8, saved.UserId);
        // Unknown id 9 is skipped without error; the result is sorted before comparing.
        Assert.Equal([1, 7], (await users.GetAsync(UserDatabaseQuery.All.WithUserIds(1, 7, 9), CancellationToken.None)).Select(u => u.UserId).Order());
        Assert.Equal(7, Assert.Single(await users.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey("Windows", "carol@example.com"), CancellationToken.None)).UserId);
        // Matching by key alone isn't enough: the same key under type ManicTime finds nothing.
        Assert.Empty(await users.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey("ManicTime", "carol@example.com"), CancellationToken.None));
    }

    [Fact]
    public async Task SettingsAndDataProtectionKeys_OutliveARestart()
    {
        string protectedSecret;
        using (var first = new ServerFactory())
        {
            (await first.ClientFor(ServerFactory.Admin).PostAsync("/ui-api/screenshotsSettings?screenshotsEnabled=true&path=/shots&isPathDefault=false&daysLimitValue=30", null)).EnsureSuccessStatusCode();
            // Uses the static data protector that the first server set up.
            protectedSecret = SecretHelpers.Protect("secret");
            // Stops the first host before the second one opens the same folder.
            first.Dispose();
            using var second = new ServerFactory(first.DataFolder);
            var settings = JObject.Parse(await second.ClientFor(ServerFactory.Admin).GetStringAsync("/ui-api/screenshotsSettings"));
            Assert.Equal((true, "/shots", 30), ((bool)settings["enabled"]!, (string?)settings["dir"], (int?)settings["keepDays"]));
            // A secret protected before the restart still unprotects after it.
            Assert.Equal("secret", SecretHelpers.Unprotect(protectedSecret));
            // The keys that make that possible are files under dataProtectionKeys in the data
            // folder.
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(first.DataFolder, "dataProtectionKeys")));
        }
    }
}
