/*
 * Runs a connect command as three guarded steps (pre-operation, operation, post-operation), each
 * wrapped so that exceptions become handled error reports with a step-specific code. Every step,
 * whether it succeeds or fails, then raises a feature-invoked event with its status. Execute is
 * the entry point: it refuses disabled features, sets a ConfigManager flag for the duration of the
 * call, and applies the culture from MCUtils.GetLanguage. It then either runs the three steps
 * itself when standalone, or only raises a Start event. Subclasses override the Start* hooks,
 * while the Try* wrappers are sealed. ConnectionInfo lazily takes the settings of the first
 * AutoCAD button whose feature key matches this feature.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.CAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.TorleTro;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Extensions;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Product;
using RenriRix;
using RenriRix.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Utils;

namespace DalneNex.Connect.AutoCAD.Commands
{
  public abstract class CommandBase : ConnectFeatureBase, IConnectFeature
  {
    protected ProductSelection productSelection;
    private ConnectionSettings _ConnectionInfo;

    public abstract string CommandsName { get; }

    protected abstract string AppName { get; }

    public ConnectionSettings ConnectionInfo
    {
      get
      {
        // The value is cached only once the lookup finds a match; while no button matches, it
        // stays null and the search repeats on every read. productSelection must already be
        // assigned before the first read.
        if (this._ConnectionInfo == null)
          this._ConnectionInfo = productSelection.Settings.AutoCADSettings.Buttons.FirstOrDefault<AutoCADButton>(btn => btn.ConnSettings.FeatureKey == this.Info.Key)?.ConnSettings;
        return this._ConnectionInfo;
      }
    }

    public override ProductSelectionBase GetProductSelectionBase() => this.productSelection;

    public virtual void Execute()
    {
      // A disabled feature gets only an information message: no step runs and no event is raised.
      if (!this.IsEnabled)
      {
        "Cancelled! Feature is not enabled.".ShowInfoMessage(new ConnectErrorCode?());
      }
      else
      {
        try
        {
          // The flag is set before the culture scope opens and cleared in finally, so it is reset
          // even when the scope or a step throws.
          ConfigManager.IsInsideConnectCode = true;
          using (new CultureSettings(MCUtils.GetLanguage()))
          {
            // When not standalone, only the Start event is raised here and none of the three steps
            // is run.
            if (this.IsStandAlone)
              this.ExecuteAsStandalone();
            else
              this.InvokeOnFeatureInvoked(new FeatureInvokeEventArgs(FeatureStep.Start, this.IsEnabled.ToFeatureStatus()));
          }
        }
        catch (Exception ex)
        {
          ex.HandleError();
        }
        finally
        {
          ConfigManager.IsInsideConnectCode = false;
        }
      }
    }

    /// <summary>
    /// The default hooks report success, so a subclass need only override the steps it uses.
    /// </summary>
    public override bool StartPreOperation(params object[] parameters) => true;

    public sealed override bool TryStartPreOperation(params object[] parameters)
    {
      // If the feature is disabled, succeeded stays false without any message, and the finally
      // block still reports that failure status.
      bool succeeded = false;
      try
      {
        if (this.IsEnabled)
        {
          bool? useBelvilixDialogs = this.Info.UseBelviLixDialogs;
          // A command that asks for BelviLix dialogs is refused before any work starts when BelviLix
          // is not loaded; a null UseBelviLixDialogs counts as false.
          if (useBelvilixDialogs.GetValueOrDefault() == true & useBelvilixDialogs.HasValue && !MCUtils.IsBelviLixLoaded(false))
          {
            Resources.BelviLixNotLoaded.ShowErrorMessage(new ConnectErrorCode?(ConnectErrorCode.Compatibility_BelviLixNotLoaded));
            return false;
          }
          succeeded = this.StartPreOperation(parameters);
        }
      }
      catch (OperationCanceledException ex)
      {
        // Cancellation is reported at Information level with a final argument of false, whereas
        // other failures use Error level and true.
        ex.HandleError(ConnectErrorLevel.Information, ConnectErrorCode.PreOperation_Canceled, false);
        succeeded = false;
      }
      catch (Exception ex)
      {
        ex.HandleError(ConnectErrorLevel.Error, ConnectErrorCode.PreOperation_Failed, true);
        succeeded = false;
      }
      finally
      {
        // Because the event is raised in finally, it also fires for the early return above, with
        // succeeded still false.
        this.InvokeOnFeatureInvoked(new FeatureInvokeEventArgs(FeatureStep.PreOperation, succeeded.ToFeatureStatus(), parameters));
      }
      return succeeded;
    }

    public override bool StartOperation(params object[] parameters) => true;

    public sealed override bool TryStartOperation(params object[] parameters)
    {
      bool succeeded = false;
      try
      {
        if (this.IsEnabled)
          succeeded = this.StartOperation(parameters);
      }
      catch (OperationCanceledException ex)
      {
        ex.HandleError(ConnectErrorLevel.Information, ConnectErrorCode.Operation_Canceled, false);
        succeeded = false;
      }
      catch (Exception ex)
      {
        ex.HandleError(ConnectErrorLevel.Error, ConnectErrorCode.Operation_Failed, true);
        succeeded = false;
      }
      finally
      {
        // A failed operation with SwitchInfo present reports Error together with that SwitchInfo;
        // every other outcome reports the status derived from succeeded.
        this.InvokeOnFeatureInvoked(!succeeded && this.productSelection.SwitchInfo != null ? new FeatureInvokeEventArgs(FeatureStep.Operation, FeatureStatus.Error, this.productSelection.SwitchInfo, parameters) : new FeatureInvokeEventArgs(FeatureStep.Operation, succeeded.ToFeatureStatus(), parameters));
      }
      return succeeded;
    }

    public override bool StartPostOperation(params object[] parameters) => true;

    public sealed override bool TryStartPostOperation(params object[] parameters)
    {
      bool succeeded = false;
      try
      {
        if (this.IsEnabled)
          succeeded = this.StartPostOperation(parameters);
      }
      catch (OperationCanceledException ex)
      {
        ex.HandleError(ConnectErrorLevel.Information, ConnectErrorCode.PostOperation_Canceled, false);
        succeeded = false;
      }
      catch (Exception ex)
      {
        ex.HandleError(ConnectErrorLevel.Error, ConnectErrorCode.PostOperation_Failed, true);
        succeeded = false;
      }
      finally
      {
        this.InvokeOnFeatureInvoked(new FeatureInvokeEventArgs(FeatureStep.PostOperation, succeeded.ToFeatureStatus(), parameters));
      }
      return succeeded;
    }

    protected virtual void ExecuteAsStandalone()
    {
      try
      {
        // Short-circuit order: the operation runs only if the pre-operation succeeded, and the
        // post-operation only if both did. The post-operation's result is ignored.
        if (!(this.TryStartPreOperation() && this.TryStartOperation()))
          return;
        this.TryStartPostOperation();
      }
      catch (Exception ex)
      {
        // The Try* methods handle their own exceptions, so this catches what escapes them, such as
        // an exception thrown while raising an event in their finally blocks.
        ex.HandleError();
      }
    }
  }
}
