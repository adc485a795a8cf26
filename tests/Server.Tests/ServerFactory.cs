/*
 * Starts the program in memory through WebApplicationFactory, with its DataFolder setting pointed
 * at a temporary folder. It adds any extra settings and a logger that collects every formatted
 * message into Logs. The constructor writes two users and an admin role as JSON files before the
 * host exists. The host is built on the first CreateClient or Services access, so tests can keep
 * seeding documents until then. ClientFor signs requests in through the header that
 * HeaderSignInHandler reads, and Read lets tests inspect what the program wrote.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Server.Tests;

/// <summary>
/// The program as it is joined, on a data folder of its own. Admin is in a role with every
/// operation, Bob in none.
/// </summary>
public sealed class ServerFactory : WebApplicationFactory<Program>
{
    public const string Admin = "admin@example.com";
    public const string Bob = "bob@example.com";

    public ServerFactory(string? dataFolder = null, Dictionary<string, string>? settings = null)
    {
        // Passing a folder lets a second factory reopen the first one's data, as the restart test
        // in SettingsTests does.
        DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("server-tests").FullName;
        Settings = settings ?? [];
        WriteUser(1, Admin);
        WriteUser(2, Bob);
        // Grants the four operations to user 1 only, so Bob (user 2) has none.
        Write("serverRoles", "admins", new { roleId = "admins", name = "Admins", users = new[] { 1 }, operations = new[] { "EditSettings", "EditTimelines", "EditScreenshotsSettings", "CreateSetup" } });
    }

    public string DataFolder { get; }
    public Dictionary<string, string> Settings { get; }
    public List<string> Logs { get; } = [];

    public void Write(string collection, string key, object document)
    {
        Directory.CreateDirectory(Path.Combine(DataFolder, collection));
        // One folder per collection and one file per document, named by the escaped key plus
        // ".json" and written with the program's own serializer settings. For example, key
        // "1\t2\t" becomes "1%092%09.json".
        File.WriteAllText(Path.Combine(DataFolder, collection, Uri.EscapeDataString(key) + ".json"), JsonConvert.SerializeObject(document, DocumentDatabase.SerializerSettings));
    }

    public T? Read<T>(string collection, string key)
    {
        var file = Path.Combine(DataFolder, collection, Uri.EscapeDataString(key) + ".json");
        // A missing file gives default (null for classes), which tests use to check that a
        // document was deleted.
        return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file), DocumentDatabase.SerializerSettings) : default;
    }

    public void WriteUser(int userId, string username, object? extra = null, string userType = "ManicTime")
    {
        // userKey and username are both the given name; extra is merged over these, so it can
        // replace fields such as displayName.
        var user = Newtonsoft.Json.Linq.JObject.FromObject(new { userId, userType, userKey = username, username, displayName = username });
        if (extra != null)
            user.Merge(Newtonsoft.Json.Linq.JObject.FromObject(extra));
        // Keyed by id: user 3 becomes users/3.json.
        Write("users", userId.ToString(), user);
    }

    public HttpClient ClientFor(string? username)
    {
        var client = CreateClient();
        // A null username sends no header, so the request is anonymous, as StartTests' 401 shows.
        if (username != null)
            client.DefaultRequestHeaders.Add(HeaderSignInHandler.HeaderName, username);
        return client;
    }

    /// <summary>
    /// Reading Services builds and starts the host if it hasn't started yet.
    /// </summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Settings are applied after DataFolder, so a "DataFolder" entry in Settings would take
        // the place of the folder.
        builder.UseSetting("DataFolder", DataFolder);
        foreach (var (key, value) in Settings)
            builder.UseSetting(key, value);
        builder.ConfigureLogging(logging => logging.AddProvider(new ListLoggerProvider(Logs)));
    }

    /// <summary>
    /// One object serves as both provider and logger for every category; scopes are ignored and
    /// every level is enabled.
    /// </summary>
    private sealed class ListLoggerProvider(List<string> logs) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // The lock guards the shared list, since log calls can come from several threads at
            // once.
            lock (logs)
                logs.Add(formatter(state, exception));
        }

        public void Dispose()
        {
        }
    }
}
