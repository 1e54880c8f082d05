/*
 * Inserts products through the shared product selection: the pre-operation initializes it, the
 * operation browses, and the post-operation inserts. When the feature info requests it, the
 * post-operation also gathers object handles, starting from an object id captured before
 * insertion.
 */
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.CAD;
using BelviLix.Plugins.CAD.Utils;
using System.Collections.Generic;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

namespace DalneNex.Connect.AutoCAD.Commands
{
  public abstract class InsertCommandBase : CommandBase
  {
    protected List<string> CollectedHandles { get; set; }

    private bool CollectObjectHandles
    {
      get => this.Info.CollectObjectHandles;
      set => this.Info.CollectObjectHandles = value;
    }

    public override bool StartPreOperation(params object[] parameters) => this.productSelection.Initialize();

    public override bool StartOperation(params object[] parameters) => this.productSelection.BrowseProducts();

    public override bool StartPostOperation(params object[] parameters)
    {
      // The id is read before InsertProducts so that it reflects the drawing as it was before
      // anything was inserted.
      ObjectId id = this.CollectObjectHandles ? ACADUtils.GetLastObjectId() : ObjectId.Null;
      bool inserted = this.productSelection.InsertProducts();
      List<string> list;
      // CollectedHandles is overwritten on every run. It becomes null when insertion fails,
      // collection is off, or the captured id is Null.
      if (!inserted || !this.CollectObjectHandles || !(id != ObjectId.Null))
        list = null;
      else
        list = ACADUtils.GetInstalledObjectHandles(id);
      this.CollectedHandles = list;
      return inserted;
    }
  }
}
