/*
 * An interface with one member, GetIpAddress, which takes no arguments and returns a System.Net
 * IPAddress.
 */
using System.Net;

namespace FieldServiceApp.Helpers.Interfaces
{
    public interface IIpAddress
    {
        IPAddress GetIpAddress();
    }
}
