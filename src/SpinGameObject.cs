/*
 * Spins its object about its local up axis at _SpinSpeed degrees per second.
 */
using UnityEngine;

public class SpinGameObject : MonoBehaviour
{
    public float _SpinSpeed;

    private void Update()
    {
        transform.Rotate(Vector3.up * _SpinSpeed * Time.deltaTime);
    }
}
