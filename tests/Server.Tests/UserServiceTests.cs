/*
 * Tests IUserService directly, resolved from the running host, over users seeded as JSON files.
 * The helpers start a trial licence over HTTP, commit one global setting, and read a single user
 * back. The tests cover creating users against the licence limit, changing a user's email, which
 * operations are offered, updating a user, the password-reset flows, renaming duplicate usernames,
 * and deleting a user with every document that refers to it.
 */
using System.Net.Http.Json;
using Oblatix.ManicTime.Server;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.Users;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Users;

namespace Server.Tests;

public class UserServiceTests
{
    private static readonly CancellationToken None = CancellationToken.None;

    /// <summary>
    /// Without a licence, new users are created archived; starting a trial gives room for active
    /// users.
    /// </summary>
    private static async Task StartTrialAsync(ServerFactory factory) =>
        (await factory.ClientFor(ServerFactory.Admin).PostAsJsonAsync("/ui-api/license", new { licenseType = "trial" })).EnsureSuccessStatusCode();

    private static async Task SetAsync(ServerFactory factory, string path, object value)
    {
        // Each call takes its own updater, commits one value and disposes the updater.
        using var updater = await factory.Get<GlobalAppSettings>().GetUpdaterAsync(None);
        updater.Set(path, value);
        await updater.CommitAsync();
    }

    /// <summary>
    /// Single() fails the test if the id matches no user or more than one.
    /// </summary>
    private static async Task<ServerUser> UserAsync(ServerFactory factory, int userId) =>
        (await factory.Get<IUserDatabase>().GetAsync(UserDatabaseQuery.All.WithUserIds(userId), None)).Single();

    [Fact]
    public async Task CreateUser_IsArchivedOverTheLicenceLimit()
    {
        using var factory = new ServerFactory();
        var service = factory.Get<IUserService>();
        // Builds a new built-in user; only the lock secret varies between calls.
        ManicTimeUser Carol(string lockSecret) => new() { UserKey = "carol@example.com", Username = "carol@example.com", DisplayName = "Carol", LockSecret = lockSecret };

        // An empty lock secret is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => service.CreateUserAsync(Carol(""), None));
        // Users 1 and 2 exist and there is no licence, so Carol gets id 3 and is archived.
        var overLimit = await service.CreateUserAsync(Carol("lock"), None);
        Assert.Equal((3, true), (overLimit.UserId, overLimit.Archived));
        // The stored lock secret is the hashed form of "lock", not the text itself.
        Assert.Equal(SecretHelpers.HashClientSideSecretToBase64("lock"), overLimit.LockSecret);
        await StartTrialAsync(factory);
        // After the trial starts, the same request creates a user that isn't archived.
        Assert.False((await service.CreateUserAsync(Carol("lock"), None)).Archived);
    }

    [Fact]
    public async Task ChangeUserEmail_IsTheUsernameOfBuiltInUsers_AndTheEmailOfWindowsUsers()
    {
        using var factory = new ServerFactory();
        // A Windows user that has a password hash and a token stored.
        factory.WriteUser(3, "DOMAIN\\carol", new { password = "hash", token = "t" }, "Windows");
        factory.WriteUser(4, "dave", null, "Other");
        var service = factory.Get<IUserService>();

        // For a built-in user, the new address becomes both Username and UserKey; DisplayName is
        // kept.
        await service.ChangeUserEmailAsync(2, "robert@example.com", None);
        await service.ChangeUserEmailAsync(3, "carol@example.com", None);

        var bob = await UserAsync(factory, 2);
        Assert.Equal(("robert@example.com", "robert@example.com", ServerFactory.Bob), (bob.Username, bob.UserKey, bob.DisplayName));
        var carol = await UserAsync(factory, 3);
        // A Windows user keeps its username and password and gets the address in Email.
        Assert.Equal(("DOMAIN\\carol", "carol@example.com", "hash"), (carol.Username, carol.Email, carol.Password));
        // Its token is replaced.
        Assert.NotEqual("t", carol.Token);
        // An id with no user throws NotFoundException.
        await Assert.ThrowsAsync<NotFoundException>(() => service.ChangeUserEmailAsync(9, "x@example.com", None));
        // A user of another type throws UserNotFoundException.
        await Assert.ThrowsAsync<UserNotFoundException>(() => service.ChangeUserEmailAsync(4, "x@example.com", None));
    }

    [Fact]
    public async Task UserHasOperation_DependsOnAuthenticationType_Self_AndLicenceHeadroom()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "carol", new { archived = true });
        factory.WriteUser(4, "dave", new { deleted = true });
        var service = factory.Get<IUserService>();
        var bob = await UserAsync(factory, 2);
        var carol = await UserAsync(factory, 3);
        // The current user defaults to the admin, user 1.
        Task<bool> Has(ServerUser user, ServerUserOperation operation, int currentUserId = 1) => service.UserHasOperationAsync(user, operation, currentUserId, None);

        // Bob is active, so he can be archived and have his password reset but can't be activated.
        Assert.True(await Has(bob, ServerUserOperation.Archive));
        Assert.True(await Has(bob, ServerUserOperation.ResetPassword));
        Assert.False(await Has(bob, ServerUserOperation.Activate));
        // No user may delete himself: Bob is the current user here.
        Assert.False(await Has(bob, ServerUserOperation.Delete, currentUserId: 2));
        // A user that is already deleted can't be deleted again.
        Assert.False(await Has(await UserAsync(factory, 4), ServerUserOperation.Delete));
        // Archived Carol can't be archived again but can be deleted.
        Assert.False(await Has(carol, ServerUserOperation.Archive));
        Assert.True(await Has(carol, ServerUserOperation.Delete));
        // Activating her needs licence room, which only the trial gives.
        Assert.False(await Has(carol, ServerUserOperation.Activate));
        await StartTrialAsync(factory);
        Assert.True(await Has(carol, ServerUserOperation.Activate));
        await SetAsync(factory, "authentication.type", "Windows");
        // Under Windows authentication, password reset isn't offered.
        Assert.False(await Has(bob, ServerUserOperation.ResetPassword));
    }

    [Fact]
    public async Task UpdateUser_SavesTheChangesOnTheUserOfTheSameTypeAndKey()
    {
        using var factory = new ServerFactory();
        var service = factory.Get<IUserService>();
        var bob = await UserAsync(factory, 2);
        // Bob is found by type and key; the changed fields are saved and Archived stays false.
        await service.UpdateUserAsync(bob with { DisplayName = "Robert", Email = "bob@example.com" }, None);
        var saved = await UserAsync(factory, 2);
        Assert.Equal(("Robert", "bob@example.com", false), (saved.DisplayName, saved.Email, saved.Archived));
        // No user has key "nobody", so the update returns null.
        Assert.Null(await service.UpdateUserAsync(bob with { UserKey = "nobody" }, None));
    }

    [Fact]
    public async Task RemoveAllExpiredPasswordResets_ClearsThoseOlderThanADay()
    {
        using var factory = new ServerFactory();
        // One request is 25 hours old and the other 23, so they fall on either side of the one-day
        // limit.
        factory.WriteUser(3, "old", new { passwordResetSecret = "s", passwordResetDate = DateTime.Now.AddHours(-25) });
        factory.WriteUser(4, "new", new { passwordResetSecret = "s", passwordResetDate = DateTime.Now.AddHours(-23) });
        await factory.Get<IUserService>().RemoveAllExpiredPasswordResetsAsync();
        Assert.Null((await UserAsync(factory, 3)).PasswordResetSecret);
        Assert.Equal("s", (await UserAsync(factory, 4)).PasswordResetSecret);
    }

    [Fact]
    public async Task ForgetPassword_ThenResetPassword_WithItsSecretOnly()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "carol", new { lockSecret = "locked" });
        var service = factory.Get<IUserService>();
        // A request for Bob carrying a reset secret and new credentials.
        ManicTimeUser Bob(string? secret) => new() { UserKey = ServerFactory.Bob, PasswordResetSecret = secret, PasswordResetDate = DateTime.Now, Password = "new", Token = "token", CookieSecret = "cookie" };

        // A request with no reset secret is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => service.ForgetPasswordAsync(Bob(null), None));
        // Carol has a lock secret stored, and for her the request answers null.
        Assert.Null(await service.ForgetPasswordAsync(new ManicTimeUser { UserKey = "carol", PasswordResetSecret = "s", PasswordResetDate = DateTime.Now }, None));
        var forgotten = await service.ForgetPasswordAsync(Bob("reset"), None);
        // The reset secret is stored protected and unprotects to the value sent.
        Assert.Equal("reset", SecretHelpers.Unprotect(forgotten.PasswordResetSecret!));

        // A secret that doesn't match the stored one answers null and changes nothing.
        Assert.Null(await service.ResetPasswordAsync(Bob("wrong"), None));
        var reset = await service.ResetPasswordAsync(Bob("reset"), None);
        // The token and cookie secret are stored protected, and the reset secret is cleared.
        Assert.Equal(("token", "cookie", null), (SecretHelpers.Unprotect(reset!.Token!), SecretHelpers.Unprotect(reset.CookieSecret!), reset.PasswordResetSecret));
        // The password isn't stored as the plain "new"; it begins with this prefix.
        Assert.StartsWith("AQAAAA", reset.Password);
    }

    [Fact]
    public async Task ResetPasswordHard_NeedsNoSecret()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "carol", new { lockSecret = "locked" });
        var service = factory.Get<IUserService>();
        // No reset secret is needed, and the lock secret is cleared.
        var carol = await service.ResetPasswordHardAsync(new ManicTimeUser { UserKey = "carol", Password = "new", Token = "token", CookieSecret = "cookie" }, None);
        Assert.Equal(("token", null), (SecretHelpers.Unprotect(carol!.Token!), carol.LockSecret));
        // An unknown key returns null.
        Assert.Null(await service.ResetPasswordHardAsync(new ManicTimeUser { UserKey = "nobody", Password = "new", Token = "token", CookieSecret = "cookie" }, None));
        // A request with no password, token or cookie secret is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => service.ResetPasswordHardAsync(new ManicTimeUser { UserKey = "carol" }, None));
    }

    [Fact]
    public async Task RenameDuplicateUsernames_AddsOldAndANumberToAllButTheFirst()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "sam", new { displayName = "Sam 1" });
        factory.WriteUser(4, "SAM", new { displayName = "Sam 2" });
        factory.WriteUser(5, "sam", new { displayName = "Sam 3" });
        factory.WriteUser(6, "ann", new { displayName = "Ann" });
        factory.WriteUser(7, "ann2", new { displayName = "Ann" });
        await factory.Get<IUserService>().RenameDuplicateUsernames(None);
        // Names are compared without case, so sam, SAM and sam clash. The first keeps its name,
        // the next gets "_old" and the third "_old1". ann and ann2 differ, so a shared display
        // name doesn't count.
        Assert.Equal(["sam", "SAM_old", "sam_old1", "ann", "ann2"], await Task.WhenAll(new[] { 3, 4, 5, 6, 7 }.Select(async id => (await UserAsync(factory, id)).Username)));
        Assert.Equal(ServerFactory.Bob, (await UserAsync(factory, 2)).Username);
    }

    [Fact]
    public async Task Delete_RemovesTheUserAndItsReferences()
    {
        using var factory = new ServerFactory();
        // Replaces the seeded admin role with one holding users 1 and 2.
        factory.Write("serverRoles", "admins", new ServerRole("admins", "Admins", [1, 2], [Operation.EditSettings]));
        factory.Write("teams", "1", new Team(1, "Team", [new TeamMember(1, null), new TeamMember(2, null)]));
        factory.Write("timelines", "own", new { timelineKey = "own", ownerId = 2, type = "Tags", tags = new[] { "a" } });
        // Tab-separated user ids: this key includes user 2. The one below, "12\t", is user 12, so
        // the match must be on whole ids and not on the text.
        factory.Write("timelines", "1\t2\t", new { timelineKey = "1\t2\t", ownerId = 1, type = "OvertimeViolationTimeline", tags = new string[0] });
        factory.Write("timelines", "12\t", new { timelineKey = "12\t", ownerId = 1, type = "OvertimeViolationTimeline", tags = new string[0] });
        factory.Write("timelines", "other", new { timelineKey = "other", ownerId = 1, type = "Tags", tags = new string[0] });
        factory.Write("leaves", "l", new { id = "l", userId = 2 });
        factory.Write("notifications", "n", new { id = "n", userId = 2 });
        factory.Write("annualLeaves", "5", new { id = 5, userId = 2 });
        factory.Write("categoryAssignments", "a", new { id = "a", userId = 2 });
        factory.Write("categoryAssignments", "b", new { id = "b", userId = 1 });
        factory.Write("settings", "User-2", new { theme = "dark" });
        factory.Write("settings", "Global", new { workTime = new { customWorkTime = new object[] { new { ownerId = 2 }, new { ownerId = 1, hours = 8 } } } });
        Directory.CreateDirectory(Path.Combine(factory.DataFolder, "screenshots", "2"));

        // Deletes user 2 and every document that refers to it.
        await factory.Get<IUserService>().Delete(2, None);

        Assert.Null(factory.Read<ServerUser>("users", "2"));
        Assert.Equal([1], factory.Read<ServerRole>("serverRoles", "admins")!.Users);
        Assert.Equal([1], factory.Read<Team>("teams", "1")!.Members.Select(m => m.UserId));
        // "own" (owner 2) and "1\t2\t" are gone; "12\t" stays and is stored as 12%09.json.
        Assert.Equal(["12%09.json", "other.json"], Directory.GetFiles(Path.Combine(factory.DataFolder, "timelines")).Select(Path.GetFileName).Order());
        // Only user 1's assignment is left.
        Assert.Equal(["b.json"], Directory.GetFiles(Path.Combine(factory.DataFolder, "categoryAssignments")).Select(Path.GetFileName));
        foreach (var collection in new[] { "leaves", "notifications", "annualLeaves" })
            Assert.Empty(Directory.GetFiles(Path.Combine(factory.DataFolder, collection)));
        // User 2's settings document is emptied, not removed.
        Assert.Empty(factory.Read<Dictionary<string, object>>("settings", "User-2")!);
        // Only the customWorkTime entry of owner 2 is removed; owner 1's eight hours stay.
        Assert.Equal(8, (int)Assert.Single(factory.Read<Newtonsoft.Json.Linq.JObject>("settings", "Global")!.SelectToken("workTime.customWorkTime")!)["hours"]!);
        // The screenshot folder named by the user id is removed.
        Assert.False(Directory.Exists(Path.Combine(factory.DataFolder, "screenshots", "2")));
    }
}
