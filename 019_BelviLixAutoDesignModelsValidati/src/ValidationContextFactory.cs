/*
 * Builds a ModelValidationContext rooted at "Parameter" or "Result". For parameter input, it fills
 * the context's ProprietaryValidationSet with validator lambdas keyed by index-free dotted paths
 * such as "Parameter.Space.Terminals". The design domain read from the input picks which private
 * builder runs, while result input only gets a bare "Result" context. Callers narrow the set later
 * with ValidationSetForCurrentContext, which keeps only validators whose key equals the runtime
 * path without indexes, so keys must match exactly. The lambdas capture the helper contexts and
 * the parameter object, and the hand-written ones report paths built from those captures rather
 * than from the runtimeContext they receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Validation;
using BelviLix.AutoDesign.Models.Validation.Enums;
using BelviLix.AutoDesign.Models.Validation.Validators;

namespace BelviLix.AutoDesign.Models.Validation
{
    /// <summary>
    /// Created modelValidationContext staticly to simplify way on overriding ValidationExtModel without causing huge number of unnecessary object creations.
    /// </summary>
    public class ValidationContextFactory
    {
        /// <summary>
        /// Dispatches on mp.Options.DesignDomain; any domain other than radiator or underfloor
        /// heating throws ArgumentOutOfRangeException.
        /// </summary>
        public static ModelValidationContext CreateContext(IMADParameter mp)
        {
            switch (mp.Options.DesignDomain)
            {
                case DesignDomain.RadiatorHeating:
                    return CreateRadiatorContext(mp);
                case DesignDomain.UnderfloorHeating:
                    return CreateUFHContext(mp);
                default:
                    throw new ArgumentOutOfRangeException(nameof(mp.Options.DesignDomain), mp.Options.DesignDomain, null);
            }
        }

        public static ModelValidationContext CreateContext(IMADResult mr)
        {
            // A result without metadata has no domain to switch on, so it gets the generic context
            // instead of throwing.
            if (mr.MetaData == null)
                return CreateGenericContext(mr);

            switch (mr.MetaData.DesignDomain)
            {
                case DesignDomain.RadiatorHeating:
                    return CreateRadiatorContext(mr);
                case DesignDomain.UnderfloorHeating:
                    return CreateUFHContext(mr);
                default:
                    throw new ArgumentOutOfRangeException(nameof(mr.MetaData.DesignDomain), mr.MetaData.DesignDomain, null);
            }
        }

        /// <summary>
        /// RadiatorCasting can't currently be instantiated staticly to cause only single object creation
        /// RadiatorConnection does rely on runtimecontext here
        /// </summary>
        /// <param name="mr"></param>
        /// <returns></returns>
        private static ModelValidationContext CreateRadiatorContext(IMADResult mr)
        {
            // No validations are registered, so copying the set for any runtime context yields an
            // empty set.
            return new ModelValidationContext("Result");
        }
        
        private static ModelValidationContext CreateRadiatorContext(IMADParameter mp)
        {
            string paramString = "Parameter";
            // Root context that owns the validation set returned to the caller; the helper
            // contexts below only supply key and report strings.
            var currentContext = new ModelValidationContext(paramString);
            // ConstructFromContextStrings pushes each name in order and GetContextString reverses
            // the stack, so the key becomes "Parameter.Options.RouteOptions.StartList".
            var startListContext = ModelValidationContext.ConstructFromContextStrings(paramString, "Options", "RouteOptions", "StartList");
            // Created once per factory call and captured by the lambda, so every run of this
            // validator compares against the same one-element list.
            List<RoutePoint> compareList = new List<RoutePoint> {new RoutePoint()};//Empty compareList to validate against as list should always have startPoint

            //Construct context string from context strings for this validation instance.
            //Validation function is given inline with addValidation using ModelValidationContext to construct runtime context how it should
            currentContext.ProprietaryValidationSet.AddValidation(startListContext.GetContextString(false),
                (runtimeContext, valueObj) =>
                {
                    // Hands the runtimeContext to the list validator, whereas the hand-written
                    // checks below ignore it and use captured contexts.
                    var listValidator = new ListPropertyValidator<List<RoutePoint>>(compareList, ListValidationMode.Count, runtimeContext);
                    return listValidator.Validate(valueObj);
                });

            var terminalsContext = ModelValidationContext.ConstructFromContextStrings(paramString, "Space", "Terminals");

            // No index was ever set on terminalsContext, so GetContextString(true) gives the same
            // "Parameter.Space.Terminals" key that false would.
            currentContext.ProprietaryValidationSet.AddValidation(terminalsContext.GetContextString(true),
                (runtimeContext, valueObj) =>
                {
                    // Anything that is not an IEnumerable<ITerminal>, including null, becomes null
                    // here and is reported as MissingValue.
                    List<ITerminal> terminalsList = (valueObj as IEnumerable<ITerminal>)?.ToList();

                    ValidationResultSet resultSet = new ValidationResultSet();
                    // CreateByBoolean always returns a result, so a Success entry is added when
                    // the list exists; the returned set mixes successes with failures.
                    ValidationResult validationResult =
                        ValidationResult.CreateByBoolean(terminalsList != null, ValidationResultCode.MissingValue, terminalsContext.GetContextString(true));
                    resultSet.Add(validationResult);
                    
                    // Stops after the MissingValue result, because every later check reads from
                    // the list.
                    if (terminalsList == null)
                        return resultSet;
                    
                    // An empty list fails with EmptyList but does not return. The loop is then
                    // skipped, and the distinct-type check below also fails because it finds zero
                    // types.
                    validationResult =
                        ValidationResult.CreateByBoolean((terminalsList.Any()), ValidationResultCode.EmptyList,
                            terminalsContext.GetContextString(true));
                    resultSet.Add(validationResult);
          
                    for (int index = 0; index < terminalsList.Count; index++)
                    {
                        ITerminal terminal = terminalsList[index];

                        // A terminal passes when some connection point type satisfies IsSupply and
                        // some satisfies IsReturn.
                        var isInletAndoutlet = terminal.ConnectionPoints.Any(cp => cp.Type.IsSupply()) &&
                                               terminal.ConnectionPoints.Any(cp => cp.Type.IsReturn());

                        if (!isInletAndoutlet)
                        {
                            // Seeds a fresh context with the whole terminals path as one entry
                            // carrying the index. For index 2, after the two pushes,
                            // GetContextString(true) yields
                            // "Parameter.Space.Terminals[2].ConnectionPoints.Type". Only failures
                            // are added per terminal.
                            ModelValidationContext elementContext = new ModelValidationContext(terminalsContext.GetContextString(true), index.ToString());
                            elementContext.PushContext("ConnectionPoints");
                            elementContext.PushContext("Type");
                            validationResult = ValidationResult.CreateByBoolean(false, ValidationResultCode.InvalidValue,
                                elementContext.GetContextString(true));
                            resultSet.Add(validationResult);
                        }
                        
                        // Reads the rooms of the mp captured at factory time, not anything from
                        // valueObj. The non-short-circuit & evaluates both tests, and a room
                        // qualifies only if it contains every connection point position and the
                        // bounding-box centre. A terminal with no connection points passes All
                        // vacuously, so only its centre counts.
                        bool isInsideOfAnyRoom = mp.Space.Rooms.Any(room =>
                            terminal.ConnectionPoints.All(cp => room.IsPointInside(cp.Position.ToVector2())) &
                            room.IsPointInside(terminal.GetBoundingBox()?.GetCenterPoint().ToVector2()));
                        
                        if (!isInsideOfAnyRoom)
                        {
                            // This path stops at the element itself, e.g.
                            // "Parameter.Space.Terminals[0]".
                            ModelValidationContext elementContext = new ModelValidationContext(terminalsContext.GetContextString(true), index.ToString());
                            validationResult = ValidationResult.CreateByBoolean(isInsideOfAnyRoom, ValidationResultCode.TerminalNotInsideRoom,
                                elementContext.GetContextString(true));
                            resultSet.Add(validationResult);
                        }
                    }

                    // Lazy query over all terminals; Count() below enumerates it.
                    var cpTypes = terminalsList.SelectMany(terminal => terminal.ConnectionPoints.Select(cp => cp.Type))
                        .Distinct();
                    
                    // A separate context is built per run so the shared captured terminalsContext
                    // keeps its path.
                    var cpTypesContext = ModelValidationContext.ConstructFromContextStrings(paramString, "Space", "Terminals");
                    cpTypesContext.PushContext("ConnectionPoints");
                    cpTypesContext.PushContext("Type");
                    // Exactly two distinct types pass. For example, Supply on some terminals and
                    // Return on others gives 2, but Inlet appearing anywhere makes 3 and fails
                    // with InconsistentValues, reported without an index.
                    validationResult = ValidationResult.CreateByBoolean(cpTypes.Count() == 2, ValidationResultCode.InconsistentValues,
                        cpTypesContext.GetContextString(false));
                    resultSet.Add(validationResult);
                    
                    return resultSet;
                });

            // Key "Parameter.Space.Terminals.ConnectionPoints.Type", the same path string the
            // terminals check uses for its type failures, minus any index.
            ModelValidationContext cpTypeContext = ModelValidationContext.ConstructFromContextStrings(paramString, "Space", "Terminals", "ConnectionPoints", "Type");
            // Built once per factory call and shared by every run of the enum check.
            List<ConnectionType> allowedList = new List<ConnectionType> {ConnectionType.Supply, ConnectionType.Return, ConnectionType.Inlet, ConnectionType.Outlet};
            currentContext.ProprietaryValidationSet.AddValidation(cpTypeContext.GetContextString(false),
                (runtimeContext, valueObj) =>
                {
                    var enumValidator = new EnumPropertyValidator<ConnectionType>(allowedList, runtimeContext);
                    return enumValidator.Validate(valueObj);
                });

            ModelValidationContext routeConfTypeCntx =
                ModelValidationContext.ConstructFromContextStrings(paramString, "Options", "RouteOptions", "RouteConfigurationType");
            
            currentContext.ProprietaryValidationSet.AddValidation(routeConfTypeCntx.GetContextString(false),
                (runtimeContext, valueObj) =>
                {
                    ValidationResultSet resultSet = new ValidationResultSet();
                    // Equals compares against the boxed enum values, so only a
                    // RouteConfigurationType equal to Parallel or Serial passes; null fails with
                    // InvalidValue instead of throwing.
                    ValidationResult validationResult = ValidationResult.CreateByBoolean(valueObj != null &&
                                                                                          (valueObj.Equals(RouteConfigurationType.Parallel) ||
                                                                                           valueObj.Equals(RouteConfigurationType.Serial)),
                        ValidationResultCode.InvalidValue,
                        routeConfTypeCntx.GetContextString(false));
                    resultSet.Add(validationResult);
                    return resultSet;
                });
            
            
            ModelValidationContext segmentSpacingCntx =
                ModelValidationContext.ConstructFromContextStrings(paramString, "Options", "RouteOptions", "SegmentSpacing");

            currentContext.ProprietaryValidationSet.AddValidation(segmentSpacingCntx.GetContextString(false),
                (runtimeContext, valueObj) =>
                {
                    ValidationResultSet resultSet = new ValidationResultSet();
                    // The TryParse result is ignored, so text that does not parse as an int leaves
                    // value at 0, which is then range-checked like any number. valueObj must be
                    // non-null because ToString is called on it.
                    int.TryParse(valueObj.ToString(), out int value);
                    // Bounds come from the radiator connection constants and are inclusive;
                    // ValidatedValue records "value / min - max".
                    ValidationResult validationResult = ValidationResult.CreateByIntRange(ValidationCheckFixedValues.RadiatorConnection.MinPipeDistance,
                        ValidationCheckFixedValues.RadiatorConnection.MaxPipeDistance, value,
                        ValidationResultCode.ValueOutOfRange,
                        segmentSpacingCntx.GetContextString(false));
                    resultSet.Add(validationResult);
                    return resultSet;
                });
            
            
            // The returned stack holds only "Parameter", so a runtime context must have further
            // names pushed before any registered key matches.
            return currentContext;
        }

        private static ModelValidationContext CreateUFHContext(IMADResult mr)
        {
            return new ModelValidationContext("Result");
        }
        
        /// <summary>
        /// Registers one validator for the whole route options object, so all its checks share the
        /// key "Parameter.Options.RouteOptions".
        /// </summary>
        private static ModelValidationContext CreateUFHContext(IMADParameter mp)
        {
            string paramString = "Parameter";
            var parameterContext = new ModelValidationContext(paramString);

            ModelValidationContext routeOptionsCntx =
                ModelValidationContext.ConstructFromContextStrings(paramString, "Options", "RouteOptions");
            
            parameterContext.ProprietaryValidationSet.AddValidation(routeOptionsCntx.GetContextString(false),
                (runtimeContext, valueObj) =>
                {
                    ValidationResultSet resultSet = new ValidationResultSet();
                    
                    // A wrong type, like null, becomes null here and is reported as MissingValue.
                    IRouteOptions routeOptions = valueObj as IRouteOptions;
                    string thisConroot = routeOptionsCntx.GetContextString(false);

                    if (routeOptions == null)
                    {
                        ValidationResult result = ValidationResult.CreateByNullCheck(routeOptions, ValidationResultCode.MissingValue,
                            routeOptionsCntx.GetContextString(false));
                        resultSet.Add(result);
                        return resultSet;
                    }

                    // Underfloor heating accepts the loop patterns its routing converts: Meander and the two spirals.
                    var validationResult = ValidationResult.CreateByBoolean(
                        routeOptions.RouteConfigurationType.Equals(RouteConfigurationType.Meander) ||
                        routeOptions.RouteConfigurationType.Equals(RouteConfigurationType.SpiralOutward) ||
                        routeOptions.RouteConfigurationType.Equals(RouteConfigurationType.SpiralInward),
                        ValidationResultCode.InvalidValue,
                        routeOptionsCntx.PeekContextString("RouteConfigurationType", true));
                    resultSet.Add(validationResult);

                    // Zero or negative spacing fails. PeekContextString appends the property name,
                    // giving "Parameter.Options.RouteOptions.SegmentSpacing".
                    validationResult = ValidationResult.CreateByBoolean(routeOptions.SegmentSpacing > 0,
                        ValidationResultCode.InvalidValue,
                        routeOptionsCntx.PeekContextString("SegmentSpacing", true));
                    resultSet.Add(validationResult);
                    
                    // A denser spacing of zero or less skips the ratio check entirely, which
                    // avoids dividing by zero and adds no result.
                    if (routeOptions.DenserPatternSegmentSpacing > 0)
                    {
                        var div = routeOptions.SegmentSpacing / routeOptions.DenserPatternSegmentSpacing;
                        // Passes when the quotient equals its own truncation to int, i.e.
                        // SegmentSpacing is a whole multiple of the denser spacing: a quotient of
                        // 3 passes, while 2.5 fails.
                        validationResult = ValidationResult.CreateByBoolean(div == (int) div,
                            ValidationResultCode.InvalidValue,
                            routeOptionsCntx.PeekContextString("DenserPatternSegmentSpacing", true));
                        resultSet.Add(validationResult);
                    }

                    return resultSet;
                });
            

            return parameterContext;
        }
        
        /// <summary>
        /// Like the domain-specific result builders, returns a bare "Result" context with no
        /// validators.
        /// </summary>
        private static ModelValidationContext CreateGenericContext(IMADResult mr)
        {
            return new ModelValidationContext("Result");
        }
    }
}
