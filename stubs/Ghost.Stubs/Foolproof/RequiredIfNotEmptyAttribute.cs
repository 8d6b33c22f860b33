// Stand-in for FoolProof's RequiredIfNotEmptyAttribute (package Foolproof, not served here).
using System.ComponentModel.DataAnnotations;

namespace Foolproof
{
    /// <summary>
    /// The property is required when the dependent property is not empty (not null, and not an
    /// empty or blank string).
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class RequiredIfNotEmptyAttribute : ValidationAttribute
    {
        public RequiredIfNotEmptyAttribute(string dependentProperty)
        {
            DependentProperty = dependentProperty;
        }

        public string DependentProperty { get; private set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var dependentValue = validationContext.ObjectType.GetProperty(DependentProperty).GetValue(validationContext.ObjectInstance, null);

            if (IsEmpty(dependentValue) || !IsEmpty(value))
                return ValidationResult.Success;

            return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.MemberName });
        }

        private static bool IsEmpty(object value)
        {
            return value == null || string.IsNullOrWhiteSpace(value.ToString());
        }
    }
}
