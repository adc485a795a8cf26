/*
 * Holds the user service's dependencies, one read-only field each, all set once in the
 * constructor. Most come straight from dependency injection. The licence reader is instead
 * resolved from the service provider during construction, so it must already be registered by
 * then. The Active Directory lookup is optional and stays null when none is passed. Other parts of
 * the partial class use these fields: the licence check reads the licence reader and the user
 * database, and the timeline deletion uses the timeline service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Oblatix.ManicTime.Server.ActiveDirectory;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.LeaveOfAbsence.AllowedLeaves;
using Oblatix.ManicTime.Server.Notifications;
using Oblatix.ManicTime.Server.Screenshots;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Authentication;
using Oblatix.ManicTime.Shared.Multitenancy;
using Oblatix.ManicTime.Shared.ProductivityAndCategories;
using Oblatix.ManicTime.Shared.Tagging;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.TimeProviders;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

public partial class UserService
{
    /// <summary>
    /// The source of the user list that the licence-limit check counts.
    /// </summary>
    private readonly IUserDatabase _userDatabase;
    /// <summary>
    /// The settings store; its single updater lock is shared with every other writer of settings.
    /// </summary>
    private readonly GlobalAppSettings _globalAppSettings;
    private readonly ITokenGenerator _tokenGenerator;
    private readonly IPasswordHasher _passwordHasher;
    private readonly ILogger<UserService> _logger;
    private readonly ITimeProvider _timeProvider;
    /// <summary>
    /// Each ReadLicense call reads the stored licence again from the current settings snapshot and
    /// checks it.
    /// </summary>
    private readonly LicenseReader _licenseReader;
    /// <summary>
    /// Lists the timelines and deletes the ones a user owns.
    /// </summary>
    private readonly ITimelineService _timelineService;
    /// <summary>
    /// The current context sits in a static async-local, so every factory instance sees the same
    /// value.
    /// </summary>
    private readonly UserContextScopeFactory _userContextScopeFactory;
    private readonly ServerRoleDatabase _serverRoleDatabase;
    /// <summary>
    /// A user's leave documents and notifications are deleted through these two services, and each
    /// of them scans its whole collection.
    /// </summary>
    private readonly LeaveService _leaveService;
    private readonly NotificationService _notificationService;
    private readonly AnnualLeaveDatabase _annualLeaveDatabase;
    private readonly MultitenancySettings _multitenancySettings;
    private readonly LeaveTypeDatabase _leaveTypeDatabase;
    private readonly TagCombinationListDatabase _tagCombinationListDatabase;
    private readonly AssignmentUpdaterFactory _assignmentUpdaterFactory;
    private readonly TeamDatabase _teamDatabase;
    /// <summary>
    /// Deletes a user's screenshot folder from disk, with everything in it.
    /// </summary>
    private readonly ScreenshotsDiagnosticsService _screenshotsDiagnosticsService;
    /// <summary>
    /// Registered on Windows only, so null elsewhere.
    /// </summary>
    private readonly IActiveDirectoryApi? _windowsUserFinder;

    /// <summary>
    /// The licence reader is resolved from the provider, as the licence controller does.
    /// </summary>
    public UserService(
        IServiceProvider serviceProvider,
        IUserDatabase userDatabase,
        GlobalAppSettings globalAppSettings,
        ITokenGenerator tokenGenerator,
        IPasswordHasher passwordHasher,
        ILogger<UserService> logger,
        ITimeProvider timeProvider,
        ITimelineService timelineService,
        UserContextScopeFactory userContextScopeFactory,
        ServerRoleDatabase serverRoleDatabase,
        LeaveService leaveService,
        NotificationService notificationService,
        AnnualLeaveDatabase annualLeaveDatabase,
        MultitenancySettings multitenancySettings,
        LeaveTypeDatabase leaveTypeDatabase,
        TagCombinationListDatabase tagCombinationListDatabase,
        AssignmentUpdaterFactory assignmentUpdaterFactory,
        TeamDatabase teamDatabase,
        ScreenshotsDiagnosticsService screenshotsDiagnosticsService,
        IActiveDirectoryApi? windowsUserFinder = null)
    {
        // GetRequiredService throws when LicenseReader is not registered, so the construction
        // fails.
        _licenseReader = serviceProvider.GetRequiredService<LicenseReader>();
        _userDatabase = userDatabase;
        _globalAppSettings = globalAppSettings;
        _tokenGenerator = tokenGenerator;
        _passwordHasher = passwordHasher;
        _logger = logger;
        _timeProvider = timeProvider;
        _timelineService = timelineService;
        _userContextScopeFactory = userContextScopeFactory;
        _serverRoleDatabase = serverRoleDatabase;
        _leaveService = leaveService;
        _notificationService = notificationService;
        _annualLeaveDatabase = annualLeaveDatabase;
        _multitenancySettings = multitenancySettings;
        _leaveTypeDatabase = leaveTypeDatabase;
        _tagCombinationListDatabase = tagCombinationListDatabase;
        _assignmentUpdaterFactory = assignmentUpdaterFactory;
        _teamDatabase = teamDatabase;
        _screenshotsDiagnosticsService = screenshotsDiagnosticsService;
        _windowsUserFinder = windowsUserFinder;
    }
}
