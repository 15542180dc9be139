// Stand-in for the update server, which can't be had here: there is never a newer version.
namespace HanumanInstitute.Apps;

public class UpdateService
{
    public Task<Version?> GetNewerVersionAsync(Version current) => Task.FromResult<Version?>(null);
}
