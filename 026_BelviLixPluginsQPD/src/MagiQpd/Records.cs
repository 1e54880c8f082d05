// Record structs of the product database (BelviLix.Plugins.MagiQpd): struct attributes read and written through CQbaseFile.getStruct/setStructArray; field names are the database's member names.
namespace BelviLix.Plugins.MagiQpd
{
    /// <summary>
    /// Fnc, d1 and d2 are short and the four bounds after them are float; keep each name exactly as
    /// it is, because the names must match the database's member names.
    /// </summary>
    public class CAirDeviceDimData
    {
        public short Fnc;
        public short d1;
        public short d2;
        public float qvmin;
        public float qvmax;
        public float dpmin;
        public float dpmax;
    }

    /// <summary>
    /// CDpCurve, CHnDpCurve and CCnDpCurve each hold the same two floats. Each stays its own class,
    /// so renaming a field in one leaves the others unchanged.
    /// </summary>
    public class CDpCurve
    {
        public float Qv;
        public float Dp;
    }

    public class CHnDpCurve
    {
        public float Qv;
        public float Dp;
    }

    public class CCnDpCurve
    {
        public float Qv;
        public float Dp;
    }

    public class CaDpCurves
    {
        public float a;
        public float Qv;
        public float Dp;
    }

    /// <summary>
    /// The eight band values are floats declared on one line; CadLw below has the same bands with a
    /// leading a.
    /// </summary>
    public class CdLw
    {
        public float dLw63, dLw125, dLw250, dLw500, dLw1000, dLw2000, dLw4000, dLw8000;
    }

    public class CadLw
    {
        public float a;
        public float dLw63, dLw125, dLw250, dLw500, dLw1000, dLw2000, dLw4000, dLw8000;
    }

    public class CQvDpLwPoints
    {
        public float Qv;
        public float Dp;
        public float Lw63, Lw125, Lw250, Lw500, Lw1000, Lw2000, Lw4000, Lw8000;
    }

    /// <summary>
    /// Same as CQvDpLwPoints, with FanSpeed placed first.
    /// </summary>
    public class CQvDpLwPointsSupply
    {
        public float FanSpeed;
        public float Qv;
        public float Dp;
        public float Lw63, Lw125, Lw250, Lw500, Lw1000, Lw2000, Lw4000, Lw8000;
    }

    public class CQvDpPoints
    {
        public float Qv;
        public float Dp;
    }

    /// <summary>
    /// Adds FanSpeed and Voltage ahead of the Qv and Dp that CQvDpPoints has.
    /// </summary>
    public class CQvDpPointsSupply
    {
        public float FanSpeed;
        public float Voltage;
        public float Qv;
        public float Dp;
    }

    /// <summary>
    /// The pressure field is spelled dP here, not Dp as in the other records; keep that casing,
    /// since field names are the database's own.
    /// </summary>
    public class CQvDpPointsPump
    {
        public float Rpm;
        public float Qv;
        public float dP;
    }

    public class CHnDeviceDimData
    {
        public short DN;
        public short Func;
        public float DpMin;
        public float DpMax;
        public float QvMin;
        public float QvMax;
    }

    /// <summary>
    /// Same fields, in the same order, as CHnDeviceDimData.
    /// </summary>
    public class CCnDeviceDimData
    {
        public short DN;
        public short Func;
        public float DpMin;
        public float DpMax;
        public float QvMin;
        public float QvMax;
    }

    /// <summary>
    /// shape is a short and b and h are floats; the three reserve members have three different
    /// types.
    /// </summary>
    public class CConnectionPortSizes
    {
        public short connectionpointID;
        public short shape;
        public float b;
        public float h;
        public short reserve1;
        public int reserve2;
        public float reserve3;
    }

    public class CqpdPipeConnectionInfo
    {
        public short connId;
        public short functionId;
        public short subItemId;
        public float dn;
    }

    public class CqpdElectConnDimData
    {
        public short connId;
        public short phases;
        public float voltage;
        public float power;
        public float current;
        public float cosPhi;
    }
}
