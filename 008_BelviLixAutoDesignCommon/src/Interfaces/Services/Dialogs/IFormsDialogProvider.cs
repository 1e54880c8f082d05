namespace BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs
{
    /// <summary>
    /// Dialog provider built on Windows Forms (FormsDialogProvider in the Forms module), picked
    /// when DialogTechType is Forms.
    /// </summary>
    public interface IFormsDialogProvider : IDialogRequestHandlerProvider
    {
    }
}
