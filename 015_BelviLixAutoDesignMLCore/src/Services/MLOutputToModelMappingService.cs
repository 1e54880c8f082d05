/*
 * Turns model prediction outputs into routing parameter objects by reflection. Each mapping method
 * walks every prediction and, for each index in its table, reads the float array property "output"
 * plus that index, turns it into a single chosen index through DistributionService, then writes a
 * value derived from that index into the parameter property named by the table. The same
 * properties are written again for every prediction, so with several predictions the last one's
 * values remain, and with none a default-constructed object is returned.
 */
using BelviLix.AutoDesign.ML.Core.Models;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RCRoutingParameters = BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections.RoutingParameters;
using UFHRoutingParameters = BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating.RoutingParameters;

namespace BelviLix.AutoDesign.ML.Core.Services
{
    /// <summary>
    /// Class that maps ML output to the structure of models so we can use it as a routing input.
    /// </summary>
    internal class MLOutputToModelMappingService
    {
        #region Constructors

        /// <summary>
        /// Constructor of <see cref="MLOutputToModelMappingService"/>
        /// </summary>
        public MLOutputToModelMappingService()
        {
            DistributionService = new DistributionService();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shared by both mapping methods to obtain the softmax distribution and the index it
        /// selects.
        /// </summary>
        internal DistributionService DistributionService { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Maps <see cref="RCPrediction"/> predicted hyper-parameter values to the <see cref="RCRoutingParameters"/> object.
        /// </summary>
        /// <param name="predictions">Predicted hyper-parameter values.</param>
        /// <returns>Object with predicted hyper-parameter values.</returns>
        public RCRoutingParameters MapRadiatorConnectionsRoutingParameterValues(
            IEnumerable<RCPrediction> predictions)
        {
            var routingParameters = new RCRoutingParameters();

            foreach (var prediction in predictions)
            {
                // The loop count follows the table size, so predictions must expose properties
                // output0 to output12; a missing property makes GetProperty return null and the
                // following GetValue call throw.
                for (var i = 0; i < dictMappingOutputToParamsForRC.Count; i++)
                {
                    var array = (float[])prediction.GetType()
                       .GetProperty("output" + i.ToString())
                       .GetValue(prediction);

                    // The winning index, not the probabilities, is what reaches the parameters, so
                    // each output array acts as a classification over discrete value buckets.
                    var distribution = DistributionService.GetSoftMaxDistribution(array);
                    var argMax = DistributionService.GetArgMaxOf(distribution);

                    var propertyInfo = routingParameters.GetType().GetProperty(dictMappingOutputToParamsForRC[i]);
                    // Only the last table entry contains this text, so it alone takes the integer
                    // branch.
                    if (dictMappingOutputToParamsForRC[i].Contains("ReturnRouteSide"))
                    {
                        // Buckets are shifted to start at one, e.g. index 0 gives 1 and index 1
                        // gives 2.
                        propertyInfo.SetValue(routingParameters, argMax + 1);
                    }
                    else
                    {
                        // Costs come in half-unit steps, e.g. index 3 gives 1.5. The value is a
                        // double, so the target property must accept that type or SetValue throws.
                        propertyInfo.SetValue(routingParameters, argMax / 2.0);
                    }
                }
            }

            return routingParameters;
        }

        /// <summary>
        /// Maps <see cref="UFHPrediction"/> predicted hyper-parameter values to the <see cref="UFHRoutingParameters"/> object.
        /// </summary>
        /// <param name="predictions">Predicted hyper-parameter values.</param>
        /// <returns>Object with predicted hyper-parameter values.</returns>
        public UFHRoutingParameters MapUnderfloorHeatingRoutingParameterValues(
            IEnumerable<UFHPrediction> predictions)
        {
            var routingParameters = new UFHRoutingParameters();

            foreach (var prediction in predictions)
            {
                // Predictions must expose output0 to output10, matching the eleven entries of the
                // UFH table.
                for (var i = 0; i < dictMappingOutputParamsUFH.Count; i++)
                {
                    var array = (float[])prediction.GetType()
                       .GetProperty("output" + i.ToString())
                       .GetValue(prediction);

                    var distribution = DistributionService.GetSoftMaxDistribution(array);
                    var argMax = DistributionService.GetArgMaxOf(distribution);

                    var paramName = dictMappingOutputParamsUFH[i];
                    var propertyInfo = routingParameters.GetType().GetProperty(paramName);

                    switch (paramName)
                    {
                        case "PreferForwardNeighbor":
                            {
                                // A two-bucket output, where index 1 means true and any other
                                // index means false.
                                propertyInfo.SetValue(routingParameters, argMax == 1);
                                break;
                            }
                        case "MaxNumCellVisit":
                            {
                                // Shifted down by one, so index 0 yields -1 and index 3 yields 2.
                                propertyInfo.SetValue(routingParameters, argMax - 1);
                                break;
                            }
                        case "MinCoveragePercentage":
                            {
                                // Quarter-free thirds after the shift, e.g. index 1 gives 0, index
                                // 4 gives 1.0 and index 0 gives about -0.33.
                                propertyInfo.SetValue(routingParameters, (float)(argMax - 1) / 3);
                                break;
                            }
                        case "StartPoint":
                            {
                                // The index must be 0 to 7 or the lookup throws. The stored array
                                // is the same instance held in the static table, so changing it
                                // through the parameters would change the table too.
                                propertyInfo.SetValue(routingParameters, dictMappingOutputPointsUFH[argMax]);
                                break;
                            }
                        default:
                            {
                                // Remaining parameters take the raw index unchanged.
                                propertyInfo.SetValue(routingParameters, argMax);
                                break;
                            }
                    }
                }
            }

            return routingParameters;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Index order must match the order of the model's outputs; the key is the output number
        /// and the value is the property name set on the RC parameters.
        /// </summary>
        private static Dictionary<int, string> dictMappingOutputToParamsForRC = new()
        {
            {0, "KitchenCost"},
            {1, "LivingRoomCost"},
            {2, "BedroomCost"},
            {3, "OfficeCost"},
            {4, "BathroomCost"},
            {5, "CorridorCost"},
            {6, "TechnicalCost"},
            {7, "StorageCost"},
            {8, "ColdStorageCost"},
            {9, "PreferWallsCost"},
            {10, "BendCost"},
            {11, "ObstacleCost"},
            {12, "ReturnRouteSide"},
        };

        private static Dictionary<int, string> dictMappingOutputParamsUFH = new()
        {
            {0, "PathFollowCellPreference"},
            {1, "WallCellValue"},
            {2, "PathNeighborCellValue"},
            {3, "ObstacleNeighborCellValue"},
            {4, "ExternalWallCellValue"},
            {5, "MinCellsBeforeTurning"},
            {6, "PreferForwardValue"},
            {7, "MaxNumCellVisit"},
            {8, "MinCoveragePercentage"},
            {9, "PreferForwardNeighbor"},
            {10, "StartPoint"},
        };

        /// <summary>
        /// Eight candidate start points on the unit square's edge, stepping from (0,0) up the left
        /// side, across the top, down the right side and back along the bottom to (0.5,0).
        /// </summary>
        private static Dictionary<int, float[]> dictMappingOutputPointsUFH = new()
        {
            {0, new float[] {0, 0} },
            {1, new float[] {0, 0.5f} },
            {2, new float[] {0, 1} },
            {3, new float[] {0.5f, 1} },
            {4, new float[] {1, 1} },
            {5, new float[] {1, 0.5f} },
            {6, new float[] {1, 0} },
            {7, new float[] {0.5f, 0} },
        };

        #endregion
    }
}
