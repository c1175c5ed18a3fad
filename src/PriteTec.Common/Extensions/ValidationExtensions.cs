/*
 * FluentValidation rule-builder extensions that attach duplicate checks to collection properties.
 * MustBeUnique is for value-type elements, and IsUnique is for class elements compared by one
 * named property.
 */
using FluentValidation;
using PriteTec.Common.PropertyValidators;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PriteTec.Common.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class ValidationExtensions
    {
        public static IRuleBuilderOptions<TItem, IEnumerable<TElement>> MustBeUnique<TItem, TElement>(
            this IRuleBuilder<TItem, IEnumerable<TElement>> ruleBuilder)
            where TElement : struct
        {
            return ruleBuilder.SetValidator(new UniqueStructValidator<TElement>());
        }

        /// <summary>
        /// uniqueProperty must name a property declared on TElement itself, and its values are
        /// compared as strings.
        /// </summary>
        public static IRuleBuilderOptions<TItem, IEnumerable<TElement>> IsUnique<TItem, TElement>(
            this IRuleBuilder<TItem, IEnumerable<TElement>> ruleBuilder,
            string uniqueProperty)
            where TElement : class
        {
            return ruleBuilder.SetValidator(new UniqueValidator<TElement>(uniqueProperty));
        }
    }
}
