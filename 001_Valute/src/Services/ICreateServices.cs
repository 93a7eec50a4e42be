/*
 * Factory returning the cloud, Android and rewarded-ad service implementations, one method each.
 */
namespace Valute.Services
{
    /// <summary>
    /// The CreateServices interface.
    /// </summary>
    public interface ICreateServices
    {
        ICloudService CloudService();
        IAndroidServices AndroidServices();
        IMonetizeService AdMobIntService();
    }
}
