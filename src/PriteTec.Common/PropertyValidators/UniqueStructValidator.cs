/*
 * FluentValidation property validator that passes when a collection of value-type elements has no
 * duplicates under default equality. A null collection passes.
 */
using FluentValidation.Validators;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Common.PropertyValidators
{
    public class UniqueStructValidator<T> : PropertyValidator where T : struct
    {
        public UniqueStructValidator()
            : base("{PropertyName} must contain unique values.")
        {
        }

        protected override bool IsValid(PropertyValidatorContext context)
        {
            if (context.PropertyValue == null)
            {
                return true;
            }

            // A property that is not a collection throws instead of failing validation.
            if (context.PropertyValue.GetType().GetInterface("IEnumerable") is null)
            {
                throw new System.InvalidOperationException("Validator must be applied to a struct generic collection.");
            }

            var enumerable = (IEnumerable<T>)context.PropertyValue;
            var hashSet = new HashSet<T>();

            // All stops at the first element HashSet.Add rejects, e.g. [1,2,1] fails on the second
            // 1.
            return enumerable.All(x => hashSet.Add(x));
        }
    }
}
