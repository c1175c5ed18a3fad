/*
 * Common base for sync payloads: each subclass passes its own validator in through the
 * constructor, and ValidateAsync runs that validator against the instance.
 */
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using PriteTec.Sync.Model.Interfaces;

namespace PriteTec.Sync.Model.Payloads
{
    public class BasePayload : IPayload
    {
        /// <summary>
        /// Set once in the constructor, so each payload object gets a fresh validator tree every
        /// time it is created.
        /// </summary>
        private readonly IValidator _validator;

        public string DeviceId { get; set; }

        public async Task<ValidationResult> ValidateAsync() 
            => await _validator.ValidateAsync(new ValidationContext<BasePayload>(this));

        public BasePayload(IValidator validator)
        {
            _validator = validator;
        }
    }
}
