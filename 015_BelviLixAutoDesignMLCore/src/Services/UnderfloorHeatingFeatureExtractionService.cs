/*
 * Turns one room description into a flat float vector, presumably for a learned model. The string,
 * MADParameter and BranchAndBoundRouteParameters overloads all end in the two-argument
 * ExtractFeatures. That method first builds a normalized copy of the room with
 * AdjustAccordingToData, then concatenates five blocks: a category id from get_data_category_id,
 * 100 contour values from ImageToFeature, PointsToFeature and GetPolygonInfo, 34 obstacle values,
 * 12 room and external-wall values, and 9 flag and user-parameter values. The three static limits
 * are shared by every instance and fix both the scaling and the size of the obstacle block.
 */
using BelviLix.AutoDesign.ML.Core.Enums;
using BelviLix.AutoDesign.ML.Core.Utils;
using MathNet.Spatial.Euclidean;
using Line2D = MathNet.Spatial.Euclidean.Line2D;
using MathNet.Spatial.Units;
using Newtonsoft.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Helpers;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using static OpenCvSharp.LineIterator;
using NumSharp;
using BelviLix.AutoDesign.ML.Core.Models;
using Newtonsoft.Json.Linq;
using BelviLix.AutoDesign.Models;

namespace BelviLix.AutoDesign.ML.Core.Services
{
    internal class UnderfloorHeatingFeatureExtractionService
    {
        /// <summary>
        /// Divisor for the scaled room area, so an area of 15 or more maps to 1 after clamping.
        /// </summary>
        private static int maxRoomSize = 15;
        /// <summary>
        /// Divisor for the external wall count; this value is not clamped, so three walls give 1.5.
        /// </summary>
        private static int maxExternalWallCount = 2;
        /// <summary>
        /// Caps how many obstacles are encoded and sizes the obstacle block as 2 × 17 = 34 floats.
        /// </summary>
        private static int maxObstacleCount = 2;

        /// <summary>
        /// Deserializes the JSON with Newtonsoft into MADParameter and continues through the
        /// MADParameter overload.
        /// </summary>
        public float[] ExtractFeatures(string madParamJson)
        {
            return ExtractFeatures(JsonConvert.DeserializeObject<MADParameter>(madParamJson));
        }

        public float[] ExtractFeatures(MADParameter madParam)
        {
            // The ToLegacy result is routed by overload resolution to the matching ExtractFeatures
            // overload.
            return ExtractFeatures(madParam.ToLegacy());
        }

        public float[] ExtractFeatures(BranchAndBoundRouteParameters ufhParam)
        {
            return ExtractFeatures(ufhParam.Ufh2DEnvParameters, ufhParam.UserParameters);
        }

        /// <summary>
        /// Builds the 156-float vector laid out as [category, 100 contour values, 34 obstacle
        /// values, 12 room values, 9 static values]. All geometry comes from the adjusted copy,
        /// while userParameters is read and may have ThickerPipingNearExternalWall set to false.
        /// </summary>
        public float[] ExtractFeatures(Ufh2DEnvParameters lRoomInfo, SyveRia.Models.UserParameters userParameters)
        {
            // After this call the room's minimum X and Y are both 0, its vertices run clockwise,
            // and vertices within 5° of straight are removed; walls, obstacles and route points
            // are shifted by the same offset.
            Ufh2DEnvParameters roomInfo = AdjustAccordingToData(lRoomInfo);
            var polygonPoints = roomInfo.ActiveRoom.AreaPoints.Select(p => new Point2D(p.X, p.Y)).ToList();
            // The vertex that CommonFunctions picks for the origin becomes zeroPoint, the
            // reference for every relative coordinate below, and the start of orderedIndices.
            int upLeftPointIndex = CommonFunctions.GetClosestPointIndexInArray(new Point2D(0, 0), polygonPoints);
            // Rotates the vertex indices to start at that vertex, e.g. 5 points starting at 2 give
            // [2, 3, 4, 0, 1].
            List<int> orderedIndices = GetOrderedList(polygonPoints.Count, upLeftPointIndex);

            var edgesInfo = roomInfo.ActiveRoom.Area.Edges.ToList();

            List<float> sideLengths = new List<float>();
            double totalRoomPerimeter = 0.0f;
            // The perimeter is summed from Area.Edges and later divides the external wall length,
            // giving the share of perimeter that is external.
            foreach (var edgeInfo in edgesInfo)
            {
                Point2D ptStart = edgeInfo.StartPoint;
                Point2D ptEnd = edgeInfo.EndPoint;

                double edgeLength = ptEnd.DistanceTo(ptStart);
                sideLengths.Add((float)edgeLength);

                totalRoomPerimeter += edgeLength;
            }

            // Add external wall's length
            int numExternalWallAreas = roomInfo.ExternalWalls.Count;
            (List<int> indicesStartExternalWallArea, List<int> indicesEndExternalWallArea) = CommonFunctions.GetStartEndExternalWallsIndices(roomInfo, null, polygonPoints);

            double totalExternalWallsLength = 0.0f;
            // Wall lengths come from each wall's InnerLine, which AdjustAccordingToData may have
            // snapped onto a room edge.
            foreach (var externalWall in roomInfo.ExternalWalls)
            {
                Point2D ptStart = externalWall.InnerLine.StartPoint;
                Point2D ptEnd = externalWall.InnerLine.EndPoint;

                double wallLength = ptEnd.DistanceTo(ptStart);
                totalExternalWallsLength += wallLength;
            }

            // HandPickedFeature yields 100 floats as (distance share, direction / 180) pairs,
            // starting from the corner nearest the origin.
            float[] imageFeatures = ImageToFeature(null, polygonPoints, UFHFeatureExtractionMethods.HandPickedFeature);

            int nextPointIdx = 0;
            // Care edge information: If point is underline side then the point value is minus
            foreach (var pointIdx in orderedIndices)
            {
                // The k-th index in orderedIndices is tied to slot 2k, the distance value of the
                // k-th pair, so only distances are negated and angles stay untouched; the length
                // check stops after 50 points.
                if (nextPointIdx < imageFeatures.Length && indicesStartExternalWallArea.Contains(pointIdx)) // External wall area is marked as negative
                {
                    imageFeatures[nextPointIdx] = -1 * imageFeatures[nextPointIdx];
                }
                nextPointIdx += 2;
            }

            // Get room information
            var intPoints = polygonPoints.Select(p => new Point2D((int)p.X, (int)p.Y)).ToList();

            // Coordinates are truncated to whole numbers here, so the OpenCV area, rectangle and
            // category calculations work on integer positions.
            var floatPoints = polygonPoints.Select(p => new Point2D((float)p.X, (float)p.Y)).ToList();

            // Dividing by 10000 and then 100 scales the area by 1e-6, e.g. a contour area of
            // 12,000,000 gives 12, which later becomes 12 / 15 = 0.8.
            var roomArea = Cv2.ContourArea(intPoints.Select(p => new Point2f((float)p.X, (float)p.Y)), false) / 10000.0f / 100.0f;
            // MinAreaRect's Angle is later divided by 360 without clamping.
            var minAreaRect = Cv2.MinAreaRect(intPoints.Select(p => new Point2f((float)p.X, (float)p.Y)));

            // X and Y maxima are tracked independently, so this point need not be a vertex of the
            // room.
            Point2<float> bottomRightPoint = new Point2<float>(float.MinValue, float.MinValue);
            floatPoints.ForEach(p =>
            {
                if (p.X > bottomRightPoint.X)
                    bottomRightPoint.X = (float)p.X;
                if (p.Y > bottomRightPoint.Y)
                    bottomRightPoint.Y = (float)p.Y;
            });

            Point2D zeroPoint = polygonPoints[upLeftPointIndex];
            // The extent from zeroPoint to the per-axis maxima normalizes positions; float.Epsilon
            // only matters when an extent is exactly zero, so the division never hits zero.
            Point2<float> imageSize = new Point2<float>(bottomRightPoint.X - (float)zeroPoint.X + float.Epsilon, bottomRightPoint.Y - (float)zeroPoint.Y + float.Epsilon);

            // Holds up to three points (six values) that end external wall runs, as positions
            // relative to zeroPoint divided by imageSize; unused slots stay 0.
            float[] edgeFeatureArray = new float[6];
            nextPointIdx = 0;
            foreach (var pointIdx in orderedIndices)
            {
                // Unlike the contour loop, the write position advances only on a match, so matches
                // are packed from the start in orderedIndices order.
                if (nextPointIdx < edgeFeatureArray.Length && indicesEndExternalWallArea.Contains(pointIdx))
                {
                    edgeFeatureArray[nextPointIdx] = (float)(polygonPoints[pointIdx].X - zeroPoint.X) / imageSize.X;
                    edgeFeatureArray[nextPointIdx + 1] = (float)(polygonPoints[pointIdx].Y - zeroPoint.Y) / imageSize.Y;
                    nextPointIdx += 2;
                }
            }

            // The route entering point is the only relative position here clamped to 0..1, so
            // points outside the extent are pinned to the edge.
            float[] roomFeatures = new float[]
            {
                ForceValueToMLRange((float)((roomInfo.RouteEnteringPoint.X - zeroPoint.X) / imageSize.X), 0, 1),
                ForceValueToMLRange((float)((roomInfo.RouteEnteringPoint.Y - zeroPoint.Y) / imageSize.Y), 0, 1)
            };

            // Holds four values: scaled area against maxRoomSize, rectangle angle / 360, wall
            // count / 2, and the external share of the perimeter. For example, walls of 4 and 3 in
            // a room with perimeter 14 give 0.5.
            float[] roomEdgeFeatures = new float[]
            {
                ForceValueToMLRange((float)roomArea / (UnderfloorHeatingFeatureExtractionService.maxRoomSize + float.Epsilon), 0, 1),
                minAreaRect.Angle / 360.0f,
                numExternalWallAreas / (UnderfloorHeatingFeatureExtractionService.maxExternalWallCount + float.Epsilon),
                (float)totalExternalWallsLength / ((float)totalRoomPerimeter + float.Epsilon),
            };

            // Holds 12 floats: 4 room-shape values, 2 entering-point values, then the 6
            // external-wall endpoint values.
            float[] allFeatures = new float[roomEdgeFeatures.Length + roomFeatures.Length + edgeFeatureArray.Length];

            roomEdgeFeatures.CopyTo(allFeatures, 0);
            roomFeatures.CopyTo(allFeatures, roomEdgeFeatures.Length);
            edgeFeatureArray.CopyTo(allFeatures, roomEdgeFeatures.Length + roomFeatures.Length);

            // Get obstacle features
            int numParamsMaxForEachObstacle = 8;

            // Each obstacle needs at most 1 count value plus 8 × 2 coordinates, which is 17
            // floats, for up to two obstacles.
            float[] obstacleFeatures = new float[UnderfloorHeatingFeatureExtractionService.maxObstacleCount * (1 + numParamsMaxForEachObstacle * 2)];
            int currentIdx = 0;
            // Obstacles are packed back to back rather than at fixed offsets. A first obstacle
            // with 4 vertices uses indices 0 to 8, so the second one's count sits at index 9, and
            // trailing unused floats stay 0.
            for (int i = 0; i < Math.Min(UnderfloorHeatingFeatureExtractionService.maxObstacleCount, roomInfo.Obstacles.Count); i++)
            {
                int numObstaclePoints = roomInfo.Obstacles[i].Polygon2D.Vertices.Count();
                // The vertex count is divided by 8 without clamping, so 10 vertices give 1.25 even
                // though only 8 are written.
                obstacleFeatures[currentIdx] = (float)numObstaclePoints / numParamsMaxForEachObstacle;
                currentIdx += 1;
                // Only the first 8 vertices are written, so each obstacle stays within its
                // 17-float slot.
                foreach (var point in roomInfo.Obstacles[i].Polygon2D.Vertices.Take(numParamsMaxForEachObstacle))
                {
                    // Obstacle coordinates are relative to zeroPoint and divided by imageSize,
                    // with no clamping.
                    obstacleFeatures[currentIdx] = (float)((point.X - zeroPoint.X) / imageSize.X);
                    currentIdx += 1;
                    obstacleFeatures[currentIdx] = (float)((point.Y - zeroPoint.Y) / imageSize.Y);
                    currentIdx += 1;
                }
            }

            //Get analysis of data
            bool flagNumberOfPointsIs5OrLess = (polygonPoints.Count <= 5) ? true : false;
            // The two flags exclude each other and feed the 2-bit point-count category further
            // down.
            bool flagNumberOfPointsIs6 = (polygonPoints.Count == 6) ? true : false;

            // When both spacings are equal, thicker piping is switched off on the passed
            // userParameters before the flag is read.
            if (userParameters.PipeDistance == userParameters.ThickerPipeDistance)
                userParameters.ThickerPipingNearExternalWall = false;

            bool flagUseThickerPipingOutside = userParameters.ThickerPipingNearExternalWall;

            double pipeDistance = userParameters.PipeDistance;
            double thickerPipeDistance = userParameters.ThickerPipeDistance;
            double coldAreaDistance = userParameters.ColdAreaDistance;

            // A room without external walls cannot use thicker outer piping or a cold area, so
            // both are forced off before categorizing and encoding.
            if (numExternalWallAreas == 0) // No ExternalWall
            {
                flagUseThickerPipingOutside = false;
                coldAreaDistance = 0.0f;
            }

            // With thicker piping off, the thicker spacing is encoded as the normal spacing.
            if (flagUseThickerPipingOutside == false)
                thickerPipeDistance = pipeDistance;


            //Get Data Category ID
            int DataCategory = get_data_category_id(polygonPoints.Count, intPoints, numExternalWallAreas, flagUseThickerPipingOutside, coldAreaDistance);

            //Get Static features
            float[] staticFeatureArray = new float[9];
            currentIdx = 0;
            //2 flags for flagNumberOfPointsIs5OrLess, flagNumberOfPointsIs6
            int flagNumberPointCategory = 0;
            // Category 0 means more than 6 points, 1 means 5 or fewer, and 2 means exactly 6.
            if (flagNumberOfPointsIs5OrLess)
                flagNumberPointCategory = 1;
            if (flagNumberOfPointsIs6)
                flagNumberPointCategory = 2;
            // The categories map to two bits: 0 gives [0,0], 1 gives [0,1] and 2 gives [1,0].
            int[] binaryCategoryOfNumberPoints = IntToBinaryList(flagNumberPointCategory, 2);
            staticFeatureArray[currentIdx++] = binaryCategoryOfNumberPoints[0];
            staticFeatureArray[currentIdx++] = binaryCategoryOfNumberPoints[1];

            //1 flags for flagUseThickerPipingOutside
            staticFeatureArray[currentIdx++] = IntToBinaryList(Convert.ToInt32(flagUseThickerPipingOutside), 1)[0];

            //2 flags for TargetRoutingPattern
            int[] targetRoutingPattern = IntToBinaryList((int)userParameters.TargetRoutingPattern, 2);
            // Pattern values 0 to 3 fit in two bits, e.g. 3 gives [1,1]. A larger value has more
            // binary digits, and only its first two are read, so 4 ("100") gives [1,0].
            staticFeatureArray[currentIdx++] = targetRoutingPattern[0];
            staticFeatureArray[currentIdx++] = targetRoutingPattern[1];

            //4 values for userParameter
            staticFeatureArray[currentIdx++] = ForceValueToMLRange(userParameters.DistanceFromWall, 0, 100);
            // Each user value is clamped to its range and scaled to 0..1, e.g. a pipe distance of
            // 150 in 0..300 gives 0.5 and 400 gives 1.
            staticFeatureArray[currentIdx++] = ForceValueToMLRange(pipeDistance, 0, 300);
            staticFeatureArray[currentIdx++] = ForceValueToMLRange(thickerPipeDistance, 0, 300);
            staticFeatureArray[currentIdx++] = ForceValueToMLRange(coldAreaDistance, 0, 1000);

            // 1 + 100 + 34 + 12 + 9 = 156 floats. DataCategory is stored as its raw value, which
            // is 0 to 7 or -1 when no category matches.
            float[] mtrxIn = new float[1 + imageFeatures.Length + obstacleFeatures.Length + allFeatures.Length + staticFeatureArray.Length];
            new float[] { DataCategory }.CopyTo(mtrxIn, 0);
            imageFeatures.CopyTo(mtrxIn, 1);
            obstacleFeatures.CopyTo(mtrxIn, 1 + imageFeatures.Length);
            allFeatures.CopyTo(mtrxIn, 1 + imageFeatures.Length + obstacleFeatures.Length);
            staticFeatureArray.CopyTo(mtrxIn, 1 + imageFeatures.Length + obstacleFeatures.Length + allFeatures.Length);

            return mtrxIn;
        }


        /// <summary>
        /// Returns an id from 0 to 7, or -1. Even ids are rooms with no reflex corner followed by a
        /// right-angle run; odd ids are rooms with one. Within a set, the position is chosen by
        /// wall count, thicker-piping flag and cold area distance. A non-null selected_data_id is
        /// returned unchanged.
        /// </summary>
        private int get_data_category_id(int num_points, List<Point2D> points, int num_ext_walls, bool flag_use_thicker_piping, double cold_area_distance, int? selected_data_id = null)
        {
            if (selected_data_id != null)
            {
                return (int)selected_data_id;
            }

            int[] data_categories_without_360 = { 0, 2, 4, 6 };
            int[] data_categories_with_360 = { 1, 3, 5, 7 };
            // Points are truncated to integers again, so corners are merged with GetPolygonInfo's
            // 10° threshold rather than the 5° used in AdjustAccordingToData.
            var polygonPointsList = points.Select(_p => new Point2<float>((int)_p.X, (int)_p.Y)).ToList();
            // Passing null as the reference point makes GetPolygonInfo derive one from
            // Cv2.Moments. Only the counts and the interior-angle list are used here.
            var (angleCounts, data, data_cloce_to_90, nearestCornerIndex, total_dis) = GetPolygonInfo(polygonPointsList, null);

            int max_angle_pos = -1;
            float max_angle = Single.MinValue;
            // The strict comparison keeps the first corner among equal maxima.
            for (int i = 0; i < data.Count; i++)
            {
                var dt = data[i];
                if (dt["angle"] > max_angle)
                {
                    max_angle_pos = i;
                    max_angle = dt["angle"];
                }
            }

            bool flag_find_pos = true;
            int next_pos_with_difference_90 = max_angle_pos;
            List<int> max_angle_next_data_with_difference_90 = new List<int>();
            // Walks forward cyclically from the widest corner, collecting corners within 15° of
            // 90. It stops at the first corner wider than 105°, or when it wraps back to the
            // start; narrower non-right corners are passed over.
            while (flag_find_pos)
            {
                next_pos_with_difference_90 = NextPointID(next_pos_with_difference_90, data.Count);
                if (Math.Abs(data[next_pos_with_difference_90]["angle"] - 90) <= 15)
                    max_angle_next_data_with_difference_90.Add(next_pos_with_difference_90);
                else if (data[next_pos_with_difference_90]["angle"] > 100)
                    flag_find_pos = false;
                if (next_pos_with_difference_90 == max_angle_pos)
                    flag_find_pos = false;
            }
            bool flag_270_to_360;
            // This branch is taken unless the room has 6 or 7 points and exactly one corner near
            // 270, which is directly treated as having the reflex pattern. Otherwise the walk
            // result decides, with the widest angle required to be between 180 and 285 when it
            // wrapped or found no right angle.
            if (num_points > 7 || num_points <= 5 || angleCounts["num_points_around_270"] != 1)
            {
                if (max_angle_next_data_with_difference_90.Count > 0 && next_pos_with_difference_90 != max_angle_pos)
                    flag_270_to_360 = true;
                else if (max_angle_next_data_with_difference_90.Count > 0 && next_pos_with_difference_90 == max_angle_pos && max_angle < 285 && max_angle > 180)
                    flag_270_to_360 = true;
                else
                    flag_270_to_360 = (max_angle_next_data_with_difference_90.Count == 0 && next_pos_with_difference_90 != max_angle_pos && max_angle < 285) ? max_angle > 180 : false;
            }
            else
                flag_270_to_360 = true;

            int[] selected_data_ids;
            // Worked case: a plain rectangle has four 90° corners, so the walk wraps, the widest
            // angle is 90, the flag is false, there are 5 or fewer points, and the id is 0 with no
            // external walls.
            if (flag_270_to_360 == false && (num_points <= 5 || (num_points > 5 && angleCounts["num_points_around_270"] == 0)))
                selected_data_ids = data_categories_without_360;
            else if (flag_270_to_360 == true)
                selected_data_ids = data_categories_with_360;
            else
                return -1;

            int pos = 0;
            // More than one external wall yields -1; zero walls take the first id of the set.
            if (num_ext_walls == 0)
                return selected_data_ids[pos];
            else if (num_ext_walls == 1)
                pos = 1;
            else
                return -1;
            // With one wall and no thicker piping, only a cold area in [300, 600) gives an id, at
            // position 1.
            if (flag_use_thicker_piping == false)
            {
                if (cold_area_distance >= 300 && cold_area_distance < 600)
                    return selected_data_ids[pos];
                return -1;
            }
            else if (flag_use_thicker_piping == true)
            {
                // With thicker piping, a reflex-pattern room needs exactly 6 points. The cold area
                // then picks position 2 for [350, 650) or position 3 for (850, 1150); anything
                // else gives -1.
                if (num_points != 6 && flag_270_to_360 == true)
                    return -1;
                else
                    pos++;
                if (cold_area_distance >= 350 && cold_area_distance < 650)
                    return selected_data_ids[pos];
                else if (cold_area_distance > 850 && cold_area_distance < 1150)
                {
                    pos++;
                    return selected_data_ids[pos];
                }
                return -1;
            }

            return -1;
        }


        /// <summary>
        /// Clamps into [realMin, realMax] and maps linearly to 0..1, e.g. 250 in 0..1000 gives 0.25
        /// and -5 gives 0.
        /// </summary>
        private float ForceValueToMLRange(double value, double realMin, double realMax)
        {
            value = value < realMin ? realMin : (value > realMax ? realMax : value);

            return (float)((value - realMin) / (realMax - realMin));
        }


        /// <summary>
        /// Works on DeepClone's result and returns it. It removes near-straight vertices, makes the
        /// order clockwise via the signed area, snaps external walls onto room edges, then shifts
        /// all geometry so the minimum area-point X and Y become 0.
        /// </summary>
        private Ufh2DEnvParameters AdjustAccordingToData(Ufh2DEnvParameters roomInfo)
        {
            //Deep copy the roomInfo variable into new roomInfoCopy variable
            Ufh2DEnvParameters roomInfoCopy = roomInfo.DeepClone();

            //Redefine RoomInflow with Correct direction by checking if the points list is clockdirection or not
            //Currently, only check if there is points whose angle is 180o.

            //Check if there is point whose angle is 180o for point set
            List<Point2D> pointSetWithout180Angle = new List<Point2D>();
            // Each vertex is kept when the angle between its vectors to the previous and next
            // vertex differs from 180° by more than 5°.
            for (int i = 0; i < roomInfoCopy.ActiveRoom.AreaPoints.Length; i++)
            {
                int prePtID = PrePointID(i, roomInfoCopy.ActiveRoom.AreaPoints.Length);
                int nextPtID = NextPointID(i, roomInfoCopy.ActiveRoom.AreaPoints.Length);

                Point2<double> ptInfo = roomInfoCopy.ActiveRoom.AreaPoints[i];
                Point2<double> preptInfo = roomInfoCopy.ActiveRoom.AreaPoints[prePtID];
                Point2<double> nextptInfo = roomInfoCopy.ActiveRoom.AreaPoints[nextPtID];

                Vector2D preVec = new Vector2D(preptInfo.X - ptInfo.X, preptInfo.Y - ptInfo.Y);
                Vector2D nextVec = new Vector2D(nextptInfo.X - ptInfo.X, nextptInfo.Y - ptInfo.Y);

                var pt = new Point2D(ptInfo.X, ptInfo.Y);

                // Exact repeats of an already kept position are skipped, so duplicate vertices
                // collapse to one.
                if (!pointSetWithout180Angle.Contains(pt))
                {
                    double angle_changes = nextVec.AngleTo(preVec).Degrees;

                    if (Math.Abs(angle_changes - 180) > 5) //If Degree of angle is not 180degree
                    {
                        pointSetWithout180Angle.Add(pt);
                    }
                }
            }

            if (isPointsClockWise(pointSetWithout180Angle) == false)
            {
                List<Point2D> newRoomAreaPointsList = new List<Point2D>();

                // Starting from index 0 and stepping backwards, this yields the kept points in
                // reverse, e.g. 4 points give the order 3, 2, 1, 0.
                int next_id = 0;
                for (int i = 0; i < pointSetWithout180Angle.Count; i++)
                {
                    next_id = PrePointID(next_id, pointSetWithout180Angle.Count);
                    newRoomAreaPointsList.Add(pointSetWithout180Angle[next_id]);
                }

                roomInfoCopy.ActiveRoom.AreaPoints = newRoomAreaPointsList.Select(p => new Point2<double>(p.X, p.Y)).ToArray();

                for (int i = 0; i < roomInfoCopy.ExternalWalls.Count(); i++)
                {
                    Line2D line = roomInfoCopy.ExternalWalls[i].InnerLine;
                    // Swapping each wall's endpoints keeps its direction consistent with the
                    // reversed room order.
                    roomInfoCopy.ExternalWalls[i].InnerLine = new Line2D(line.EndPoint, line.StartPoint);
                }
            }

            // This only applies when no reversal happened but some vertices were dropped, since a
            // reversal already wrote the kept set.
            if (roomInfoCopy.ActiveRoom.AreaPoints.Length != pointSetWithout180Angle.Count)
            {
                //Because direction of points will be not correct, Active Room Area Range and Points Range must be changed.
                roomInfoCopy.ActiveRoom.AreaPoints = pointSetWithout180Angle.Select(p => new Point2<double>(p.X, p.Y)).ToArray();
            }

            //Change External wall's line
            for (int i = 0; i < roomInfoCopy.ExternalWalls.Count; i++)
            {
                Line2D line = roomInfoCopy.ExternalWalls[i].InnerLine;
                // Wall endpoints are moved to the nearest kept vertices so they can be matched
                // exactly against room edges.
                Point2D startpoint = pointSetWithout180Angle[CommonFunctions.GetClosestPointIndexInArray(new Point2D(line.StartPoint.X, line.StartPoint.Y), pointSetWithout180Angle)];
                Point2D endpoint = pointSetWithout180Angle[CommonFunctions.GetClosestPointIndexInArray(new Point2D(line.EndPoint.X, line.EndPoint.Y), pointSetWithout180Angle)];

                int pos2align = -1;
                var edgesInfoList = roomInfoCopy.ActiveRoom.Area.Edges.ToList();
                // An edge matches when both endpoints coincide in either direction, and the first
                // match wins. The wall then takes the edge's own direction; unmatched walls keep
                // their snapped-free original line.
                for (int j = 0; j < edgesInfoList.Count; j++)
                {
                    var edgeInfo = edgesInfoList[j];
                    var ptStart = edgeInfo.StartPoint;
                    var ptEnd = edgeInfo.EndPoint;
                    // Check if it is a line
                    if (ptEnd.DistanceTo(endpoint) == 0 && ptStart.DistanceTo(startpoint) == 0)
                        pos2align = j;
                    if (ptEnd.DistanceTo(startpoint) == 0 && ptStart.DistanceTo(endpoint) == 0)
                        pos2align = j;

                    if (pos2align != -1)
                        break;
                }
                if (pos2align != -1)
                {
                    var edge2align = edgesInfoList[pos2align];
                    roomInfoCopy.ExternalWalls[i].InnerLine = new Line2D(edge2align.StartPoint, edge2align.EndPoint);
                }
            }

            //Change relative position on different data group - Make Left bottom has 0,0 points
            double[,] dataArray = new double[roomInfoCopy.ActiveRoom.AreaPoints.Length, 2];
            for (int i = 0; i < roomInfoCopy.ActiveRoom.AreaPoints.Length; i++)
            {
                dataArray[i, 0] = roomInfoCopy.ActiveRoom.AreaPoints[i].X;
                dataArray[i, 1] = roomInfoCopy.ActiveRoom.AreaPoints[i].Y;
            }

            NDArray nd_arr_transformed = np.array(dataArray);
            // Column-wise minimum over the area points, giving the X and Y offset applied to every
            // piece of geometry below.
            NDArray dataArrayMin = np.min(nd_arr_transformed, axis: 0);

            // Need to redefine Bottom-left and Bottom-right points because of transformation
            var activeRoomInfoPoints = roomInfoCopy.ActiveRoom.Area.Vertices.Select(_p => new Point2<double>(_p.X, _p.Y)).ToArray();

            // The final AreaPoints come from Area.Vertices shifted by the same offset, so
            // Area.Vertices must have at least as many entries as AreaPoints.
            for (int i = 0; i < roomInfoCopy.ActiveRoom.AreaPoints.Length; i++)
            {
                roomInfoCopy.ActiveRoom.AreaPoints[i].X -= (double)dataArrayMin[0];
                roomInfoCopy.ActiveRoom.AreaPoints[i].Y -= (double)dataArrayMin[1];

                activeRoomInfoPoints[i] = new Point2<double>(activeRoomInfoPoints[i].X - (double)dataArrayMin[0], activeRoomInfoPoints[i].Y - (double)dataArrayMin[1]);
            }
            roomInfoCopy.ActiveRoom.AreaPoints = activeRoomInfoPoints;

            //Transform External Wall Points as well
            for (int i = 0; i < roomInfoCopy.ExternalWalls.Count; i++)
            {
                // External wall lines are rebuilt with both endpoints shifted, because Line2D is
                // replaced rather than edited.
                roomInfoCopy.ExternalWalls[i].InnerLine = new Line2D(new Point2D(roomInfoCopy.ExternalWalls[i].InnerLine.StartPoint.X - (double)dataArrayMin[0],
                roomInfoCopy.ExternalWalls[i].InnerLine.StartPoint.Y - (double)dataArrayMin[1]),
                new Point2D(roomInfoCopy.ExternalWalls[i].InnerLine.EndPoint.X - (double)dataArrayMin[0],
                roomInfoCopy.ExternalWalls[i].InnerLine.EndPoint.Y - (double)dataArrayMin[1]));
            }

            //Transform Routing Start Point
            roomInfoCopy.RouteStartPoint = new Point2D(roomInfoCopy.RouteStartPoint.X - (double)dataArrayMin[0],
                roomInfoCopy.RouteStartPoint.Y - (double)dataArrayMin[1]);

            //Transform Routing Entering Point
            roomInfoCopy.RouteEnteringPoint = new Point2D(roomInfoCopy.RouteEnteringPoint.X - (double)dataArrayMin[0],
                roomInfoCopy.RouteEnteringPoint.Y - (double)dataArrayMin[1]);

            //Transform Obstacles
            for (int i = 0; i < roomInfoCopy.Obstacles.Count; i++)
            {
                var verticesInfo = roomInfoCopy.Obstacles[i].Polygon2D.Vertices;
                var vertices = verticesInfo.ToList();
                for (int j = 0; j < vertices.Count(); j++)
                {
                    vertices[j] = new Point2D(vertices[j].X - (double)dataArrayMin[0],
                        vertices[j].Y - (double)dataArrayMin[1]);
                }

                // Obstacles are rebuilt from the shifted polygon, passing through all their other
                // properties.
                roomInfoCopy.Obstacles[i] = Obstacle.FromPolygon(new Polygon2D(vertices), roomInfoCopy.Obstacles[i].Type, roomInfoCopy.Obstacles[i].HiZ,
                    roomInfoCopy.Obstacles[i].LoZ, roomInfoCopy.Obstacles[i].DifficultyLevel, roomInfoCopy.Obstacles[i].Id, roomInfoCopy.Obstacles[i].Description, roomInfoCopy.Obstacles[i].ArrayID);
            }

            return roomInfoCopy;
        }

        /// <summary>
        /// Walks the polygon once and returns five values: counts of corners near 90, 270 and 360,
        /// a list of merged corners holding the outgoing length and interior angle, the same list
        /// holding the outgoing edge direction, the index in that list of the corner nearest the
        /// reference, and the perimeter. Null or empty input throws.
        /// </summary>
        private (Dictionary<string, int>, List<Dictionary<string, float>>, List<Dictionary<string, float>>, int, float) GetPolygonInfo(
            List<Point2<float>> polygonPoints, Point2<float> refPoint)
        {
            // Validate input parameters
            if (polygonPoints == null)
            {
                throw new ArgumentNullException(nameof(polygonPoints));
            }
            if (polygonPoints.Count == 0)
            {
                throw new ArgumentException("There are no points in the given polygon.", nameof(polygonPoints));
            }
            // Calculate the centroid position if a reference point is not provided
            Point2<float> refPointTemp = refPoint;
            // Without a reference point, M10/M00 and M01/M00 from Cv2.Moments are used, with
            // float.Epsilon keeping M00 from being exactly zero.
            if (refPointTemp == null)
            {
                // Create a 2D array containing the polygon points
                float[,] pointsArray = new float[polygonPoints.Count, 2];
                for (int i = 0; i < polygonPoints.Count; i++)
                {
                    pointsArray[i, 0] = polygonPoints[i].X;
                    pointsArray[i, 1] = polygonPoints[i].Y;
                }
                // Calculate moments of the polygon
                var moments = Cv2.Moments(pointsArray, false);
                // Set the reference point as the centroid of the polygon
                refPointTemp = new Point2<float>((float)(moments.M10 / (moments.M00 + float.Epsilon)), (float)(moments.M01 / (moments.M00 + float.Epsilon)));
            }

            // Define variables and default values
            var data = new Dictionary<string, int>
            {
                { "num_points", polygonPoints.Count },
                { "num_points_around_90", 0 },
                { "num_points_around_270", 0 },
                { "num_points_around_360", 0 },
                { "num_points_not_categorized", 0 }
            };

            int nearestCornerIndex = -1;
            float total_dis = 0;
            var data_with_angle_changes = new List<Dictionary<string, float>>();
            var data_with_Fixed_angles = new List<Dictionary<string, float>>();
            float min_dis_to_ref = Single.MaxValue;

            // Iterate through each point in the polygon
            for (int i = 0; i < polygonPoints.Count; i++)
            {
                // Calculate the positions of the previous, current, and next points
                int prePtID = PrePointID(i, polygonPoints.Count);
                int nextPtID = NextPointID(i, polygonPoints.Count);

                var p = polygonPoints[i];
                var pre_p = polygonPoints[prePtID];
                var next_p = polygonPoints[nextPtID];
                // Calculate the angle between the current point and the previous point
                Vector2D preVec = new Vector2D(pre_p.X - p.X, pre_p.Y - p.Y);
                Vector2D nextVec = new Vector2D(next_p.X - p.X, next_p.Y - p.Y);
                var xAxisVec = new Vector2D(10, 0);
                // The direction of the outgoing edge from the X axis, made negative when it points
                // toward negative Y, giving -180..180; e.g. (0, -5) gives -90.
                double angle = xAxisVec.AngleTo(nextVec).Degrees;
                if (nextVec.Y < 0) angle *= -1;
                // AngleTo gives no side. If the centroid of the three points lies outside the
                // polygon, the corner is taken as reflex and replaced by 360 minus it. Angles
                // within 15° of 90, 270, or 360/0 are then counted, and the rest are left
                // uncategorized.
                double angle_changes = preVec.AngleTo(nextVec).Degrees;
                Point2f centroid = new Point2f((float)((p.X + pre_p.X + next_p.X) / 3.0), (float)((p.Y + pre_p.Y + next_p.Y) / 3.0));
                if (Cv2.PointPolygonTest(polygonPoints.Select(_p => new OpenCvSharp.Point2f((float)_p.X, (float)_p.Y)), centroid, measureDist: false) < 0)
                {
                    angle_changes = 360 - angle_changes;
                }
                //Save Categorized Results
                if (Math.Abs(angle_changes - 90) <= 15)
                    data["num_points_around_90"] += 1;
                else if (Math.Abs(angle_changes - 270) <= 15)
                    data["num_points_around_270"] += 1;
                else if (Math.Abs(angle_changes - 360) <= 15 || Math.Abs(angle_changes) <= 15)
                    data["num_points_around_360"] += 1;
                else
                    data["num_points_not_categorized"] += 1;

                //Save angle data
                Vector2D refPreVec = new Vector2D(p.X - refPointTemp.X, p.Y - refPointTemp.Y);
                // The distance from the reference to the vertex decides the nearest corner. The
                // outgoing edge length is what gets stored and summed.
                double refPreLength = refPreVec.Length;
                var distance = (float)nextVec.Length;

                // Check if the current angle is significantly different from 180 degrees
                if (i == 0 || Math.Abs(angle_changes - 180) > 10) // 170 ~ 190 degree angle  
                {
                    // Only corners that start an entry compete, so nearestCornerIndex indexes the
                    // merged lists, not polygonPoints.
                    if (refPreLength < min_dis_to_ref)
                    {
                        nearestCornerIndex = data_with_angle_changes.Count;
                        min_dis_to_ref = (float)refPreLength;
                    }
                    // Add a new entry with the distance and angle
                    data_with_angle_changes.Add(new Dictionary<string, float>
            {
                { "dis", distance },
                { "angle", (float)angle_changes }
            });
                    data_with_Fixed_angles.Add(new Dictionary<string, float>
            {
                { "dis", distance },
                { "angle", (float)angle }
            });
                }
                else // The current angle is close to 180 degrees
                {
                    // Add the distance to the last entry
                    data_with_angle_changes[data_with_angle_changes.Count - 1]["dis"] += distance;
                    // A near-straight vertex adds its outgoing length to the previous corner's
                    // entry. Because index 0 always starts an entry, a previous entry exists; e.g.
                    // a rectangle with a midpoint on one side gives 4 entries, one with both
                    // halves summed.
                    data_with_Fixed_angles[data_with_Fixed_angles.Count - 1]["dis"] += distance;
                }
                // Add the distance to the total distance
                total_dis += (float)nextVec.Length;
            }

            // Return the results
            return (data, data_with_angle_changes, data_with_Fixed_angles, nearestCornerIndex, total_dis);
        }

        #region Extract Image Feature
        /// <summary>
        /// Encodes the polygon as (distance share of perimeter, direction / 180) pairs. Directions
        /// come from GetPolygonInfo with the origin as reference, starting at the corner nearest
        /// (0, 0).
        /// </summary>
        private (float[], float) PointsToFeature(List<Point2<float>> polygonPoints)
        {
            var (data, data_with_angle_changes, dataInfo, nearestCornerIndex, distanceBetweenPoint) = GetPolygonInfo(polygonPoints, new Point2<float>(0, 0));

            //Get data start from the neareast to given point
            List<int> orderedIndices = GetOrderedList(dataInfo.Count, nearestCornerIndex);

            // 100 slots hold at most 50 corners; extra corners are dropped and missing ones stay
            // 0.
            float[] mtrxOut = new float[100];

            int nextPointIdx = 0;
            foreach (var pointIdx in orderedIndices)
            {
                if (nextPointIdx < mtrxOut.Length)
                {
                    // Each merged corner's length is divided by the total perimeter, e.g. a 3-by-1
                    // rectangle gives 0.375 for a long side.
                    mtrxOut[nextPointIdx] = dataInfo[pointIdx]["dis"] / distanceBetweenPoint;
                    mtrxOut[nextPointIdx + 1] = dataInfo[pointIdx]["angle"] / 180.0f;

                    nextPointIdx += 2;
                }
            }

           // The closed contour length from OpenCV is returned as the second value.
           float arcLength = (float)Cv2.ArcLength(polygonPoints.Select(_p => new Point2f(_p.X, _p.Y)), true);

            return (mtrxOut, arcLength);
        }

        /// <summary>
        /// Only HandPickedFeature produces a result, from integer-truncated points; any other
        /// method returns null.
        /// </summary>
        private float[] ImageToFeature(float[] imgArray, List<Point2D> pointsList, UFHFeatureExtractionMethods featureExtractionMethod, bool flagShow = false)
        {
            var polygonPoints = pointsList.Select(_p => new Point2<float>((int)_p.X, (int)_p.Y)).ToList();

            if (featureExtractionMethod == UFHFeatureExtractionMethods.HandPickedFeature)
            {
                var (featureArray, distanceBetweenPoints) = PointsToFeature(polygonPoints);

                return featureArray;
            }
            return null;
        }

        #endregion

        private bool isPointsClockWise(List<Point2D> pointsList)
        {
            return signedPolygonArea(pointsList) < 0;
        }
        /// <summary>
        /// Shoelace sum using each point and its predecessor. For the square (0,0), (1,0), (1,1),
        /// (0,1) it gives +1, so that order counts as not clockwise.
        /// </summary>
        private double signedPolygonArea(List<Point2D> pointsList)
        {
            int no_points = pointsList.Count;
            double[] x_list = pointsList.Select(p => p.X).ToArray();
            double[] y_list = pointsList.Select(p => p.Y).ToArray();

            double area = 0.0f;
            int j = no_points - 1;
            for (int i = 0; i < no_points; i++)
            {
                area += (x_list[j] - x_list[i]) * (y_list[j] + y_list[i]);
                j = i;
            }

            return area / 2.0;
        }

        #region Binary Helper

        /// <summary>
        /// Base-2 digits padded on the left to n, e.g. (2, 2) gives "10", which becomes [1, 0].
        /// Longer results are not trimmed.
        /// </summary>
        private int[] IntToBinaryList(int a, int n)
        {
            return Convert.ToString(a, 2).PadLeft(n, '0').Select(c => int.Parse(c.ToString())).ToArray();
        }
        #endregion

        #region Point Helper

        /// <summary>
        /// Index 0 wraps to the last index.
        /// </summary>
        private int PrePointID(int index, int polygonNodesLength)
        {
            int preIndex = index - 1;
            if (preIndex < 0)
                preIndex = polygonNodesLength - 1;

            return preIndex;
        }

        /// <summary>
        /// The last index wraps to 0.
        /// </summary>
        private int NextPointID(int index, int polygonNodesLength)
        {
            int nextIndex = index + 1;
            if (nextIndex >= polygonNodesLength)
                nextIndex = 0;

            return nextIndex;
        }

        #endregion Point Helper

        /// <summary>
        /// Indices from the start index to the end, followed by those before it, so every index
        /// appears once.
        /// </summary>
        private List<int> GetOrderedList(int pointCount, int upLeftPointIndex)
        {
            List<int> mtrxOut = new List<int>();

            for (int i = upLeftPointIndex; i < pointCount; i++)
            {
                mtrxOut.Add(i);
            }

            for (int i = 0; i < upLeftPointIndex; i++)
            {
                mtrxOut.Add(i);
            }

            return mtrxOut;
        }
    }
}
