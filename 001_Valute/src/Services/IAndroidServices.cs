using System.Threading.Tasks;

namespace Valute.Services
{
    /// <summary>
    /// The i android services.
    /// </summary>
    public interface IAndroidServices
    {
        /// <summary>
        /// The get app version.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        int GetAppVersion();

        /// <summary>
        /// Asks the platform to close the app; it is asynchronous, so code after awaiting it may
        /// not run.
        /// </summary>
        Task CloseApp();
    }

}
