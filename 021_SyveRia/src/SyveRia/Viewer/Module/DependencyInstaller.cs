/*
 * Windsor installer that brings the radiator-connections UI module's registrations into the given
 * container and then registers classes from the UfhRoute2DViewer assembly. Classes in its Services
 * and Models namespaces are registered under their default interfaces with a transient lifestyle,
 * so each resolve yields a new instance.
 */
using Castle.Core;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Installer;
using BelviLix.AutoDesign.Common.Enums;
using RadiatorConnections.UI.Installers;
using System;
using System.Reflection;
using BelviLix.AutoDesign.Common.Services;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Services;
using UfhRoute2DViewer.Interfaces;
using UfhRoute2DViewer.Services;
using UfhRoute2DViewer.Installers;

namespace SyveRia.Viewer.Module
{
    public class DependencyInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, Castle.MicroKernel.SubSystems.Configuration.IConfigurationStore store)
        {
            // Installing the UI module here gives the container passed in the same registrations
            // that module supplies.
            container.Install(new RadiatorConnections.UI.Installers.Module());

            // Hands this container to the UfhRoute2DViewer module's static field, so code that
            // reads that field resolves from the same container.
            UfhRoute2DViewer.Installers.Module.Container = container;
            container.Register(
            Castle.MicroKernel.Registration.Classes.FromAssemblyNamed("UfhRoute2DViewer")
                .Where(c => c.Namespace?.StartsWith("UfhRoute2DViewer.Services") == true)
                .WithService.DefaultInterfaces()
                .LifestyleTransient());
            container.Register(
                Castle.MicroKernel.Registration.Classes.FromAssemblyNamed("UfhRoute2DViewer")
                .Where(c => c.Namespace?.StartsWith("UfhRoute2DViewer.Models") == true)
                .WithService.DefaultInterfaces()
                .LifestyleTransient());
        }
    }
}
