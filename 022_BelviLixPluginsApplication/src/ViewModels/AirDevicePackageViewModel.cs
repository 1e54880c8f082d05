/*
 * Wraps an air device package for editing: each property reads or writes straight through to the
 * wrapped package, so the view model keeps no copy of its own. The constructor splits the given
 * project systems into exhaust and outdoor lists for selection. It then seeds both airflows from
 * the first variant of the package's matching devices. Validate checks the edited package and
 * reports the first problem it finds.
 */
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using Welvidor.WPFAPI.ViewModels;

namespace BelviLix.Plugins.Application.ViewModels
{
    public class AirDevicePackageViewModel : VMBase
    {
        /// <summary>
        /// The DevicePackage assignment must come before CreateInfoText and the airflow setters.
        /// Those setters write into the package, so a null package at that point would throw.
        /// </summary>
        public AirDevicePackageViewModel(AirDevicePackage devicePackage, List<BelviLixProjectSystem> systems)
        {
            // Only systems whose type is exhaust or outdoor are kept; systems of any other type
            // are dropped from both lists.
            ExhaustSystems = systems.FindAll(system => system.SystemTypeID == MagiDefines.EWA_SystemType.SYST_EXHAUST);
            OutdoorSystems = systems.FindAll(system => system.SystemTypeID == MagiDefines.EWA_SystemType.SYST_OUTDOOR);

            this.DevicePackage = devicePackage;

            CreateInfoText = true;

            try
            {
                // A device is identified by its Class string. When no device matches, Find returns
                // null and the airflow already in the package is left as is.
                var exhaustDevice = devicePackage.Devices.Find(device => device.Class == "dExhaustType");

                if (exhaustDevice != null)
                {
                    // Only the first variant's airflow is used. An empty Variants list throws, and
                    // the catch below ends the whole block, so the outdoor airflow is then not
                    // seeded either.
                    ExhaustAirflow = exhaustDevice.Variants[0].AirFlow;
                }

                var outdoorDevice = devicePackage.Devices.Find(device => device.Class == "dOutdoorType");

                if (outdoorDevice != null)
                { 
                    OutdoorAirflow = outdoorDevice.Variants[0].AirFlow; 
                }
            }
            catch(Exception)
            {
            }
        }

        public List<BelviLixProjectSystem> ExhaustSystems { get; set; }

        public List<BelviLixProjectSystem> OutdoorSystems { get; set; }

		public AirDevicePackage DevicePackage { get; set; }

        public string UserCode
        {
            get
            {
                return DevicePackage.UserCode;
            }
            set
            {
                DevicePackage.UserCode = value;
            }            
        }

        public int HeightLevel
        {
            get
            {
                // The package value is cast to int for binding, so any fractional part is dropped.
                return (int)DevicePackage.HeightLevel;
            }
            set
            {
                DevicePackage.HeightLevel = value;
            }
        }

        public double ExhaustAirflow
        {
            get
            {
                return DevicePackage.ExhaustAirflow;
            }
            set
            {
                DevicePackage.ExhaustAirflow = value;
            }
        }

        public double OutdoorAirflow
        {
            get
            {
                return DevicePackage.OutdoorAirflow;
            }
            set
            {
                DevicePackage.OutdoorAirflow = value;
            }
        }

        /// <summary>
        /// This property is write-only and stores just the selected system's ID in the package. The
        /// value must not be null, because its ID is read.
        /// </summary>
        public BelviLixProjectSystem ExhaustSystem
        {
            set
            {
                DevicePackage.ExhaustSystemID = value.ID;
            }
        }

        public BelviLixProjectSystem OutdoorSystem
        {
            set
            {
                DevicePackage.OutdoorSystemID = value.ID;
            }
        }

        public bool IncludesExhaust
        {
            get
            {
                return DevicePackage.IncludesExhaustDevice;
            }
        }

        public bool IncludesOutdoor
        {
            get
            {
                return DevicePackage.IncludesOutdoorDevice;
            }
        }

        public bool IncludesRoofInlet
        {
            get
            {
                return DevicePackage.IncludesRoofInletPart;
            }
        }

        public string ProductCode
        {
            get
            {
                try
                {
                    if(DevicePackage.Devices.Count > 0)
                    {
                        // The product code is the one whose Area equals "All", compared
                        // case-insensitively under the current culture. If no code matches, Find
                        // returns null, reading Value throws, and the catch returns an empty
                        // string.
                        return DevicePackage.Devices[0].Variants[0].ProductCodes.Find(code => code.Area.Equals("All", StringComparison.CurrentCultureIgnoreCase)).Value;
                    }                    
                }
                catch (Exception) { }

                return string.Empty;
            }
        }

        public string ProductCodeInlet
        {
            get
            {
                try
                {
                    // This guards on the device count but reads the code from the inlet's variant.
                    // An empty device list or any failure on the way returns an empty string.
                    if (DevicePackage.Devices.Count > 0)
                    {
                        return DevicePackage.Inlet.Variant.ProductCodes.Find(code => code.Area.Equals("All", StringComparison.CurrentCultureIgnoreCase)).Value;
                    }
                }
                catch (Exception) { }

                return string.Empty;
            }
        }


        public string UserCodeRoofInlet
        {
            get
            {
                return DevicePackage.InletUserCode;
            }
            set
            {
                DevicePackage.InletUserCode = value;
            }
        }


        public bool CreateInfoText
        {
            get
            {
                return DevicePackage.CreateInfoText;
            }
            set
            {
                DevicePackage.CreateInfoText = value;
            }
        }


        /// <summary>
        /// The checks run in a fixed order and only the first failure sets the message. When
        /// everything passes, message is left untouched and true is returned.
        /// </summary>
        public bool Validate(ref string message)
        {
            bool valid = true;

            if(UserCode == string.Empty)
            { 
                message = "User Code is empty.";
                valid = false;
            }
            else if (DevicePackage.IncludesRoofInletPart && string.IsNullOrEmpty(DevicePackage.InletUserCode))
            {
                message = "Roof inlet / duct user code is empty.";
                valid = false;
            }
            else if ((string.IsNullOrEmpty(DevicePackage.OutdoorSystemID) && IncludesOutdoor) || (string.IsNullOrEmpty(DevicePackage.ExhaustSystemID) && IncludesExhaust))
            {
                message = "System selection missing.";
                valid = false;
            }

            return valid;
        }

    }
}
