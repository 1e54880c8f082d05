/*
 * Turns a list of pipework parts into a simplified list.
 */
using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    public interface IPipeworkRouteSimplifier
    {
        List<IPipeworkPart> SimplifyRoute(List<IPipeworkPart> pathParts);
    }
}
