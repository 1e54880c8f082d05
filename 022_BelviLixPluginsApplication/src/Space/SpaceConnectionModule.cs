// The room design tool's connection module: the web operations on spaces (rooms) that the ventilation application starts.
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Application.Space
{
    public enum SpacesViewMode
    {
        SpacesViewModeUpload,
        SpacesViewModeImport
    }

    /// <summary>A ventilation connection module that also designs and shows rooms in the room design tool.</summary>
    public abstract class SpaceConnectionModule : VentilationConnectionModule
    {
        /// <summary>Sends the spaces to the design tool and returns them with the products it placed.</summary>
        public abstract SpaceProject StartDesignRoomsOperation(Version pluginVersion, string applicationName, SpaceProject project);
        public abstract SpaceProject StartEditRoomOperation(Version pluginVersion, string applicationName, SpaceProject project, List<BelviLixProjectSystem> pipingSystems);
        public abstract void ViewRoom(Version pluginVersion, string applicationName, SpaceProject project);
        public abstract void ViewRoomSound(Version pluginVersion, string applicationName, SpaceProject project);
        public abstract void ViewRoomAirDistribution(Version pluginVersion, string applicationName, SpaceProject project, List<BelviLixProjectSystem> pipingSystems);
        public abstract void ViewProduct(Version pluginVersion, string applicationName, AirDevice device);
        public abstract void ViewProductSound(Version pluginVersion, string applicationName, AirDevice device);
        public abstract bool SelectionToolProjectExists(string projectId);
        public abstract void UploadSpaces(string spaceType, Version pluginVersion, string applicationName, string projectId, SpaceProject project, string username, string password, VentilationApplication application);
        /// <summary>Lists the products that could not be handled; false when the user cancels.</summary>
        public abstract bool ShowErrorViewForFailedProducts(List<FailedProduct> failedProducts);
    }
}
