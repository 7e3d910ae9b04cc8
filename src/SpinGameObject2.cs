/*
 * Spins its object about the world up axis at _SpinSpeed degrees per second, regardless of its
 * tilt.
 */
using UnityEngine;

public class SpinGameObject2 : MonoBehaviour
{
	// Variables:
    public float _SpinSpeed;

    // Functions:
    private void Update()
    {
        transform.Rotate(Vector3.up * _SpinSpeed * Time.deltaTime, Space.World);
    }
}
