namespace SectorScene
{
	/// <summary>
	/// One object of a sector as the catalogue lists it. x, y and z lie within the sector (0 to 10),
	/// distance is in light years from the Sun and radius in Sun radii.
	/// </summary>
	public class StarInfo
	{
		public string starID;
		public string starName;
		public string objectType;
		public string starType;
		public string systemType;
		public float x;
		public float y;
		public float z;
		public float distance;
		public float radius;
	}
}
