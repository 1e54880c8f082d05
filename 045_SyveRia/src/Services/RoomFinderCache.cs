using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Services
{
    public class RoomFinderCache : IRoomFinder
    {
        private IRoomFinder _roomFinder;
        private Dictionary<int, AutoRouterRoom> _roomCache = new Dictionary<int, AutoRouterRoom>();
        private object _cacheLock = new object();

        public RoomFinderCache(IRoomFinder rf)
        {
            _roomFinder = rf;
        }

        public void ClearCache()
        {
            lock (_cacheLock)
            {
                _roomCache.Clear();
            }
        }

        /// <summary>
        /// The cache key is the rounded distance from the origin, so every point on the same ring,
        /// such as (3,4) and (5,0), returns the first room cached for that distance.
        /// </summary>
        public AutoRouterRoom FindRoomInPt(Point2D point, double? allowedOutsideDistance = null)
        {
            var orig = new Point2D(0, 0);
            var hashKey = Convert.ToInt32(orig.DistanceTo(point));

            // The read takes the same lock as the write below.
            lock (_cacheLock)
            {
                if (_roomCache.TryGetValue(hashKey, out var cachedRoom))
                {
                    return cachedRoom;

                }
            }

            var roomFound = _roomFinder.FindRoomInPt(point, allowedOutsideDistance);

            lock (_cacheLock)
            {
                // Null results are not cached, so points outside every room are looked up again
                // each time.
                if (roomFound != null)
                {
                    if (!_roomCache.ContainsKey(hashKey))
                        _roomCache.Add(hashKey, roomFound);
                }
            }

            return roomFound;
        }
    }
}
