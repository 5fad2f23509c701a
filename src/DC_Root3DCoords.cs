using System;
using UnityEngine;


	[Serializable]
	public class DC_Root3DCoords
	{
		public string x;
		public string y;
		public string z;

		public Vector3 GetVector(float value)
		{
			try {
				float x = Convert.ToSingle(this.x)/value;
				float y = Convert.ToSingle(this.y) / value;
				float z = Convert.ToSingle(this.z) / value;
				return new Vector3(x, y, z);
			} catch (Exception)
			{
				return Vector3.zero;
			}			
		}
	}
