/*
 * Lazily builds one shared Windsor container from this assembly's installers; repeated Initialize
 * calls keep the first one.
 */
using Castle.Windsor;

namespace UnderfloorHeating.Preview.Installers
{
	public class Module
	{
		public static WindsorContainer Container;

		public static void Initialize()
		{
			if (Container == null)
			{
				Container = new WindsorContainer();
				Container.Install(Castle.Windsor.Installer.FromAssembly.This());
			}
		}
	}
}
