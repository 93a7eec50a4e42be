/*
 * Asynchronously saves a device record from old and new user names and status.
 */
namespace Valute.Services
{
    using System.Threading.Tasks;

    public interface ICloudService
    {
        Task<bool> SalvaDeviceAsync(string oldUserName, string newUserName, string status);
    }
}
