namespace BelviLix.AutoDesign.Models.Validation.Validators.Interfaces
{
    /// <summary>
    /// Interface for property validators
    /// </summary>
    /// <typeparam name="T">Type of validated value</typeparam>
    public interface IPropertyValueValidator<in T>: IModelValidator
    {
        /// <summary>
        /// Validate a value.
        /// </summary>
        /// <param name="value">Value to be validated.</param>
        /// <returns>Result of validation</returns>
        public ValidationResult Validate(T value);
    }
}
