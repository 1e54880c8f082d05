namespace BelviLix.AutoDesign.Models.Validation.Enums;

/// <summary>
/// Outcome codes of a validation check, each tied to the property named in its result.
/// </summary>
public enum ValidationResultCode
{
    /// <summary>
    /// Zero stands for no code set, which is kept apart from a successful check.
    /// </summary>
    None = 0,
    
    /// <summary>
    /// The passing outcome; every other code except None reports a kind of failure.
    /// </summary>
    Success,
    
    /// <summary>
    /// The value is invalid.
    /// </summary>
    InvalidValue,

    /// <summary>
    /// The value to be validated was negative. This is not allowed.
    /// </summary>
    NegativeValueNotAllowed,

    /// <summary>
    /// The value to be validated was not present or initialized.
    /// </summary>
    MissingValue,

    /// <summary>
    /// An item in the list being validated was not found.
    /// </summary>
    MissingItem,

    /// <summary>
    /// The list being validated was empty.
    /// </summary>
    EmptyList,

    /// <summary>
    /// The value is out of valid range. It could be eg. coordinates
    /// </summary>
    ValueOutOfRange,
        
    /// <summary>
    /// The value is too low. A low value limit exists.
    /// </summary>
    LowValue,

    /// <summary>
    /// The value is too high. A high value limit exists.
    /// </summary>
    HighValue,
    
    /// <summary>
    /// The two values are identical.
    /// </summary>
    EqualValues,

    /// <summary>
    /// The two values are required to be equal, but are inconsistent.
    /// </summary>
    InconsistentValues,
    
    /// <summary>
    /// A required terminal is not inside a room
    /// </summary>
    TerminalNotInsideRoom,
    
    /// <summary>
    /// Some unknown error happened
    /// </summary>
    UnknownValidationError
}
