/*
 * Declares asynchronous notification registration of this device under tags, returning a success
 * flag.
 */
using System.Threading.Tasks;

namespace WelsaNia.Services
{
    public interface INotificationDeviceRegistration
    {
        Task<bool> DeviceRegistration(string[] tags);
    }
}
