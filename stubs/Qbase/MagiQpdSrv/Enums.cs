// Stand-in for the MagiQpdSrv library's enumerations: part classes, disciplines, units and processes.
namespace MagiQpdSrv
{
    /// <summary>
    /// Part classes of the product service. The numbers are those the callers map to database class
    /// ids (see QpdSrv.pcIdToQpdClassId); names without a caller's description carry the class code.
    /// </summary>
    public enum partClassId
    {
        noneId = 0,
        supplyAirDeviceId = 201,
        extractAirDeviceId = 202,
        flowDamperId = 203,
        fireDamperId = 204,
        axsId = 205,
        axwId = 206,
        outdoorAirDeviceId = 207,
        exhaustAirDeviceId = 208,
        fanId = 210,
        hpuId = 319,
        hsuId = 330,
        coolingBeamId = 401,
        fanCoilId = 402
    }

    public enum disciplineId
    {
        noneId = 0,
        ventilationId = 1,
        pipingId = 2,
        electricalId = 3
    }

    public enum unitId
    {
        unit_pa,
        unit_lps,
        unit_mps,
        unit_mwc
    }

    /// <summary>The medium a flow calculation is made for.</summary>
    public enum processId
    {
        processAir = 10
    }
}
