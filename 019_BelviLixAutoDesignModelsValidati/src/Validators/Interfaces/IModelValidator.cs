namespace BelviLix.AutoDesign.Models.Validation.Validators.Interfaces
{
    /// <summary>
    /// Simple model validation interface.
    /// </summary>
    public interface IModelValidator
    {
        /// <summary>
        /// Context that supplies the property path strings the validators attach to their results.
        /// </summary>
        public ModelValidationContext ValidationContext { get; }
        
        /// <summary>
        /// Validate the given model.
        /// </summary>
        /// <param name="model">Model to validate</param>
        /// <returns>Result of the validation</returns>
        public ValidationResultSet Validate(object model);
    }
}
