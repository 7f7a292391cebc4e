/*
 * Counts Seconds down by each frame's time and destroys its GameObject once the count reaches
 * zero.
 */
using UnityEngine;

[AddComponentMenu("Space Graphics Toolkit/SGT Auto Destroy")]
public class SgtAutoDestroy : MonoBehaviour
{	
	[Tooltip("The remaining time until this GameObject is destroyed")]
	public float Seconds = 1.0f;

	protected virtual void Update()
	{
		Seconds -= Time.deltaTime;

		if (Seconds <= 0.0f)
		{
			Destroy(gameObject);
		}
	}
}
