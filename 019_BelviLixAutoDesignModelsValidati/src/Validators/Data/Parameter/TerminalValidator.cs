/*
 * Checks a terminal in order: it requires a non-null, non-empty connection point collection,
 * compares the type with TerminalType.None, and then runs the label and geometry checks. Each
 * result is added to one set.
 */
using System.Linq;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation.Enums;

namespace BelviLix.AutoDesign.Models.Validation.Validators.Data.Parameter;

internal class TerminalValidator : ModelMemberValidatorBase<ITerminal>
{
    public TerminalValidator(ModelValidationContext vc) : base(vc)
    {
    }
    
    protected override ValidationResultSet Validate(ITerminal model)
    {
        var set = new ValidationResultSet();

        // Connection points
        var result = ValidationResult.CreateByBoolean(model.ConnectionPoints != null, ValidationResultCode.MissingValue,
            ValidationContext.PeekContextString(nameof(ITerminal.ConnectionPoints)));
        set.Add(result);
        
        // Any() is reached only when ConnectionPoints is not null; otherwise the condition falls
        // back to false, so a null collection is reported as both MissingValue and EmptyList. The
        // individual connection points are not validated here.
        result = ValidationResult.CreateByBoolean(model.ConnectionPoints?.Any() ?? false,
            ValidationResultCode.EmptyList, ValidationContext.PeekContextString(nameof(ITerminal.ConnectionPoints)));
        set.Add(result);

        // Type
        result = ValidationResult.CreateByInEquality(TerminalType.None, model.Type, ValidationResultCode.InvalidValue,
            ValidationContext.PeekContextString(nameof(ITerminal.Type)));
        set.Add(result);

        // Labels
        result = this.ValidateLabels(model);
        set.Add(result);

        // Geometry
        result = this.ValidateGeometry(model);
        set.Add(result);

        return set;
    }
}
