/*
 * Drives Camera.main over an isometric map by switching between a normal camera and a targeting
 * camera, both of which implement ICamera. ChangeCamera either snaps the camera to a pose or
 * records start and end poses, which Update then eases toward over a set time. Once a blend ends,
 * Update passes each frame's touches and zoom input to the active ICamera. After Start and after
 * every enabled Update, the clip planes and the camera's distance along its view ray are
 * recomputed from the zoom and Map.WallHeight. The header and footer aspects mark the part of the
 * screen left visible, and targeting centres a point in that part.
 */
using System;
using UnityEngine;

namespace MapSystem
{
    /// <summary>
    /// Carries a screen position and a phase; every new instance starts in TouchPhase.Began.
    /// </summary>
    public class Touch
    {
        public Vector3 position;
        public TouchPhase phase;

        public Touch(Vector3 position)
        {
            this.position = position;
            phase = TouchPhase.Began;
        }
    }

    public class MapCamera
    {
        private readonly NormalCamera normalCamera;

        private readonly TargetingCamera targetingCamera;

        /// <summary>
        /// Receives Update calls only while state is Executing, and is replaced only by
        /// ChangeCamera.
        /// </summary>
        private ICamera currentCamera;

        private bool enabled = true;

        /// <summary>
        /// Read from Camera.main when the MapCamera is constructed, so a main camera must exist by
        /// then.
        /// </summary>
        private float virtualScreenAspect = Camera.main.aspect;

        private float minOrthographicSize = 3.0f;

        /// <summary>
        /// Holds the reciprocal of the header aspect, stored by the HeaderAspect setter. It stays 0
        /// until set, which makes the header band zero pixels tall.
        /// </summary>
        private float invHeaderAspect;

        private float invFooterAspect;

        private State state;

        /// <summary>
        /// This field, timer, and the primal and target fields are written together by ChangeCamera
        /// and are read only while state is Interpolating.
        /// </summary>
        private float interpolationTime;

        private float timer;

        private Vector3 primalPosition;

        private float primalOrthographicSize;

        private Vector3 targetPosition;

        private float targetOrthographicSize;

        /// <summary>
        /// Adds the same extra depth to both the far plane and the pull-back distance in
        /// UpdateNearFar.
        /// </summary>
        private float nearFarMargin;

        /// <summary>
        /// Maps blend progress to blend weight; EaseInOutQuad starts and ends slowly and gives 1 at
        /// 1.
        /// </summary>
        private Func<float, float> tweener = EaseInOutQuad;

        public MapCamera(IsometricMap isomtricMap)
        {
            normalCamera = new NormalCamera(isomtricMap);
            targetingCamera = new TargetingCamera();
            currentCamera = normalCamera;
            state = State.Executing;
        }

        /// <summary>
        /// When false, Update returns at once, so blending, the active camera and the clip planes
        /// all stop advancing.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                }
            }
        }

        public float VirtualScreenAspect
        {
            get
            {
                return virtualScreenAspect;
            }
            set
            {
                virtualScreenAspect = value;
            }
        }

        private float VirtualScreenWidth
        {
            get
            {
                return virtualScreenAspect * Screen.height;
            }
        }

        public float MinOrthographicSize
        {
            get
            {
                return minOrthographicSize;
            }
            set
            {
                minOrthographicSize = value;
            }
        }

        /// <summary>
        /// ComputeCenterOfVisibleAreaY turns the stored reciprocal into the footer's pixel height,
        /// which is the virtual width divided by this aspect.
        /// </summary>
        public float FooterAspect
        {
            set
            {
                invFooterAspect = 1.0f / value;
            }
        }

        public float HeaderAspect
        {
            set
            {
                invHeaderAspect = 1.0f / value;
            }
        }

        /// <summary>
        /// For example, h = 1000 and aspect 0.5 give w = 500. A header aspect of 5 makes the top
        /// band 100 pixels, and a footer aspect of 2.5 makes the bottom band 200 pixels. That
        /// leaves visibility from 200 to 900, so the result is 550.
        /// </summary>
        public float ComputeCenterOfVisibleAreaY()
        {
            float h = Screen.height;
            float w = VirtualScreenAspect * h;

            float topValance = w * invHeaderAspect;
            float bottomValance = w * invFooterAspect;

            float visibleTop = h - topValance;
            float visibleBottom = bottomValance;

            return (visibleTop + visibleBottom) * 0.5f;
        }

        /// <summary>
        /// Gives the vertical pixel distance between the projections of the world origin and of the
        /// point Map.WallHeight above it, using the current pose and zoom.
        /// </summary>
        public float WallHeightInScreenSpace
        {
            get
            {
                float screenY0;
                {
                    var point0 = Camera.main.WorldToScreenPoint(Vector3.zero);
                    screenY0 = point0.y;
                }

                float screenY1;
                {
                    var point1 = Camera.main.WorldToScreenPoint(Map.WallHeight * Vector3.up);
                    screenY1 = point1.y;
                }

                return screenY1 - screenY0;
            }
        }

        public float NearFarMargin
        {
            get
            {
                return nearFarMargin;
            }
            set
            {
				nearFarMargin = value;
            }
        }

        private static Vector2 ScreenCenter
        {
            get
            {
                return new Vector2(Screen.width, Screen.height) * 0.5f;
            }
        }

        /// <summary>
        /// Takes the view-axis row of worldToCameraMatrix. Its y part is treated as inv_tan, and
        /// the length of its other two parts as tan. tan_tan = tan / inv_tan scales the
        /// orthographic size, and inv_cos scales the wall height, so the depth range covers the
        /// tilted visible area plus walls.
        /// </summary>
        private void UpdateNearFar()
        {
            var wallTop = Map.WallHeight;

            var cameraDirection = Camera.main.worldToCameraMatrix.GetRow(2);
            float inv_tan = cameraDirection.y;

            var cameraDirectionXZ = new Vector2(cameraDirection.z, cameraDirection.x);
            float tan = cameraDirectionXZ.magnitude;

            float inv_cos = 1.0f / inv_tan;
            float tan_tan = tan * inv_cos;

            // For example, margin 1, size 5, tan_tan 1, wallTop 2 and inv_cos 2 give far = 1 + 10
            // + 4 = 15. The camera then sits 1 + 5 + 4 = 10 back along the ray.
            Camera.main.farClipPlane = nearFarMargin + 2 * Camera.main.orthographicSize * tan_tan + wallTop * inv_cos;
            Camera.main.nearClipPlane = 0;

            var ray = Camera.main.ScreenPointToRay(ScreenCenter);
            Vector3 centerInWorld = Utility.IntersectionZXPlane(ray);
            // The pull-back uses the far-plane terms with the size term halved. Moving along the
            // centre ray keeps the intersection point at screen centre while resetting the
            // camera's distance.
            Camera.main.transform.localPosition = centerInWorld - (nearFarMargin + Camera.main.orthographicSize * tan_tan + wallTop * inv_cos) * ray.direction;
        }

        /// <summary>
        /// Temporarily applies the target zoom to measure the world offset between screen centre
        /// and the centre of the visible area. It then returns targetPosition shifted back by that
        /// offset.
        /// </summary>
        private Vector3 ComputeCameraPositionByTarget(Vector3 targetPosition, float targetOrthographicSize)
        {
            float currentOrthographicSize = Camera.main.orthographicSize;

            Camera.main.orthographicSize = targetOrthographicSize;
            Vector3 worldCenter = Camera.main.ScreenToWorldPoint(ScreenCenter);
            Vector3 worldTopCenter = Camera.main.ScreenToWorldPoint(new Vector2(ScreenCenter.x, ComputeCenterOfVisibleAreaY()));

            // Restored before returning, so Camera.main's zoom is unchanged and only the returned
            // position reflects the target size.
            Camera.main.orthographicSize = currentOrthographicSize;

            return targetPosition - (worldTopCenter - worldCenter);
        }

        /// <summary>
        /// Sets the targeting camera's TargetingTime before the switch, because ChangeCamera starts
        /// that camera immediately.
        /// </summary>
        public void StartTargeting(Vector3 targetPosition, float targetOrthographicSize, float targetingTime)
        {
            Vector3 newCameraPosition = ComputeCameraPositionByTarget(targetPosition, targetOrthographicSize);
            targetingCamera.TargetingTime = targetingTime;

            const float interpolationTime = 0.3f;
            ChangeCamera(targetingCamera, newCameraPosition, targetOrthographicSize, interpolationTime);
        }

        /// <summary>
        /// If the normal camera is already active and not blending, ChangeCamera ignores this call.
        /// </summary>
        public void ReturnToNormalCamera()
        {
            const float interpolationTime = 0.3f;
            ChangeCamera(normalCamera, normalCamera.CameraPosition, normalCamera.TargetOrthographicSize, interpolationTime);
        }

        /// <summary>
        /// A zero time always takes the snap branch. It also cuts short a blend already heading to
        /// the normal camera, since any remaining blend time is above 0.
        /// </summary>
        public void ReturnToNormalCameraImmediately()
        {
            const float interpolationTime = 0.0f;
            ChangeCamera(normalCamera, normalCamera.CameraPosition, normalCamera.TargetOrthographicSize, interpolationTime);
        }

        /// <summary>
        /// Every ease-in here returns 0 at 0 and 1 at 1. EaseOut mirrors an ease-in, and EaseInOut
        /// runs the ease-in on the first half and its mirror on the second half.
        /// </summary>
        private static float EaseOut(Func<float, float> easeIn, float t)
        {
            return 1.0f - easeIn(1.0f - t);
        }

        /// <summary>
        /// With EaseInQuad, t = 0.25 gives 0.5 · 0.5² = 0.125, and t = 0.75 gives 0.5 · (1 − 0.5²)
        /// + 0.5 = 0.875.
        /// </summary>
        private static float EaseInOut(Func<float, float> easeIn, float t)
        {
            if (t <= 0.5f)
            {
                return 0.5f * easeIn(2.0f * t);
            }
            else
            {
                return 0.5f * EaseOut(easeIn, 2.0f * t - 1.0f) + 0.5f;
            }
        }

        private static float Linear(float t)
        {
            return t;
        }

        private static float EaseInQuad(float t)
        {
            return t * t;
        }

        private static float EaseOutQuad(float t)
        {
            return EaseOut(EaseInQuad, t);
        }

        private static float EaseInOutQuad(float t)
        {
            return EaseInOut(EaseInQuad, t);
        }

        private static float EaseInCubic(float t)
        {
            return t * EaseInQuad(t);
        }

        private static float EaseOutCubic(float t)
        {
            return EaseOut(EaseInCubic, t);
        }

        private static float EaseInOutCubic(float t)
        {
            return EaseInOut(EaseInCubic, t);
        }

        private static float EaseInQuart(float t)
        {
            return EaseInQuad(EaseInQuad(t));
        }

        private static float EaseOutQuart(float t)
        {
            return EaseOut(EaseInQuart, t);
        }

        private static float EaseInOutQuart(float t)
        {
            return EaseInOut(EaseInQuart, t);
        }

        private static float EaseInQuint(float t)
        {
            return t * EaseInQuart(t);
        }

        private static float EaseOutQuint(float t)
        {
            return EaseOut(EaseInQuint, t);
        }

        private static float EaseInOutQuint(float t)
        {
            return EaseInOut(EaseInQuint, t);
        }

        private enum State
        {
            Interpolating,
            Executing
        }

        /// <summary>
        /// A request for the already-active camera is ignored unless a blend is running and the new
        /// time is shorter than the time left. For example, with a 0.3 s blend at timer 0.1, a 0.3
        /// s request is dropped but a 0 s request snaps.
        /// </summary>
        private void ChangeCamera(ICamera camera, Vector3 targetPosition, float targetOrthographicSize, float interpolationTime)
        {
            if (currentCamera == camera)
            {
                if (state == State.Interpolating)
                {
                    float currentInterpolationTime = this.interpolationTime - timer;
                    if (interpolationTime >= currentInterpolationTime)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            currentCamera = camera;
            // The camera being switched to is started with the destination pose, not the current
            // one.
            currentCamera.Start(this,targetPosition, targetOrthographicSize);
            if (interpolationTime <= 0)
            {
                Camera.main.transform.localPosition = targetPosition;
                Camera.main.orthographicSize = targetOrthographicSize;
                state = State.Executing;
            }
            else
            {
                state = State.Interpolating;

                this.interpolationTime = interpolationTime;
                timer = 0;
                // The start pose is read from Camera.main as it is now, so an interrupted blend
                // continues from wherever the camera has reached.
                primalPosition = Camera.main.transform.localPosition;
                primalOrthographicSize = Camera.main.orthographicSize;
                this.targetPosition = targetPosition;
                this.targetOrthographicSize = targetOrthographicSize;
            }
        }

        /// <summary>
        /// Places Camera.main first, then lets the active camera initialise from that pose, then
        /// recomputes the clip planes and pull-back for it.
        /// </summary>
        public void Start(Vector3 position, float orthographicSize)
        {
            Camera.main.transform.localPosition = position;
            Camera.main.orthographicSize = orthographicSize;
            currentCamera.Start(this, position, orthographicSize);
            UpdateNearFar();
        }

        public void Update(Touch[] touches, Vector2 zoomCenter, float deltaOrthographicSize)
        {
            if (enabled == false) return;

            switch (state)
            {
                case State.Interpolating:
                    timer += Time.deltaTime;
                    // interpolationTime is positive here, because this state is entered only when
                    // it is above 0. The clamp makes the last frame land exactly on the target.
                    float t = tweener(Mathf.Min(timer / interpolationTime, 1));

                    Camera.main.transform.localPosition = Vector3.Lerp(primalPosition, targetPosition, t);
                    Camera.main.orthographicSize = Mathf.Lerp(primalOrthographicSize, targetOrthographicSize, t);
                    // On the frame a blend ends, the active camera is not called; it first gets
                    // input on the next Update.
                    if (timer >= interpolationTime)
                    {
                        state = State.Executing;
                    }
                    break;

                case State.Executing:
                    currentCamera.Update(this, touches, zoomCenter, deltaOrthographicSize);
                    break;

                default:
                    DebugUtility.LogError("shouldn't be here.");
                    break;
            }

            // Runs in both states, so the clip planes and the pull-back follow zoom changes during
            // blends too.
            UpdateNearFar();
        }
    }
}
