/*
 * Creates room finders over a set of rooms, and Release takes back an instance that Create
 * returned.
 */
using System.Collections.Generic;

using SyveRia.Models;

namespace SyveRia.Interfaces.Factories
{
    public interface IRoomFinderFactory
    {
        IRoomFinder Create(IEnumerable<AutoRouterRoom> rooms);
        void Release(IRoomFinder instance);
    }
}
