using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

public partial class UserService
{
    /// <summary>
    /// False without a licence or with an invalid one; true when the licence sets no limit; else
    /// whether the users neither archived nor deleted are fewer than the limit.
    /// </summary>
    private async Task<bool> IsUserCountBelowLicenseLimitAsync(CancellationToken cancellationToken)
    {
        var license = _licenseReader.ReadLicense();
        if (license == null || license.TrialLicenseData.IsActive)
            return false;
        if (license.TrialLicenseData.MaxCount == null)
            return true;
        var users = await _userDatabase.GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false);
        return users.Count(u => !u.Archived && !u.Deleted) < license.TrialLicenseData.MaxCount;
    }
}
