/*
 * Checks three things on the Samples requests: data-contract JSON round trips, orientation during
 * preparation plus a later rotation, and the validator's results for good and bad parameters.
 */
using System;
using System.Linq;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Preparations.Services;
using BelviLix.AutoDesign.Models.Utils;
using BelviLix.AutoDesign.Models.Validation;
using BelviLix.AutoDesign.Models.Validation.Enums;
using BelviLix.AutoDesign.Models.Validation.Validators;
using Xunit;

namespace Models.Tests
{
    public class ModelsTests
    {
        /// <summary>
        /// Serializing and deserializing yields an independent deep copy, so rotating the copy
        /// leaves the prepared original unchanged for the comparisons.
        /// </summary>
        private static MADParameter Copy(MADParameter p) =>
            SerializationUtils.SerializeToJSONUsingDataContracts(p).DeserializeFromJSONUsingDataContracts<MADParameter>();

        [Fact]
        public void ParameterRoundTripsThroughDataContractJson()
        {
            var parameter = Samples.RadiatorParameter();
            string json = SerializationUtils.SerializeToJSONUsingDataContracts(parameter);
            // Enums are written by name, not by number.
            Assert.Contains("\"DesignDomain\":\"RadiatorHeating\"", json);

            var back = json.DeserializeFromJSONUsingDataContracts<MADParameter>();
            Assert.Equal(parameter.Id, back.Id);
            Assert.Equal(RouteConfigurationType.Parallel, back.Options.RouteOptions.RouteConfigurationType);
            Assert.Equal(new Vector2(4000, 3000), back.Space.Rooms[0].Geometry.ExtrusionData.Outline.Vertices[2]);
            Assert.Equal(ConnectionType.Return, back.Space.Terminals[0].ConnectionPoints[1].Type);
            // Serializing the deserialized object again must give the identical string, so no
            // field is lost or reordered in the round trip.
            Assert.Equal(json, back.SerializeToJSONUsingDataContracts());
        }

        [Fact]
        public void PreparedParameterIsOrientedAndItsRotatedCopyIsTurnedByTheAngle()
        {
            // The room stands 30 degrees off the axes; preparation finds that direction and turns it square.
            var parameter = Samples.RadiatorParameter(30);
            // Prepare changes the parameter in place, which includes storing the coordinate system
            // it found.
            new MADParameterPreparationService().Prepare(parameter);

            var system = parameter.Options.RouteOptions.CoordinateSystem2D;
            // cos 30° is about 0.866025 and sin 30° is 0.5, checked to 6 decimals.
            Assert.Equal(Math.Cos(Math.PI / 6), system.XAxis.X, 6);
            Assert.Equal(Math.Sin(Math.PI / 6), system.XAxis.Y, 6);
            var room = parameter.Space.Rooms[0].Geometry.ExtrusionData.Outline.Vertices;
            Assert.Equal(4, room.Count); // the closing vertex is gone
            // Vertex 2 returns to (4000, 3000), so the prepared outline is expressed in the room's
            // own frame.
            Assert.Equal(4000, room[2].X, 6);
            Assert.Equal(3000, room[2].Y, 6);
            Assert.Equal(0.9f, parameter.Space.Terminals[0].Weight);

            // Y runs towards the bottom in the model, so a clockwise turn is the positive rotation of (x, y).
            var rotated = Copy(parameter);
            new SpaceOrientationService().RotateParameter(rotated, new Angle(120, AngleUnits.Degrees));
            var turnedRoom = rotated.Space.Rooms[0].Geometry.ExtrusionData.Outline.Vertices;
            for (int i = 0; i < room.Count; i++)
            {
                // Expected points are the prepared ones turned by Samples.Turn. For example,
                // (4000, 3000) turned 120 degrees gives about (-4598.08, 1964.10).
                var expected = Samples.Turn(room[i].X, room[i].Y, 120);
                Assert.Equal(expected.X, turnedRoom[i].X, 6);
                Assert.Equal(expected.Y, turnedRoom[i].Y, 6);
            }
            var supply = parameter.Space.Terminals[0].ConnectionPoints[0].Position;
            var turnedSupply = rotated.Space.Terminals[0].ConnectionPoints[0].Position;
            var expectedSupply = Samples.Turn(supply.X, supply.Y, 120);
            Assert.Equal(expectedSupply.X, turnedSupply.X, 6);
            Assert.Equal(expectedSupply.Y, turnedSupply.Y, 6);
        }

        /// <summary>
        /// The validation context is built from the same parameter that is then validated.
        /// </summary>
        private static ValidationResultSet Validate(MADParameter parameter) =>
            new MADParameterValidator(ValidationContextFactory.CreateContext(parameter)).Validate(parameter);

        [Fact]
        public void ValidatorAcceptsGoodParameterAndNamesTheFaultsOfABadOne()
        {
            var good = Validate(Samples.RadiatorParameter());
            // If the check fails, the message lists each failing result's context and text.
            Assert.False(good.IsFailed, string.Join("; ", good.Where(r => !r.IsSuccess).Select(r => r.Context + " " + r.Message)));

            var bad = Samples.RadiatorParameter();
            bad.Space.Rooms.Clear();
            bad.Space.Terminals.Clear();
            // Errors are reduced to (Context, Code) pairs, so the assertions do not depend on the
            // message wording.
            var errors = Validate(bad).Where(r => !r.IsSuccess).Select(r => (r.Context, r.Code)).ToList();
            Assert.Contains(("Parameter.Space.Rooms", ValidationResultCode.EmptyList), errors);
            Assert.Contains(("Parameter.Space.Terminals", ValidationResultCode.EmptyList), errors);
        }
    }
}
