// The room design tool's connection module: the web operations on spaces (rooms) that the ventilation application starts.
using System;
using BelviLix.Plugins.Application.ConnectionModule;

namespace BelviLix.Plugins.Application.Space
{
    public enum SpacesViewMode
    {
        SpacesViewModeUpload,
        SpacesViewModeImport
    }

    public abstract class SpaceConnectionModule : BaseConnectionModule
    {
    }
}
