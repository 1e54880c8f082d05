/*
 * Bundles the user parameters, routing parameters and area grid given to routing into one object
 * whose properties are set only by its constructor.
 */
using SyveRia.Models;
using UnderfloorHeating.Common.Models.Grid;

namespace UnderfloorHeating.Common.Models.Routing
{
    public class RoutingInputData
    {
        public RoutingInputData(UserParameters _userParameters, RoutingParameters _routingParameters, AreaGrid2D _areaGrid2D)
        {
            UserParameters = _userParameters;
            RoutingParameters = _routingParameters;
            // A new AreaGrid2D is built from the passed grid, while both parameter objects keep
            // the references passed in.
            AreaGrid2D = new AreaGrid2D(_areaGrid2D);

        }


        public AreaGrid2D AreaGrid2D { get; private set; }
        public UserParameters UserParameters { get; private set; }
        public RoutingParameters RoutingParameters { get; private set; }

    }
}
