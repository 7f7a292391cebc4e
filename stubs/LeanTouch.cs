// Stand-in for the Lean Touch asset: the finger events (raised by the host), the finger, and the two
// camera controllers the scripts build on.
using System;
using UnityEngine;

namespace Lean.Touch
{
	public static class LeanTouch
	{
		public static Action<LeanFinger> OnFingerDown;
		public static Action<LeanFinger> OnFingerUp;
		public static Action<LeanFinger> OnFingerSwipe;
	}

	public class LeanFinger
	{
		public bool StartedOverGui;
		public bool IsOverGui;
		public bool Set;
		public float Age;
		public bool Swipe;
		public Ray ray;

		public Ray GetRay()
		{
			return ray;
		}
	}

	public class LeanCameraDollySmooth : MonoBehaviour
	{
		public float Distance = 10;
		public float DistanceMin = 1;
		public float DistanceMax = 100;

		protected virtual void OnEnable() { }

		protected virtual void Update()
		{
			Distance = Math.Clamp(Distance, DistanceMin, DistanceMax);
		}
	}

	public class LeanPitchYawSmooth : MonoBehaviour
	{
		public float Pitch;
		public float Yaw;
	}
}
