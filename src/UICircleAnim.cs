/*
 * Spins the object every frame by speedX, speedY and speedZ degrees per second around its local
 * axes.
 */
using UnityEngine;

public class UICircleAnim : MonoBehaviour
{
	public float speedX = 100;

	public float speedY = 70;

	public float speedZ = 30;

	void LateUpdate ()
	{
		transform.localRotation *= Quaternion.Euler (
		speedX * Time.deltaTime, 
		speedY * Time.deltaTime, 
		speedZ * Time.deltaTime);
	}
}
