/*
 * Serializable 3D position stored as three text values; GetVector turns them into a Vector3.
 */
using System;
using System.Globalization;
using UnityEngine;


	[Serializable]
	public class DC_Root3DCoords
	{
		public string x;
		public string y;
		public string z;

		/// <summary>
		/// Parses with the invariant culture, so '.' is the decimal mark, then divides each axis by
		/// value: "12.5" with value 10 gives 1.25. A parse error returns Vector3.zero.
		/// </summary>
		public Vector3 GetVector(float value)
		{
			try {
				float x = Convert.ToSingle(this.x, CultureInfo.InvariantCulture)/value;
				float y = Convert.ToSingle(this.y, CultureInfo.InvariantCulture) / value;
				float z = Convert.ToSingle(this.z, CultureInfo.InvariantCulture) / value;
				return new Vector3(x, y, z);
			} catch (Exception)
			{
				return Vector3.zero;
			}			
		}
	}
