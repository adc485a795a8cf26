/*
 * Admin endpoints behind the CreateSetup operation that build the tracker deployment file and
 * check the credentials a client would log on with. Each action reads the deployment content from
 * a fresh snapshot of the global settings. CheckUser validates against the user database under
 * ManicTime authentication and against Windows accounts otherwise. Post returns the deployment
 * content as a downloadable JSON file.
 */
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Http;
using Oblatix.ManicTime.Shared.Users;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.Setup;

[Route("ui-api/setup")]
public class SetupController : Controller
{
    private readonly IAuthorizationTokenAccessor _authorizationTokenAccessor;
    private readonly GlobalAppSettings _globalAppSettings;
    private readonly IUserDatabase _userDatabase;
    private readonly ILogger<SetupController> _logger;

    public SetupController(IAuthorizationTokenAccessor authorizationTokenAccessor, GlobalAppSettings globalAppSettings, IUserDatabase userDatabase, ILogger<SetupController> logger)
    {
        _authorizationTokenAccessor = authorizationTokenAccessor;
        _globalAppSettings = globalAppSettings;
        _userDatabase = userDatabase;
        _logger = logger;
    }

    [Authorize]
    [HttpGet]
    [Route("")]
    public DeploymentFileDto Get()
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.CreateSetup);
        var file = _globalAppSettings.GetSnapshot().GetDeploymentContent();
        DeploymentFileHelper.SetComment(file, true);
        return file;
    }

    [Authorize]
    [HttpGet]
    [Route("checkUser")]
    public async Task<object> CheckUser(string clientUsername, string? clientPassword, bool updateClientPassword, CancellationToken cancellationToken)
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.CreateSetup);
        try
        {
            // Every failure path reports Invalid rather than an error response, including
            // exceptions caught below.
            if (string.IsNullOrEmpty(clientUsername))
            {
                return ClientValidStatus.Invalid;
            }

            var settings = _globalAppSettings.GetSnapshot();
            if (settings.AuthenticationType() == "ManicTime")
            {
                // Usernames are lowercased before the key lookup, so 'Alice' and 'alice' find the
                // same record.
                var matches = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey("ManicTime", clientUsername.ToLower()), cancellationToken);
                if (matches.Length == 0)
                {
                    return ClientValidStatus.Invalid;
                }
                // A user counts as active when LockSecret is null, and matches that are all locked
                // give Locked. More than one unlocked match makes SingleOrDefault throw, which the
                // catch turns into Invalid.
                var activeUser = matches.SingleOrDefault(a => a.LockSecret == null);
                return activeUser == null ? ClientValidStatus.Locked : ClientValidStatus.Valid;
            }

            var parts = clientUsername.Split('\\');
            if (parts.Length != 2)
            {
                return ClientValidStatus.Invalid;
            }

            // Unless the admin is entering a new password, the password already stored in the
            // deployment content is checked instead of the posted one. It is null if there is no
            // server section or no password.
            if (!updateClientPassword)
            {
                var serverSettings = _globalAppSettings.GetSnapshot().GetDeploymentContent();
                DeploymentFileHelper.SetComment(serverSettings, false);
                clientPassword = serverSettings?.Server?.Password;
            }

            var isValid = CheckWindowsUser(parts[0], parts[1], clientPassword);
            return isValid ? ClientValidStatus.Valid : ClientValidStatus.Invalid;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error checking user {user}", clientUsername);
            return ClientValidStatus.Invalid;
        }
    }

    [Authorize]
    [HttpPost]
    [Route("")]
    public object Post(CancellationToken cancellationToken)
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.CreateSetup);
        // The content type and attachment header make the browser save the response as
        // ManicTimeTrackerSettings.json.
        Response.ContentType = MediaTypes.ApplicationJson;
        Response.Headers.Append("Content-Disposition", "attachment; filename=" + "ManicTimeTrackerSettings.json");
        // Missing deployment content or a missing server section is replaced with empty objects,
        // so the URL default below always has a target.
        var deploymentContent = _globalAppSettings.GetSnapshot().GetDeploymentContent() ?? new DeploymentFileDto();
        var obj = (deploymentContent.Server ??= new());
        obj.Url ??= $"{Request.Scheme}://{Request.Host}";
        deploymentContent!._override = "forbid";
        // The output is indented camelCase and omits null properties, so unset settings do not
        // appear in the file.
        return Json(deploymentContent, new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });
    }

    [SupportedOSPlatform("windows")]
    private bool CheckWindowsUser(string domain, string user, string? password)
    {
        // A domain part equal to this machine's name, compared without case, selects local
        // accounts; any other value is treated as a domain name.
        var context = domain.EqualsIgnoringCase(Environment.MachineName) ? ContextType.Machine : ContextType.Domain;
        try
        {
            using var pc = new PrincipalContext(context, domain);
            return pc.ValidateCredentials(user, password);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error checking Windows user {user}", user);
            return false;
        }
    }
}
