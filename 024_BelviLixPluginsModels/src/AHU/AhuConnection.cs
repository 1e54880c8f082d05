/*
 * Describes one connection point of an air handling unit. It holds the system type strings, a
 * round or rectangular cross-section kept in two raw dimensions, and the position, direction and
 * normal in the main part's coordinate system. Flow, pressure, power, sound and limit values live
 * in the inherited Properties bag. The numeric setters add the property definition on the first
 * write. InitializeProperties sets the defaults both from the constructors and before data
 * contract deserialization. The SystemType text drives the classification methods, and Compare
 * combines type, shape and rounded geometry checks to detect changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    using BelviLix.Plugins.Models.Extensions;
    using BelviLix.Plugins.Utils;
    using global::GALSARENLibrary;

    /// <summary>
    /// Only members marked DataMember take part in data contract serialization. XmlSerializer
    /// instead uses the public read/write properties that are not marked XmlIgnore.
    /// </summary>
    [DataContract]
    public class AhuConnection : BaseModel
    {
        #region Constructors

        /// <summary>
        /// Defaults come from InitializeProperties, which gives a "duct" connection at the origin
        /// with both dimensions 0.
        /// </summary>
        public AhuConnection()
        {
            this.InitializeProperties();
        }

        public AhuConnection(string id)
            : base(id)
        {
            this.InitializeProperties();
        }

        /// <summary>
        /// dim1 and dim2 go straight into the raw fields, so dim2 decides the shape. For example,
        /// (…, 250, 0, …) gives Diameter 250 and Width 0, while (…, 400, 200, …) gives Width 400,
        /// Height 200 and Diameter 0.
        /// </summary>
        public AhuConnection(string id, string system_type, string systemID, double dim1, double dim2, Point3D pos_mp, Vector3D dir_mp, Vector3D nor_mp, string connection_type)
            : base(id)
        {
            this.InitializeProperties();
            this.dimension1 = dim1;
            this.dimension2 = dim2;
            this.SystemType = system_type;
            this.PositionInMainPartCS = pos_mp;
            this.DirectionInMainPartCS = dir_mp;
            this.NormalInMainPartCS = nor_mp;
            this.SystemID = systemID;

            // A null or empty connection_type keeps the "duct" default set by
            // InitializeProperties.
            if (!string.IsNullOrEmpty(connection_type))
            {
                // Required for AirApp where there is a need to do rules base connections.
                this.ConnectionType = connection_type;
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// For XML the value is written as text under the element name "dimension1", because
        /// XmlSerializer does not see the private field.
        /// </summary>
        [DataMember]
        [XmlElement("dimension1")]
        public string Dimension1StringForXmlSerialization
        {
            get
            {
                // The "r" round-trip format keeps the exact double, so serializing and reading
                // back loses no precision; the invariant culture writes the same text on every
                // machine.
                return this.dimension1.ToString("r", CultureInfo.InvariantCulture);
            }

            set
            {
                double parsedValue;
                // Text that does not parse leaves the previous value unchanged, and parsing uses
                // the invariant culture it was written in.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                {
                    this.dimension1 = parsedValue;
                }
            }
        }
        // Serialization of string value to preserve the exact value (type double would round it to 1 decimal)
        [DataMember]
        [XmlElement("dimension2")]
        public string Dimension2StringForXmlSerialization
        {
            get
            {
                return this.dimension2.ToString("r", CultureInfo.InvariantCulture);
            }

            set
            {
                double parsedValue;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                {
                    this.dimension2 = parsedValue;
                }
            }
        }


        /// <summary>
        /// Neither serializer writes this property: it has XmlIgnore and no DataMember, so it comes
        /// back as 0 after a round trip.
        /// </summary>
        [XmlIgnore]
        public short Id { get; set; }

        /// <summary>
        /// Returns dimension1 only while the connection is circular, and 0 otherwise. The private
        /// setter also zeroes dimension2, which is what makes IsCircular true afterwards.
        /// </summary>
        [XmlIgnore]
        public double Diameter
        {
            get
            {
                if (this.IsCircular())
                {
                    return this.dimension1;
                }

                return 0;
            }

            private set
            {
                this.dimension1 = value;
                this.dimension2 = 0;
            }
        }

        /// <summary>
        /// Mirrors Diameter: it returns dimension1 for rectangular shapes and 0 for circular ones.
        /// Setting it alone leaves dimension2 untouched, so Height still decides the shape.
        /// </summary>
        [XmlIgnore]
        public double Width
        {
            get
            {
                if (this.IsCircular())
                {
                    return 0;
                }

                return this.dimension1;
            }

            private set
            {
                this.dimension1 = value;
            }
        }

        /// <summary>
        /// Returns dimension2 whatever the shape, so for a circular connection it reads a value
        /// below 0.001, normally 0.
        /// </summary>
        [XmlIgnore]
        public double Height
        {
            get
            {
                return this.dimension2;
            }

            private set
            {
                this.dimension2 = value;
            }
        }
        #endregion

        #region Values from Wq-modelito in the database

        /// <summary>
        /// Raw first size: the diameter when the connection is circular, the width when it is
        /// rectangular.
        /// </summary>
        [XmlIgnore]
        [DataMember]

        private double dimension1;

        /// <summary>
        /// Raw second size, the height. A value within 0.001 of zero marks the shape as circular.
        /// </summary>
        [XmlIgnore]
        [DataMember]
        private double dimension2;

        /// <summary>
        /// Represents the ID of the device this connection belongs to after the connection has been mapped to a device
        /// </summary>

        [DataMember]
        public string SystemID { get; set; }

        /// <summary>
        /// Represents a device system type id, e.g Ducts = 3400
        /// </summary>

        [DataMember]
        public string SystemTypeID { get; set; }

        /// <summary>
        /// Represents a device system type, e.g. duct
        /// </summary>

        [DataMember]
        public string SystemType { get; set; }

        /// <summary>
        /// Represents a device system type, e.g. duct
        /// </summary>

        [DataMember]
        public string SystemDescription { get; set; }

        /// <summary>
        /// Connection
        /// </summary>

        [DataMember]
        public string ConnectionType { get; set; }

        /// <summary>
        /// Connection status (connected / disconnected). This is only relevant for multiheating & Multicooling.
        /// In almost all other cases this should be always 'true'
        /// </summary>

        [DataMember]
        public bool ConnectionStatus { get; set; }

        /// <summary>
        /// Position of the connection point based on the main part's coordinate system
        /// </summary>

        [DataMember]
        public Point3D PositionInMainPartCS { get; set; }

        /// <summary>
        /// Direction of the connection based on the main part's coordinate system
        /// </summary>

        [DataMember]
        public Vector3D DirectionInMainPartCS { get; set; }

        /// <summary>
        /// Normal of the connection based on the main part's coordinate system
        /// </summary>

        [DataMember]
        public Vector3D NormalInMainPartCS { get; set; }

        /// <summary>
        /// Air flow quantity in the connection
        /// </summary>
        public double Qv_ls
        {
            // Reads the "Qv_ls" entry from Properties, with 0 given as the default. Unlike the
            // other values here it has no XmlIgnore, so XmlSerializer writes it too, even though
            // it is not a DataMember.
            get { return this.Properties.GetPropertyValue<double>("Qv_ls", 0); }
            set
            {
                // The definition (key, label, empty text, unit and "false") is added only on the
                // first write, so the entry exists with its label and unit before the value is
                // set. Later writes only change the value.
                if (!this.Properties.HasProperty("Qv_ls"))
                {
                    this.Properties.Add(new ModelProperty("Qv_ls", "Flow", string.Empty, "l/s", "false"));
                }

                this.Properties.SetPropertyValue<double>("Qv_ls", value);
            }
        }

        /// <summary>
        /// Static pressure in the connection
        /// </summary>
        [XmlIgnore]
        public double Dp_Pa
        {
            // Same pattern as Qv_ls, keyed "Dp_Pa" with unit Pa. The first write adds the
            // definition and every write sets the value.
            get { return this.Properties.GetPropertyValue<double>("Dp_Pa", 0); }
            set
            {
                if (!this.Properties.HasProperty("Dp_Pa"))
                {
                    this.Properties.Add(new ModelProperty("Dp_Pa", "Pressure drop", string.Empty, "Pa", "false"));
                }

                this.Properties.SetPropertyValue<double>("Dp_Pa", value);
            }
        }

        /// <summary>
        /// Calculated heating power for the connection.
        /// </summary>
        [XmlIgnore]
        public double P_heating_W
        {
            get { return this.Properties.GetPropertyValue<double>("P_heating_W", 0); }
            set
            {
                if (!this.Properties.HasProperty("P_heating_W"))
                {
                    this.Properties.Add(new ModelProperty("P_heating_W", "Heating power", string.Empty, "W", "false"));
                }

                this.Properties.SetPropertyValue<double>("P_heating_W", value);
            }
        }

        /// <summary>
        /// Sound attenuarion.
        /// </summary>
        [XmlIgnore]
        public List<double> SoundAttenuation_dB
        {
            // Stored as one space-delimited string under "SoundAttenuation_dB" and parsed into a
            // list on each read. Changing the returned list does not change the stored text, so
            // assign a whole list to update it.
            get { return TypeConversion.GetListFromSpaceDelimeteredString<double>(this.Properties.GetPropertyValue<string>("SoundAttenuation_dB", string.Empty)); }
            // Unlike the numeric setters, this setter adds no property definition first.
            set { this.Properties.SetPropertyValue<string>("SoundAttenuation_dB", TypeConversion.GetSpaceDelimeteredString(value)); }
        }

        /// <summary>
        /// Sound Generation.
        /// </summary>
        [XmlIgnore]
        public List<double> SoundGeneration_dB
        {
            get { return TypeConversion.GetListFromSpaceDelimeteredString<double>(this.Properties.GetPropertyValue<string>("SoundGeneration_dB", string.Empty)); }
            set { this.Properties.SetPropertyValue<string>("SoundGeneration_dB", TypeConversion.GetSpaceDelimeteredString(value)); }
        }

        /// <summary>
        /// DpCurve.
        /// </summary>
        [XmlIgnore]
        public double DpCurve_Qv_ls
        {
            // Read-only here: the curve values come only from entries already present in
            // Properties, with 0 given as the default.
            get { return this.Properties.GetPropertyValue<double>("DpCurve_Qv_ls", 0); }
        }

        [XmlIgnore]
        public double DpCurve_dp_Pa
        {
            get { return this.Properties.GetPropertyValue<double>("DpCurve_dp_Pa", 0); }
        }

        /// <summary>
        /// Used f.ex to display possible warning in Plugin User Control if amount air is outside the unit operation point limits
        /// </summary>
        [XmlIgnore]
        public double Qv_MinLimit_ls
        {
            // Stored under the key "AirFlowOperationPointMin_ls", not under the property's own
            // name. The maximum limit uses "AirFlowOperationPointMax_ls" in the same way.
            get { return this.Properties.GetPropertyValue<double>("AirFlowOperationPointMin_ls", 0); }
            set
            {
                if (!this.Properties.HasProperty("AirFlowOperationPointMin_ls"))
                {
                    this.Properties.Add(new ModelProperty("AirFlowOperationPointMin_ls", "Minimum air flow", string.Empty, "l/s", "false"));
                }

                this.Properties.SetPropertyValue<double>("AirFlowOperationPointMin_ls", value);
            }
        }

        [XmlIgnore]
        public double Qv_MaxLimit_ls
        {
            get { return this.Properties.GetPropertyValue<double>("AirFlowOperationPointMax_ls", 0); }
            set
            {
                if (!this.Properties.HasProperty("AirFlowOperationPointMax_ls"))
                {
                    this.Properties.Add(new ModelProperty("AirFlowOperationPointMax_ls", "Maximum air flow", string.Empty, "l/s", "false"));
                }

                this.Properties.SetPropertyValue<double>("AirFlowOperationPointMax_ls", value);
            }
        }

        [XmlIgnore]
        public string Qv_LimitErrorMsg
        {
            get
            {
                // With limits 50 and 200 this gives "Air flow is out of limits 50.0...200.0". F1
                // uses the current culture, so the decimal separator can differ between machines.
                return "Air flow is out of limits " + this.Qv_MinLimit_ls.ToString("F1") + "..." + this.Qv_MaxLimit_ls.ToString("F1");
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Case-insensitive substring test on SystemType, so "inlet" also matches "heating_inlet"
        /// and "cooling_inlet". SystemType must not be null; the empty default returns false.
        /// </summary>
        public bool IsFlowInsideUnit()
        {
            string type = this.SystemType.ToLowerInvariant();

            return type.Contains("extract") || type.Contains("outdoor") || type.Contains("inlet");
        }

        /// <summary>
        /// Goes through the Diameter setter, which zeroes dimension2, so the connection becomes
        /// circular.
        /// </summary>
        public void SetRoundDimensions(double diameter)
        {
            this.Diameter = diameter;
        }

        /// <summary>
        /// Height decides the shape. For example, SetRectangularDimensions(500, 0.0005) leaves
        /// |dimension2| below 0.001, so IsCircular is true, Width reads 0 and Diameter reads 500.
        /// </summary>
        public void SetRectangularDimensions(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// The 0.001 tolerance treats tiny leftovers as zero. Because the absolute value is taken,
        /// a height of -0.0005 also counts as circular.
        /// </summary>
        public bool IsCircular()
        {
            return Math.Abs(dimension2) < 0.001;
        }

        /// <summary>
        /// Case-insensitive exact match against "duct", the default set by InitializeProperties.
        /// ToLower uses the current culture.
        /// </summary>
        public bool IsDuctConnection()
        {
            if (this.ConnectionType.ToLower() == "duct")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first matching substring wins, in the order written, so "outdoor_supply" returns
        /// SUPPLY. Heating and cooling inlets both give HEAT and both outlets give HEAT_RETURN.
        /// Anything unmatched, including an empty type, gives NONE.
        /// </summary>
        public MagiDefines.EWA_SystemType GetSystemTypeEWA()
        {
            string type = this.SystemType.ToLowerInvariant();
            if (type.Contains("supply"))
            {
                return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY;
            }

            if (type.Contains("exhaust"))
            {
                return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST;
            }

            if (type.Contains("extract"))
            {
                return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT;
            }

            if (type.Contains("outdoor"))
            {
                return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR;
            }

            if (type.Contains("heating_inlet"))
            {
                return MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT;
            }

            if (type.Contains("heating_outlet"))
            {
                return MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN;
            }

            if (type.Contains("cooling_inlet"))
            {
                return MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT;
            }

            if (type.Contains("cooling_outlet"))
            {
                return MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN;
            }

            if (type.Contains("sewer"))
            {
                return MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_SEWER;
            }

            return MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE;
        }

        /// <summary>
        /// Case-insensitive substring match. Heating inlet and outlet give HEATING, cooling inlet
        /// and outlet give COOLING, and every other type gives NONE.
        /// </summary>
        public PipeSystemType GetPipeSystemType()
        {
            string type = this.SystemType.ToLowerInvariant();

            if (type.Contains("heating_inlet"))
            {
                return PipeSystemType.HEATING;
            }

            if (type.Contains("heating_outlet"))
            {
                return PipeSystemType.HEATING;
            }

            if (type.Contains("cooling_inlet"))
            {
                return PipeSystemType.COOLING;
            }

            if (type.Contains("cooling_outlet"))
            {
                return PipeSystemType.COOLING;
            }

            return PipeSystemType.NONE;
        }

        /// <summary>
        /// Compare method to check if Connection information (System and Position etc) has neen changed
        /// </summary>
        /// <param name="connection">connection to compare</param>
        /// <returns>true if not changed</returns>
        public bool Compare(AhuConnection connection)
        {
            // Connection type (exact, case-sensitive), shape and the three vectors, each rounded
            // per axis to 3 decimals, must all agree first. The argument must not be null.
            if (ConnectionType == connection.ConnectionType &&
                IsCircular() == connection.IsCircular() &&
                ComparePositionInMainPartCS(connection.PositionInMainPartCS) &&
                CompareDirectionInMainPartCS(connection.DirectionInMainPartCS) &&
                CompareNormalInMainPartCS(connection.NormalInMainPartCS))
            {
                // Sizes are compared exactly through the shape-aware getters. Two circular
                // connections effectively compare diameters, since Width is 0 for both, and two
                // rectangular ones compare width and height. Height still reads dimension2, so
                // circular heights of 0.0004 and 0 differ.
                if (Width.CompareTo(connection.Width) == 0)
                {
                    if (Height.CompareTo(connection.Height) == 0)
                    {
                        if (Diameter.CompareTo(connection.Diameter) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Is cooling plug connection
        /// </summary>
        /// <returns>true when cooling plug connection</returns>
        public bool IsPlug()
        {
            // Exact string match against four SystemTypeID values with no trimming, so " 229" does
            // not match.
            if (SystemTypeID == "229" ||
                SystemTypeID == "239" ||
                SystemTypeID == "249" ||
                SystemTypeID == "259")
            {
                return true;
            }

            return false;
        }

        public bool ComparePositionInMainPartCS(Point3D point)
        {
            // Each axis is rounded to 3 decimals before comparing. 1.0004 and 1.0001 both become
            // 1.0 and match, while 1.0004 and 1.0006 become 1.0 and 1.001 and differ.
            if (Math.Round(PositionInMainPartCS.X, 3) != Math.Round(point.X, 3))
            {
                return false;
            }

            if (Math.Round(PositionInMainPartCS.Y, 3) != Math.Round(point.Y, 3))
            {
                return false;
            }

            if (Math.Round(PositionInMainPartCS.Z, 3) != Math.Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Model Serialization
        /// <summary>
        /// DataContractSerializer does not run constructors, so this sets the defaults before
        /// members are read. Members missing from the data keep these defaults.
        /// </summary>
        [OnDeserializing]
        void OnDeserializingMethod(StreamingContext context)
        {
            this.InitializeProperties();
        }

        /// <summary>
        /// Sets empty strings, a "duct" connection at the origin pointing along +X with normal +Z,
        /// and ConnectionStatus true. The dimensions are not touched, so a fresh connection is
        /// circular with size 0.
        /// </summary>
        private void InitializeProperties()
        {
            this.SystemID = string.Empty;
            this.SystemTypeID = string.Empty;
            this.SystemType = string.Empty;
            this.ConnectionType = "duct";
            this.PositionInMainPartCS = new Point3D(0, 0, 0);
            this.DirectionInMainPartCS = new Vector3D(1, 0, 0);
            this.NormalInMainPartCS = new Vector3D(0, 0, 1);
            this.ConnectionStatus = true;
        }

        /// <summary>
        /// Uses the same per-axis 3-decimal rounding rule as ComparePositionInMainPartCS.
        /// </summary>
        private bool CompareDirectionInMainPartCS(Vector3D point)
        {
            if (Math.Round(DirectionInMainPartCS.X, 3) != Math.Round(point.X, 3))
            {
                return false;
            }

            if (Math.Round(DirectionInMainPartCS.Y, 3) != Math.Round(point.Y, 3))
            {
                return false;
            }

            if (Math.Round(DirectionInMainPartCS.Z, 3) != Math.Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }

        private bool CompareNormalInMainPartCS(Vector3D point)
        {
            if (Math.Round(NormalInMainPartCS.X, 3) != Math.Round(point.X, 3))
            {
                return false;
            }

            if (Math.Round(NormalInMainPartCS.Y, 3) != Math.Round(point.Y, 3))
            {
                return false;
            }

            if (Math.Round(NormalInMainPartCS.Z, 3) != Math.Round(point.Z, 3))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
