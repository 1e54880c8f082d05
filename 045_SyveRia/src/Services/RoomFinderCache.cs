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
        private Dictionary<Point2D, AutoRouterRoom> _roomCache = new Dictionary<Point2D, AutoRouterRoom>();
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
        /// The cache key is the point itself, so only a lookup of the same point returns the room
        /// cached for it.
        /// </summary>
        public AutoRouterRoom FindRoomInPt(Point2D point, double? allowedOutsideDistance = null)
        {
            var hashKey = point;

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
