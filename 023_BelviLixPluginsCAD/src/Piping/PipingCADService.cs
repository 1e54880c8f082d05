// The AutoCAD piping service: the heating and cooling systems of the open BelviLix project.
using System.Collections.Generic;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Piping
{
    public class PipingCADService : PipingService
    {
        public override List<BelviLixProjectSystem> GetHeatingAndCoolingSystems()
        {
            return CADSystemsService.GetPipingHeatingAndCoolingSystems();
        }
    }
}
