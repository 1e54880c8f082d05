// View models of the plug-in screens: the data each window shows and the choices it hands back to the command that opened it.
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using Welvidor.WPFAPI.ViewModels;

namespace BelviLix.Plugins.Application.ViewModels
{
    public enum ConnectionMode
    {
        Insert,
        Update
    }

    public class ProductModel : VMBase
    {
    }

    public class InsertViewModel : VMBase
    {
    }

    public class RoomSelectionTypeViewModel : VMBase
    {
    }

    public class SelectionType
    {
    }

    public class UploadImportSpacesViewModel : VMBase
    {
    }

    public class TreeViewModel
    {
    }

    public class LinkToProjectViewModel : VMBase
    {
    }

    public class PumpPipeworkSelectionViewModel : VMBase
    {
    }

    public class DeviceWebApplicationViewModel : VMBase
    {
    }

    public class AxialFanViewModel : VMBase
    {
    }

    public class LoginViewModel : VMBase
    {
    }

    public class DefaultSystemSelectionViewModel : VMBase
    {
    }

    public class VentilationSystemsSelectionViewModel : VMBase
    {
    }

}
