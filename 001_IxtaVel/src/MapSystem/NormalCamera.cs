/*
 * Drives an orthographic map camera each frame from touch drags, pinches and an external zoom
 * delta, and keeps its view inside the map's grid bounds. Update first moves the camera by an
 * implied velocity taken from the last two positions, and a touch drag replaces that movement. It
 * then eases the orthographic size toward a clamped target and shifts the position so the zoom
 * centre stays put. Next it projects the map's diagonal onto the ground and pushes the position
 * back inside four axis-aligned walls using support-point tests. The real camera transform follows
 * that logical position through a damped spring, and Start must run before Update because it sets
 * penetratingPlanes and previousDt, which Update reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MapSystem
{
    /// <summary>
    /// Works on Camera.main directly, so most methods here read or change the main camera's
    /// transform or orthographic size.
    /// </summary>
    internal class NormalCamera : ICamera
    {
        public NormalCamera(IsometricMap isomtricMap)
        {
            this.isomtricMap = isomtricMap;
        }

        /// <summary>
        /// Logical position that the camera aims for; the real transform trails it through
        /// actualVelocity at the end of Update.
        /// </summary>
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
        }

        /// <summary>
        /// Zoom goal, clamped in Update between MinOrthographicSize and MaxOrthographicSize;
        /// Camera.main.orthographicSize springs toward it.
        /// </summary>
        public float TargetOrthographicSize
        {
            get { return targetOrthographicSize; }
        }

        /// <summary>
        /// Result of a support query: Dot is the largest projection of the shape onto the query
        /// direction, and Point is where that projection occurs.
        /// </summary>
        private class SupportPoint
        {
            private readonly float dot;
            private readonly Vector3 point;

            public SupportPoint(float dot, Vector3 point)
            {
                this.dot = dot;
                this.point = point;
            }

            public float Dot
            {
                get { return dot; }
            }

            public Vector3 Point
            {
                get { return point; }
            }
        }

        /// <summary>
        /// A ComputePenetration wall test needs only the support value along a plane normal plus
        /// Position.
        /// </summary>
        private interface IWallCollider
        {
            Vector3 Position { get; set; }
            SupportPoint GetSupportPoint(Vector3 direction);
            void DebugDraw(Vector3 penetration, Plane[] planes);
        }

        private class ConvexHull : IWallCollider
        {
            private Vector3 position;
            private Vector3[] points;

            public ConvexHull(Vector3[] points)
            {
                this.points = points;
            }

            public Vector3[] Points
            {
                get { return points; }
                set { points = value; }
            }

            public Vector3 Position
            {
                get { return position; }
                set { position = value; }
            }

            /// <summary>
            /// Scans every vertex for the largest dot product, and the first vertex wins a tie; an
            /// empty array throws at points[0]. Position is not added, so Dot is in absolute
            /// coordinates, which is why hulls are built with Position zero.
            /// </summary>
            public SupportPoint GetSupportPoint(Vector3 direction)
            {
                var max = Vector3.Dot(direction, points[0]);
                var argMaxIndex = 0;

                for (var i = 1; i < points.Length; ++i)
                {
                    var d = Vector3.Dot(direction, points[i]);
                    if (d > max)
                    {
                        max = d;
                        argMaxIndex = i;
                    }
                }

                return new SupportPoint(max, points[argMaxIndex]);
            }

            public void DebugDraw(Vector3 penetration, Plane[] planes)
            {
                // The centroid of the vertices is used only as the start of the penetration line;
                // the outline closes from the last vertex back to the first.
                var center = points.Aggregate((v0, v1) => v0 + v1)/points.Length;

                for (var i = 0; i < points.Length; ++i)
                {
                    Debug.DrawLine(points[i], points[(i + 1) % points.Length], Color.red);
                }

                Debug.DrawLine(center, center + penetration, Color.magenta);
            }
        }

        private class Circle : IWallCollider
        {
            private Vector3 center;
            private float radius;

            public Circle(float radius)
            {
                this.radius = radius;
            }

            public Vector3 Position
            {
                get { return center; }
                set { center = value; }
            }

            public Vector3 Center
            {
                get { return center; }
                set { center = value; }
            }

            public float Radius
            {
                get { return radius; }
                set { radius = value; }
            }

            public SupportPoint GetSupportPoint(Vector3 direction)
            {
                // Dot is the radius alone, measured from the centre rather than the origin, and it
                // assumes a unit direction; ComputePenetration shifts the plane by it and then
                // measures from Position, which is the centre.
                return new SupportPoint(radius, center + radius*direction);
            }

            public void DebugDraw(Vector3 penetration, Plane[] planes)
            {
                const int Resolution = 32;
                // Draws a 32-segment outline in the XZ plane, then a green segment for each
                // penetrated plane, from the rim point facing that plane back to the centre.
                var prevPoint = new Vector3(Mathf.Sin(0), 0, Mathf.Cos(0))*radius + center;

                for (var i = 0; i < Resolution; ++i)
                {
                    var angle = Mathf.PI*2*(i + 1)/Resolution;
                    var currentPoint = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle))*radius + center;
                    Debug.DrawLine(prevPoint, currentPoint, Color.red);
                    prevPoint = currentPoint;
                }

                Debug.DrawLine(center, center + penetration, Color.magenta);

                foreach (var plane in planes)
                {
                    var nearLength = radius;
                    var nearPoint = center - plane.normal*radius;
                    var farPoint = nearPoint + nearLength*plane.normal;
                    Debug.DrawLine(nearPoint, farPoint, Color.green);
                }
            }
        }

        /// <summary>
        /// Position and frame time from the previous Update; the displacement between updates
        /// serves as velocity, so no velocity field is stored for the logical position.
        /// </summary>
        private Vector3 previousCameraPosition;
        private float previousDt;
        /// <summary>
        /// Screen centroid, count and spacing of the last touches; a change in count rebases them
        /// so that adding or lifting a finger causes no jump.
        /// </summary>
        private Vector3 previousTouchPosition;
        private int previousTouchCount;
        private float previousDistance;
        private Vector3 cameraPosition;
        /// <summary>
        /// Velocity of the real transform as it chases cameraPosition.
        /// </summary>
        private Vector3 actualVelocity;
        /// <summary>
        /// Planes hit by the last wall test; inertial motion into them is cancelled in the next
        /// Update.
        /// </summary>
        private Plane[] penetratingPlanes;

        private float targetOrthographicSize;
        /// <summary>
        /// Rate of change of Camera.main.orthographicSize in its spring toward
        /// targetOrthographicSize.
        /// </summary>
        private float orthographicSizeVelocity;
        /// <summary>
        /// Pinch spacing in pixels; below it, finger distance does not drive zoom.
        /// </summary>
        private float minPrimalZoomDistanceThreashold = 32;

        private IsometricMap isomtricMap;

        private MapCamera mapCamera;

        public int NumGridsX
        {
            get { return isomtricMap.NumGridsX; }
        }

        public int NumGridsY
        {
            get { return isomtricMap.NumGridsY; }
        }


        /// <summary>
        /// Finds the size at which the map's diagonal spans 75% of the view width, since view width
        /// is 2·size·aspect. With a diagonal width of 30 and aspect 2 it gives 0.5·30/2/0.75 = 10,
        /// a view 40 wide.
        /// </summary>
        private float ComputeMaxOrthographicSize()
        {
            const float Ratio = 0.125f;

    	    // In debug builds an empty map returns the minimum instead of a zero-width result.
    	    if (Debug.isDebugBuild)
    	    {
                if (isomtricMap.NumGridsX == 0 || isomtricMap.NumGridsY == 0)
                {
                    DebugUtility.LogError("map is not initialized.");
                    return MinOrthographicSize;
                }
    	    }

            // The map diagonal in grid units is swapped into world axes (grid X along world Z,
            // grid Y along world X) and rotated into camera space; only its horizontal component
            // is used.
            var shift = new Vector2(isomtricMap.NumGridsX, 0) - new Vector2(0, isomtricMap.NumGridsY);
            var worldShift = Camera.main.worldToCameraMatrix.MultiplyVector(new Vector3(shift.y, 0, shift.x));

            return 0.5f*worldShift.x/VirtualScreenAspect/(1.0f - 2.0f*Ratio);
        }

        /// <summary>
        /// Recomputed on every read from the map size and the current camera matrix.
        /// </summary>
        private float MaxOrthographicSize
        {
            get { return ComputeMaxOrthographicSize(); }
        }

        private float MinOrthographicSize
        {
            get { return mapCamera.MinOrthographicSize; }
        }

        private float VirtualScreenAspect
        {
            get { return mapCamera.VirtualScreenAspect; }
        }

        private float VirtualScreenWidth
        {
            get { return Screen.height*VirtualScreenAspect; }
        }

        public float ZoomDistanceThreashold
        {
            get { return minPrimalZoomDistanceThreashold; }
            set { minPrimalZoomDistanceThreashold = value; }
        }

        private Vector2 ScreenCenter
        {
            get { return new Vector2(Screen.width, Screen.height)*0.5f; }
        }

        /// <summary>
        /// Sets the rotation to pitch 30 and yaw 225, and seeds previousCameraPosition with the
        /// start position so the first Update sees zero velocity. An empty plane array means
        /// nothing is cancelled at first.
        /// </summary>
        public void Start(MapCamera mapCamera, Vector3 position, float orthographicSize)
        {
            this.mapCamera = mapCamera;

            Camera.main.transform.localRotation = Quaternion.Euler(30, 225, 0);

            previousCameraPosition = position;
            previousDt = Time.deltaTime;
            previousTouchCount = 0;
            penetratingPlanes = new Plane[0];

            cameraPosition = position;
            actualVelocity = Vector3.zero;
            targetOrthographicSize = orthographicSize;
            orthographicSizeVelocity = 0;
        }

        /// <summary>
        /// Shifts the plane inward by the collider's extent toward it, then measures Position; a
        /// negative distance is the overlap, returned along the normal as a push. Because Plane is
        /// a struct copy, the caller's plane is unchanged. For a hull whose minimum z is -3 against
        /// the forward plane with no margin, dot is 3, the distance becomes -3 and the result is
        /// (0,0,3).
        /// </summary>
        private Vector3 ComputePenetration(IWallCollider collider, Plane plane)
        {
            var dot = collider.GetSupportPoint(-plane.normal).Dot;
            plane.distance -= dot;
            var distanceToPoint = plane.GetDistanceToPoint(collider.Position);
            return -Mathf.Min(0, distanceToPoint)*plane.normal;
        }

        /// <summary>
        /// Relative tolerance scaled by the larger value and floored at 1, so small values compare
        /// absolutely; x=100, y=100.5 and epsilon=0.01 give 0.5 &lt;= 1, which is true.
        /// </summary>
        private static bool Approximately(float x, float y, float epsilon)
        {
            return Mathf.Abs(x - y) <= epsilon*Mathf.Max(Mathf.Max(x, y), 1);
        }

        private Vector3 ComputePenetration(IWallCollider collider, out Plane[] intersectPlanes)
        {
            // Adding the support values for opposite directions gives the collider's width along
            // world Z: for a hull spanning z 2 to 14 it is 14 + (-2) = 12.
            var dot = Mathf.Abs(collider.GetSupportPoint(Vector3.forward).Dot
                                + collider.GetSupportPoint(Vector3.back).Dot);
            // Half of any excess over the map size widens both walls equally, so a view wider than
            // the map stays centred instead of being pushed by both sides; a width of 12 against
            // NumGridsX 10 gives a margin of 1.
            var xMargin = 0.5f*Mathf.Max(0, dot - isomtricMap.NumGridsX);

            var dot2 = Mathf.Abs(collider.GetSupportPoint(Vector3.right).Dot
                                 + collider.GetSupportPoint(Vector3.left).Dot);
            var yMargin = 0.5f*Mathf.Max(0, dot2 - isomtricMap.NumGridsY);

            // These walls bound world Z to [-xMargin, NumGridsX + xMargin] and world X to
            // [-yMargin, NumGridsY + yMargin], with normals pointing inward.
            var planes = new[]
                             {
                                 new Plane(Vector3.forward, 0 + xMargin),
                                 new Plane(Vector3.back, isomtricMap.NumGridsX + xMargin),
                                 new Plane(Vector3.right, 0 + yMargin),
                                 new Plane(Vector3.left, isomtricMap.NumGridsY + yMargin),
                             };

            var penetration = Vector3.zero;
            var intersectPlaneList = new List<Plane>();

            foreach (var plane in planes)
            {
                var p = ComputePenetration(collider, plane);

                // Only planes that are actually overlapped contribute and are reported; pushes
                // from opposite walls simply add.
                if (p.sqrMagnitude > 0)
                {
                    penetration += p;
                    intersectPlaneList.Add(plane);
                }
            }

            intersectPlanes = intersectPlaneList.ToArray();

            if (Debug.isDebugBuild)
            {
                collider.DebugDraw(penetration, intersectPlanes);
            }

            return penetration;
        }

        private ConvexHull ComputeConvexHullFromScreenAABB(
            Vector3 cameraPosition,
            Vector2 center,
            Vector2 extent)
        {
            // Screen corners of the rectangle in winding order, so DebugDraw's closed loop traces
            // its edges.
            var screenPoints = new[]
                                   {
                                       new Vector2(center.x - extent.x, center.y - extent.y),
                                       new Vector2(center.x + extent.x, center.y - extent.y),
                                       new Vector2(center.x + extent.x, center.y + extent.y),
                                       new Vector2(center.x - extent.x, center.y + extent.y),
                                   };

            return ComputeConvexHullFromScreenPoints(cameraPosition, center, screenPoints);
        }

        /// <summary>
        /// Projects screen points onto the ground as seen from cameraPosition rather than from the
        /// transform. dp shifts each ray origin by the gap between the two, and every point reuses
        /// the screen-centre ray's direction, which relies on an orthographic camera's parallel
        /// rays.
        /// </summary>
        private ConvexHull ComputeConvexHullFromScreenPoints(
            Vector3 cameraPosition,
            Vector2 center,
            Vector2[] screenPoints)
        {
            var hull = new List<Vector3>();
            var ray = Camera.main.ScreenPointToRay(ScreenCenter);
            var dp = cameraPosition - ray.origin;

            foreach (var p in screenPoints)
            {
                ray.origin = Camera.main.ScreenToWorldPoint(p) + dp;
                hull.Add(Utility.IntersectionZXPlane(ray));
            }

            // Position stays zero because the vertices are already in world coordinates.
            return new ConvexHull(hull.ToArray()) {Position = Vector3.zero};
        }

        /// <summary>
        /// Approximates the map's footprint by its two diagonal corners as they appear at maximum
        /// zoom-out, centred on center in screen space, then projects them back at the current size
        /// and position.
        /// </summary>
        private ConvexHull ComputeConvexHull(
            Vector3 cameraPosition,
            Vector2 center)
        {
            const float Ratio = 0.0f;

            var width = 0 + Ratio;
            var width2 = isomtricMap.NumGridsX - Ratio;
            var height = 0 + Ratio;
            var height2 = isomtricMap.NumGridsY - Ratio;

            var worldPoints = new[] 
            {
                new Vector2(width, height),
                new Vector2(width2, height2)
            };

            // WorldToScreenPoint reads the camera's size, so the size is swapped to the maximum
            // here and restored before the back-projection, which needs the current size.
            var orthographicSize = Camera.main.orthographicSize;
            Camera.main.orthographicSize = MaxOrthographicSize;

            var screenPoints = new List<Vector2>();
            foreach (var p in worldPoints)
            {
                // Grid (x, y) maps to world (y, 0, x), the same mapping ComputeMaxOrthographicSize
                // uses.
                var screenPoint = Camera.main.WorldToScreenPoint(new Vector3(p.y, 0, p.x));
                screenPoints.Add(screenPoint);
            }
            var mean = screenPoints.Aggregate((v0, v1) => v0 + v1)/screenPoints.Count;
            // Shifts the corners so their midpoint lands on center.
            var offsetToCenter = center - mean;
            screenPoints = screenPoints.ConvertAll(v => v + offsetToCenter);

            Camera.main.orthographicSize = orthographicSize;

            return ComputeConvexHullFromScreenPoints(cameraPosition, center, screenPoints.ToArray());
        }

        private Circle ComputeCircle(
            Vector3 cameraPosition,
            float centerY,
            float screenXRadius)
        {
            // Converts a pixel radius to world units by comparing half the screen width with half
            // the view width; 100 px on a 1000 px screen with size 5 and aspect 2 gives 100/500·10
            // = 2.
            var swidth = Screen.width*0.5f;
            var width = Camera.main.orthographicSize*VirtualScreenAspect;
            var radius = screenXRadius/swidth*width;
            var circle = new Circle(radius);

            var center = Camera.main.ScreenToWorldPoint(ScreenCenter);

            // Ground point under (screen-centre x, centerY), moved so it is seen from
            // cameraPosition rather than from the current camera.
            var ray = Camera.main.ScreenPointToRay(new Vector2(ScreenCenter.x, centerY));
            ray.origin += cameraPosition - center;
            circle.Position = Utility.IntersectionZXPlane(ray);

            return circle;
        }

        private Vector3 ComputeCenter(Touch[] touches)
        {
            // With no touches this returns zero, which Update stores as the reference when all
            // fingers lift.
            if (touches.Length == 0)
            {
                return Vector3.zero;
            }

            return touches.Aggregate(Vector3.zero, (v, touch) => v + touch.position)/touches.Length;
        }

        private float ComputeDistance(Touch[] touches)
        {
            // Only the first two touches set the pinch spacing; fewer than two give 0, which is
            // below any positive threshold.
            if (touches.Length < 2)
            {
                return 0;
            }

            return Vector3.Distance(touches[0].position, touches[1].position);
        }

        private bool TouchesContains(Touch[] touches, TouchPhase phase)
        {
            return Array.Find(touches, touch => touch.phase == phase) != null;
        }

        static private float getDefaultDeltaOrthographicSize(float wheel)
        {
            // A positive wheel value shrinks the size, which zooms in; a wheel of 0.1 gives -0.5.
            return -5 * wheel;
        }

        public void Update(MapCamera mapCamera, Touch[] touches, Vector2 zoomCenter, float deltaOrthographicSize)
        {
            this.mapCamera = mapCamera;

            // touch began, moved, ended
            if (previousTouchCount != touches.Length)
            {
                // Rebases on any change in count so the next drag delta and pinch ratio are
                // measured from the new set of fingers.
                previousTouchPosition = ComputeCenter(touches);
                previousTouchCount = touches.Length;
                previousDistance = ComputeDistance(touches);
            }

            var dt = Time.deltaTime;
            // Last frame's displacement serves as the velocity.
            var velocity = cameraPosition - previousCameraPosition;
            previousCameraPosition = cameraPosition;

            const float friction = 0.001f;
            // Decay that does not depend on frame rate: after one second only 0.1% of the speed
            // remains.
            velocity *= Mathf.Pow(friction, dt);

            foreach (var plane in penetratingPlanes)
            {
		        // Removes motion along wall normals hit last frame, so inertia does not keep
		        // driving into a wall.
		        velocity -= Vector3.Project(velocity, plane.normal);
            }

            // velocity was covered over previousDt, so it is rescaled to this frame's dt; a
            // displacement of 2 over 0.02 s becomes 1 at dt 0.01.
            cameraPosition += velocity*dt/previousDt;
            previousDt = dt;

            // Zoom factor from the external delta; a size of 10 with delta -2 gives 0.8.
            var ratio = (targetOrthographicSize + deltaOrthographicSize)/targetOrthographicSize;

            var anyActive = Array.Find(touches, touch => touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) != null;
            if (anyActive)
            {
                var center = ComputeCenter(touches);
                var currentPosition = Utility.IntersectionZXPlane(Camera.main.ScreenPointToRay(center));
                var previousPosition = Utility.IntersectionZXPlane(Camera.main.ScreenPointToRay(previousTouchPosition));
                // Keeps the ground point under the fingers fixed. previousCameraPosition already
                // holds the position before the inertia step, so inertia is discarded while
                // touching.
                cameraPosition = previousCameraPosition - (currentPosition - previousPosition);

		        //// update camera orthographic size.
                var distance = ComputeDistance(touches);

                // A pinch replaces the external zoom only when both spacings exceed the threshold;
                // spreading from 100 to 200 px gives a ratio of 0.5, halving the size, and the
                // zoom centres on the fingers.
                if (previousDistance > minPrimalZoomDistanceThreashold && distance > minPrimalZoomDistanceThreashold)
                {
                    ratio = previousDistance/distance;
                    zoomCenter = center;
                }

		        previousDistance = distance;
                    previousTouchPosition = center;

            }

            targetOrthographicSize *= ratio;
            targetOrthographicSize = Mathf.Clamp(targetOrthographicSize, MinOrthographicSize, MaxOrthographicSize);

		    var prevOrthogonalSize = Camera.main.orthographicSize;
		    // Spring: the size error accelerates the size with gain 1000, and the velocity is
		    // damped by a factor of 1e-20 per second of frame time.
		    orthographicSizeVelocity += (targetOrthographicSize - Camera.main.orthographicSize)*1000*dt;
            orthographicSizeVelocity *= Mathf.Pow(0.00000000000000000001f, dt);
            Camera.main.orthographicSize += orthographicSizeVelocity*dt;

            //// zoom at the center of mouse
            var p0 = Camera.main.ScreenToWorldPoint(ScreenCenter);
            var p1 = Camera.main.ScreenToWorldPoint(zoomCenter);
            var diff = p1 - p0;

            // Keeps the world point under zoomCenter fixed. diff is measured at the new size, so
            // going from size 10 to 5 gives a factor of 1 and shifts by diff, which is half the
            // old offset in world units.
            var offset = (prevOrthogonalSize/Camera.main.orthographicSize - 1.0f)*diff;
            cameraPosition += offset;
            // Applied to previousCameraPosition so the shift is not read as velocity next frame,
            // and to the transform so the spring does not chase it.
            previousCameraPosition += offset;
            Camera.main.transform.position += offset;

            //// wall collision
            var y = mapCamera.ComputeCenterOfVisibleAreaY() - 0.5f*mapCamera.WallHeightInScreenSpace;
            var center2 = new Vector2(0.5f*Screen.width, y);
            var polyWall = ComputeConvexHull(cameraPosition, center2);
            var penetration = ComputePenetration(polyWall, out penetratingPlanes);
            // Only 60% of the overlap is corrected per frame, easing the view back inside over
            // several frames.
            cameraPosition += penetration*0.6f;

            // The real transform follows cameraPosition with a spring of gain 1500 and the same
            // heavy damping.
            actualVelocity += (cameraPosition - Camera.main.transform.position)*1500*dt;
            actualVelocity *= Mathf.Pow(0.00000000000000000001f, dt);
            Camera.main.transform.position += actualVelocity*dt;
        }
    }
}
