/*
 * Starts the web server. It first builds an Autofac container of application services, then wires
 * logging, data protection and a header-based sign-in into ASP.NET Core, and finally runs the app
 * in a child scope of that container. Most services are singletons; the settings snapshot, user
 * service and a few others are created once per lifetime scope. The order is fixed: the logger and
 * container must exist before the host is built, and secrets can only be protected once the built
 * app supplies its data protection provider.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Oblatix.ManicTime.Server.ActiveDirectory;
using Oblatix.ManicTime.Server.AppInsights;
using Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.MyTimelines;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.LeaveOfAbsence.AllowedLeaves;
using Oblatix.ManicTime.Server.Notifications;
using Oblatix.ManicTime.Server.PrimaryTeams;
using Oblatix.ManicTime.Server.ProductivityAndCategories.AutomaticCategoryAssignment.WebCat.ApiKeyProvider;
using Oblatix.ManicTime.Server.Screenshots;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.ServerTagging;
using Oblatix.ManicTime.Server.Setup;
using Oblatix.ManicTime.Server.Users;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Authentication;
using Oblatix.ManicTime.Shared.DocumentDb;
using Oblatix.ManicTime.Shared.Logging;
using Oblatix.ManicTime.Shared.Multitenancy;
using Oblatix.ManicTime.Shared.ProductivityAndCategories;
using Oblatix.ManicTime.Shared.StartupServices;
using Oblatix.ManicTime.Shared.Tagging;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.TimeProviders;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Timelines.Locking;
using Oblatix.ManicTime.Shared.Users;

var builder = WebApplication.CreateBuilder(args);
// A relative or missing DataFolder resolves against the current directory, so data becomes the
// full path of ./data. Documents and screenshot diagnostics both use this folder.
var dataFolder = Path.GetFullPath(builder.Configuration["DataFolder"] ?? "data");

// The container is built first: data protection takes its key repository from it. The web app
// then runs in a child scope of it.
var loggerFactory = LoggerFactory.Create(logging => logging.AddConfiguration(builder.Configuration.GetSection("Logging")).AddConsole());
// Set before anything logs, so static callers reach the console logger instead of the null
// default.
ApplicationLog.Logger = loggerFactory.CreateLogger("Application");
var containerBuilder = new ContainerBuilder();
containerBuilder.RegisterInstance(loggerFactory).As<ILoggerFactory>();
// Each closed logger type, such as ILogger<TimelineService>, gets one shared instance.
containerBuilder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>)).SingleInstance();
// One DocumentDatabase instance serves every service that stores documents.
containerBuilder.RegisterInstance(new DocumentDatabase(dataFolder));
containerBuilder.RegisterInstance(Clock.System).As<ITimeProvider>();
foreach (var type in new[]
         {
             typeof(UserDatabase), typeof(TeamDatabase), typeof(TimelineService), typeof(ServerRoleDatabase), typeof(LeaveService),
             typeof(NotificationService), typeof(AnnualLeaveDatabase), typeof(LeaveTypeDatabase), typeof(TagCombinationListDatabase),
             typeof(AssignmentUpdaterFactory), typeof(DataProtectionKeyRepository), typeof(GlobalAppSettings), typeof(MultitenancySettings),
             typeof(ServerTagTimelineService), typeof(TagImportService), typeof(TimelineLockService), typeof(UserContextScopeFactory),
             typeof(TokenGenerator), typeof(PasswordHasher), typeof(LicenseReader), typeof(LicenseWriter), typeof(LicenseDataProvider),
             typeof(Infralution.LicenseKeyValidator), typeof(CloudWebCatApiKeyProvider),
         })
{
    // Each type resolves as itself and as every interface it implements, all sharing one instance;
    // for example, UserDatabase serves both UserDatabase and IUserDatabase.
    containerBuilder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance();
}

containerBuilder.RegisterType<ScreenshotsDiagnosticsService>().WithParameter("dataFolder", dataFolder).SingleInstance();
// Each lifetime scope takes one snapshot on first resolve, so code within a request reads the same
// settings throughout.
containerBuilder.Register(c => c.Resolve<GlobalAppSettings>().GetSnapshot()).As<IGlobalAppSettingsSnapshot>().InstancePerLifetimeScope();
containerBuilder.RegisterType<AuthorizationTokenAccessor>().As<IAuthorizationTokenAccessor>().InstancePerLifetimeScope();
containerBuilder.RegisterType<UserService>().AsSelf().As<IUserService>().InstancePerLifetimeScope();
containerBuilder.RegisterType<HashedWebCatApiKeyProvider>().InstancePerLifetimeScope();
containerBuilder.RegisterType<DocumentVersionStamp>().InstancePerLifetimeScope();
containerBuilder.RegisterPrimaryTeams();
containerBuilder.RegisterActiveDirectory();
containerBuilder.RegisterModule<MyTimelinesModule>();
containerBuilder.RegisterType<PrimaryTeamsStartupService>().As<IStartupService>().SingleInstance();
var container = containerBuilder.Build();

// The host's own registrations go into a child scope of the container, so controllers can resolve
// everything registered above.
builder.Host.UseServiceProviderFactory(new AutofacChildLifetimeScopeServiceProviderFactory(container));
builder.Services.ConfigureDataProtectionKeys(container);
builder.Services.Configure<AppInsightsSamplingSettings>(builder.Configuration.GetSection("AppInsightsSampling"));
builder.Services.AddApplicationInsightsTelemetry();
builder.Services.AddHttpContextAccessor();
// Every controller action goes through ExceptionStatusFilter, and request and response JSON use
// Newtonsoft.
builder.Services.AddControllers(options => options.Filters.Add<ExceptionStatusFilter>()).AddNewtonsoftJson();
// Makes the header scheme the default, so requests without the header get no result rather than a
// failure.
builder.Services.AddAuthentication(HeaderSignInHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, HeaderSignInHandler>(HeaderSignInHandler.SchemeName, null);
builder.Services.AddAuthorization();
builder.Services.AddHostedService<StartupServicesHostedService>();

var app = builder.Build();
// Must run before any Protect or Unprotect call; it comes after Build because the provider comes
// from the app's services.
SecretHelpers.Initialize(app.Services.GetRequiredService<IDataProtectionProvider>());
app.ConfigureAppInsights();
// Authentication runs first so that authorization sees the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
// Blocks until the host shuts down.
app.Run();

public partial class Program;
