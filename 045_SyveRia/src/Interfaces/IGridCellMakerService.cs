/*
 * Creates grid nodes from argument objects and updates existing nodes. A flag passed with each
 * update controls cost updates.
 */
using SyveRia.Extensions;
using SyveRia.Models.Parameters;

namespace SyveRia.Interfaces
{
    public interface IGridCellMakerService
    {
        SpaceGridNode CreateCell(CreateCellArgs createCellArgs);
        void UpdateCell(SpaceGridNode cell, UpdateCellArgs ucArgs, bool updateCosts);
    }
}
