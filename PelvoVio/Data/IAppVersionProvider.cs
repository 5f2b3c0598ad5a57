/*
 * Lets shared code ask the platform for the app's version string.
 */
namespace PelvoVio.Data
{
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
