/*
 * Polls Input.deviceOrientation each frame and raises the static OnOrientationChange with each new
 * value; Start records the first value, so no event fires for it.
 */
using System;
using UnityEngine;

namespace SectorScene
{
	/// <summary>Raises OnOrientationChange when the device is turned.</summary>
	public class DeviceChange : MonoBehaviour
	{
		public static event Action<DeviceOrientation> OnOrientationChange;
		private DeviceOrientation orientation;

		void Start()
		{
			orientation = Input.deviceOrientation;
		}

		void Update()
		{
			if (Input.deviceOrientation != orientation)
			{
				orientation = Input.deviceOrientation;
				OnOrientationChange?.Invoke(orientation);
			}
		}
	}
}
