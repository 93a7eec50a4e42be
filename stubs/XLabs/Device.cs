// Stand-in for XLabs.Platform (not served by any registry): the device interfaces that the app
// resolves at start.
using XLabs.Platform.Services;

namespace XLabs.Platform.Device
{
    public interface IDevice
    {
        string Id { get; }
        IDisplay Display { get; }
        INetwork Network { get; }
    }

    public interface IDisplay
    {
    }
}

namespace XLabs.Platform.Services
{
    public interface INetwork
    {
    }
}
