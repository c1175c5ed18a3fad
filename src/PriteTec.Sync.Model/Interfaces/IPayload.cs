/*
 * Payloads that carry a device id and validate themselves asynchronously into a FluentValidation
 * result.
 */
using System.Threading.Tasks;
using FluentValidation.Results;

namespace PriteTec.Sync.Model.Interfaces
{
    public interface IPayload
    {
        string DeviceId { get; set; }

        Task<ValidationResult> ValidateAsync();
    }
}
