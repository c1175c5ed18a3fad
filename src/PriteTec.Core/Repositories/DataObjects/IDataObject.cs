/*
 * Contract for stored objects, each identified by a settable string key.
 */
namespace PriteTec.Core.Repositories.DataObjects
{
    public interface IDataObject
    {
        string Key { get; set; }
    }
}
