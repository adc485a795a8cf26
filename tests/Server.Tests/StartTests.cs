/*
 * Checks that /ui-api/license refuses an anonymous request with 401, and answers the signed-in
 * admin with 204 when no licence is stored. It also checks that the admin's user file is still on
 * disk.
 */
using System.Net;

namespace Server.Tests;

public class StartTests
{
    [Fact]
    public async Task License_AnswersOnlySignedInUsers()
    {
        using var factory = new ServerFactory();
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.ClientFor(null).GetAsync("/ui-api/license")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await factory.ClientFor(ServerFactory.Admin).GetAsync("/ui-api/license")).StatusCode);
        Assert.True(File.Exists(Path.Combine(factory.DataFolder, "users", "1.json")));
    }
}
