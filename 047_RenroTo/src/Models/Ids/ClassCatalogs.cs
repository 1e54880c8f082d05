// The class ids of the product database under the names that the factories and products compare them by.
namespace RenroTo.Models
{
    /// <summary>
    /// A value here is a uint class id. Several of them reappear in the enums below:
    /// OTHER_PIPE_COMPONENTS equals DeviceClassIDCatalog.PipeComponent, VAV_DEVICE equals
    /// ClassIDEnum.GeneralVentilationProductClassID, and AIR_DAMPER equals RfiProductClassID.
    /// Comparing members of different enums needs a cast to uint first.
    /// </summary>
    public enum QbaseClass : uint
    {
        FAN = 4277825,
        FAN_COIL = 4408899,
        AIR_TERMINAL_SUPPORTED = 4474177,
        SUPPLY_AIR_SUPPORTED = 4476737,
        AIR_TERMINALS_SEVERAL_DIRECTIONS = 4477761,
        AIR_TERMINAL_COMPACT = 5784897,
        VAV_DEVICE = 4474433,
        AIR_DAMPER = 4610113,
        AIR_DAMPER_FD = 5462081,
        AUTOMATIC_DAMPER = 5724225,
        CLIMATE_BEAM = 4342595,
        ACCESS_PANEL = 4408129,
        EXTERNAL_WELL = 5721939,
        PUMP = 5591112,
        OTHER_PIPE_COMPONENTS = 5724232,
        OTHER_VALVE = 6248008,
        SEWER_COMPONENT = 5724243,
        RADIATOR_VALVE_TERMOSTATIC_ANGLE = 4411976,
        RADIATOR_VALVE_TERMOSTATIC_STRAIGHT = 5396040,
        BALANCING_VALVE = 5920328,
        GAS_VALVE = 5654344,
        PIPE_PN10_PN16_BEND90 = 5263440,
        PIPE_PN25_1200_BEND90 = 5263441,
        COMPONENT_3D = 4469571,
        EL_VP_A = 3293747
    }

    /// <summary>
    /// This enum and ClassTypes hold the same eight values pair by pair, for example Valves and
    /// OtherValves (6248008). A class id cast to either enum therefore lands on the matching
    /// member.
    /// </summary>
    public enum DeviceClassIDCatalog : uint
    {
        PipeComponent = 5724232,
        Valves = 6248008,
        RadiatorValves = 5396040,
        RadiatorSetValves = 4411976,
        StopValves = 5461576,
        BalancingValves = 5920328,
        ThreePortValves = 5649224,
        MixingValves = 5655895
    }

    public enum ClassTypes : uint
    {
        OtherPipeComponents = 5724232,
        OtherValves = 6248008,
        ThermostaticValves = 5396040,
        ThermostaticValves2 = 4411976,
        Stopvalves = 5461576,
        BalancingValves = 5920328,
        ThreeWayValves = 5649224,
        MixingValve = 5655895
    }

    public enum EnumCatalogueClass : uint
    {
        mc_elbow = 4346947,
        mc_fitting_reducing = 4871235,
        mc_fitting_shoot = 5395523,
        mc_fitting_undercut = 5461059,
        mc_fitting_bronze = 5526595,
        mc_tee_conduit = 5657667,
        mc_branch_two_off = 5788739,
        mc_fitting_flexible = 5522243,
        mc_elbow_vertical = 5526083,
        mc_elbow_turn = 6247491
    }

    public enum ClassIDEnum : uint
    {
        GeneralVentilationProductClassID = 4474433,
        RfiProductClassID = 4610113
    }

    /// <summary>Connection point ids of the water connections of coils and fan coils.</summary>
    public enum ConnectionPointPosition
    {
        /// <summary>
        /// These ids are used as connection point ids and must not clash with other point ids, such
        /// as the electrical ones in ConnectId.
        /// </summary>
        HOT_WATER_SUPPLY = 301,
        HOT_WATER_RETURN = 302,
        COLD_WATER_SUPPLY = 303,
        COLD_WATER_RETURN = 304
    }

    /// <summary>Connection point ids of the electrical connections.</summary>
    public enum ConnectId : short
    {
        /// <summary>
        /// Only the two ends of the range 501 to 520 have names here; ids in between cast to
        /// ConnectId are unnamed values.
        /// </summary>
        ConnectIDEC1 = 501,
        ConnectIDEC20 = 520
    }

    public enum ConnectionPortOrientation
    {
        /// <summary>
        /// Unknown is 0, so it is the value of any orientation that has not been set.
        /// </summary>
        Unknown,
        SameLine,
        OppositeNotSameLine,
        RightAngle
    }
}
