using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// Holds the view on a target, ignoring touches, for TargetingTime seconds, then hands back to
	/// the normal camera. A time of 0 or less holds until told otherwise.
	/// </summary>
	class TargetingCamera: ICamera
	{
		float targetingTime;
		float timer;

		public float TargetingTime
		{
			get{ return targetingTime; }
			set{ targetingTime = value; }
		}

		public void Start(MapCamera mapCamera, Vector3 position, float orthographicSize)
		{
			timer = 0.0f;
		}

		public void Update(MapCamera mapCamera, Touch[] touches, Vector2 zoomCenter, float deltaOrthographicSize)
		{
			if(targetingTime <= 0.0f){
				return;
			}
			timer += Time.deltaTime;
			if(timer >= targetingTime){
				mapCamera.ReturnToNormalCamera();
			}
		}
	}
}
