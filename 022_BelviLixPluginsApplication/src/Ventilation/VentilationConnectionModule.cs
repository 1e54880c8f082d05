using System;
using System.Windows.Controls;
using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Application.Ventilation
{   
    /// <summary>
    /// Ventilation connection module used when inserting new ventilation objects.
    /// </summary>
    public abstract class VentilationConnectionModule : BaseConnectionModule
    {
        /// <summary>
        /// Start insert operation
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <returns></returns>
        public abstract AirDevice StartInsertOperation(Version pluginVersion, string applicationName, int operation);

        /// <summary>
        /// Start add multiple insert operation
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <returns></returns>
        public virtual ProductsList StartMultipleInsertOperation(Version pluginVersion, string applicationName)
        {
            // The base version returns null, not an empty list. Callers must handle null unless
            // the platform overrides this method.
            return null;
        }       

        /// <summary>
        /// Start climate beam insert operation
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <returns></returns>
        public virtual ClimateBeam StartInsertClimateBeamOperation(Version pluginVersion, string applicationName)
        {
            // Base implementations return empty new objects instead of null. Platforms that do not
            // support an operation still hand callers a usable instance.
            return new ClimateBeam();
        }

        /// <summary>
        /// Start air device package insert operation
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <returns></returns>
        public virtual AirDevicePackage StartAirDevicePackageInsertOperation(Version pluginVersion, string applicationName)
        {
            return new AirDevicePackage();
        }
               
        /// <summary>
        /// Start insert silencer operation.
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <param name="ductData">Selected duct data</param>
        /// <returns></returns>
        public virtual Silencer StartInsertSilencerOperation(Version pluginVersion, string applicationName, DuctData ductData)
        {
            return new Silencer();
        }
        
        /// <summary>
        /// Start insert air device accessory operation
        /// </summary>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <param name="ductData">Selected duct data</param>
        /// <param name="productClass">Product class</param>
        /// <returns></returns>
        public virtual AirDevice StartInsertDuctAccessoryOperation(Version pluginVersion, string applicationName,
            DuctData ductData, string productClass = "dSilencerType")
        {
            return new AirDevice();
        }

        /// <summary>
        /// Start insert fan operation
        /// </summary>
        /// <param name="pluginPlatform">Current plugin platform</param>
        /// <param name="pluginVersion">Installed plugin version</param>
        /// <param name="applicationName">Installed plugin application name</param>
        /// <param name="connMode">Connection mode</param>
        /// <param name="ductData">Selected duct data</param>
        /// <param name="existingVariant">Existing fan</param>
        /// <returns></returns>
        public virtual Fan StartInsertFanOperation(string pluginPlatform, Version pluginVersion, string applicationName,
            ConnectionMode connMode, FanDuctData ductData, AirDeviceVariant existingVariant = null)
        {
            return new Fan();
        }

        /// <summary>
        /// Start import operation for air device.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public virtual AirDevice StartImportAirDeviceOperation(string filePath)
        {
            return new AirDevice();
        }

        /// <summary>
        /// Start insert fan coil operation
        /// </summary>
        /// <returns></returns>
        public virtual FanCoil StartInsertFanCoilOperation(AirDevicePipingSystemsSelectionViewModel viewModel)
        {
            return new FanCoil();
        }

        /// <summary>
        /// Start view fan coil operation
        /// </summary>
        /// <param name="fanCoil">Fan coil</param>
        public virtual void StartViewFanCoilOperation(FanCoil fanCoil)
        {
        }

        /// <summary>
        /// Start update products operation
        /// </summary>
        /// <param name="productSet">Selected product set to be updated</param>
        /// <returns></returns>
        public virtual ProductSet StartUpdateProductsOperation(ProductSet productSet, Version pluginVersion, string applicationName)
        {
            return new ProductSet();
        }

        /// <summary>
        /// Returns the manufacturer article number for the given QPD id and class id.
        /// Returns empty string if no valid article number exists.
        /// </summary>
        /// <param name="qpdId"></param>
        /// <param name="classId"></param>
        /// <returns>Article number</returns>
        public virtual string CloudGetManufacturerArticleNumber(string qpdId, int classId)
        {
            // An empty string means no valid article number. The base version always reports that.
            return string.Empty;
        }


        /// <summary>
        /// Login to BelviLix Cloud Authentication
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public virtual bool Login(string username, string password)
        {
            // The base login always fails until a platform overrides it.
            return false;
        }

        /// <summary>
        /// Creates a new CAD selection tool project
        /// </summary>
        /// <param name="projectName">Project name</param>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="externalProjectId">External project id</param>
        /// <returns></returns>
        public virtual string CreateSelectionToolProject(string projectName, string username, string password, string externalProjectId = "")
        {
            // An empty string means no project was created. The base version never creates one.
            return string.Empty;
        }

        /// <summary>
        /// Load CAD selection tool project by project id
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="projectId">Project id</param>
        /// <returns></returns>
        public virtual string GetSelectionToolProjectName(string username, string password, string projectId)
        {
            return string.Empty;
        }

        /// <summary>
        /// Select active project in Revit. Updates also CADSelTool project symbol texts immediately
        /// if it was changed by user.
        /// </summary>
        /// <returns>CADSelTool project link data</returns>
        public virtual CADSelToolProjectLink SelectActiveProject()
        {
            // Null means no project link. The base version always returns null, and callers must
            // check for it.
            return null;
        }
    }
}
