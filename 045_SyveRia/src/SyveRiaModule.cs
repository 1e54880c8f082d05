/*
 * Builds the shared container once: Initialize creates it only while Container is null. It adds
 * TypedFactoryFacility before running the installers found in this assembly. A container assigned
 * beforehand is kept unchanged.
 */
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace SyveRia
{
    public static class SyveRiaModule
    {
        public static IWindsorContainer Container { get; set; }

        public static void Initialize()
        {
            if (Container == null)
            {
                Container = new WindsorContainer()   
                    .AddFacility<TypedFactoryFacility>()
                    .Install(Castle.Windsor.Installer.FromAssembly.This());
            }
        }
    }
}
