/*
 * FluentValidation property validator that fails when two elements of a class collection share the
 * same string form of one named property. On failure it supplies ElementName for the message.
 */
using FluentValidation.Validators;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PriteTec.Common.PropertyValidators
{
    public class UniqueValidator<T> : PropertyValidator where T : class
    {
        private readonly string _elementName;

        public UniqueValidator(string elementName)
            : base("{PropertyName} {ElementName} must be unique.")
        {
            _elementName = elementName;
        }

        protected override bool IsValid(PropertyValidatorContext context)
        {
            if (context.PropertyValue == null)
            {
                return true;
            }

            if (context.PropertyValue.GetType().GetInterface("IEnumerable") is null)
            {
                throw new System.InvalidOperationException("Validator must be applied to a complex generic collection.");
            }

            // GetDeclaredProperty finds only properties declared on T itself, not inherited ones.
            var property = typeof(T).GetTypeInfo().GetDeclaredProperty(_elementName);
            var enumerable = (IEnumerable<T>)context.PropertyValue;
            var hashSet = new HashSet<string>();

            // A null property value adds a null key, so two elements with null values count as
            // duplicates; e.g. codes "A","B","A" fail at the third element.
            if (enumerable.All(x => hashSet.Add(property.GetValue(x)?.ToString()))) 
            {
                return true; 
            }

            context.MessageFormatter.AppendArgument("ElementName", _elementName);
            return false;
        }
    }
}
