// Stand-in for the Space Graphics Toolkit renderer parts the scripts colour: they keep the colours
// they are given; nothing is drawn.
using UnityEngine;

public class SgtAtmosphereDepth : MonoBehaviour
{
	public Color HorizonColor;
	public Color InnerColor;
	public Color OuterColor;

	public void UpdateTextures() { }
}

public class SgtAtmosphere : MonoBehaviour
{
	public void UpdateOuters() { }
}

public class SgtProminence : MonoBehaviour
{
	public Color Color;

	public void UpdateMaterial() { }
}
