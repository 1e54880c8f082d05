/*
 * Creates synchronous or asynchronous router managers from a router setting.
 */
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouterManagerFactory
    {
        IRouterManagerAsync CreateRouterManagerAsync(RouterSetting routerSetting);
        IRouterManager CreateRouterManager(RouterSetting routerSetting);
    }
}
