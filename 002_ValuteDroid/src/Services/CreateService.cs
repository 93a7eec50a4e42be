/*
 * Hands out a new Android implementation of each shared service interface per call, so state like
 * the CloudServices device lookup isn't shared.
 */
using Valute.Services; 

namespace Valute.Droid.Services
{
    public class CreateService : ICreateServices
    {
        public ICloudService CloudService()
        {
            return new CloudServices();
        }

        public IAndroidServices AndroidServices()
        {
            return new AndroiServices();
        }

        public IMonetizeService AdMobIntService()
        {
            return new Valute.Droid.Monetize.AdMobIntService();
        }
    }
}
