/*
 * Receives inbound messages as a type string plus untyped data.
 */
namespace PriteTec.Core.Services
{
    public interface IUpdateService
    {
        void ProcessInboundMessages(string type, object data);
    }
}
