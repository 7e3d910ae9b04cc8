/*
 * Rotates a UI element around Vector3.back at _SpinSpeed degrees per second, using the
 * RectTransform cached in Start.
 */
using UnityEngine;

public class SunBurstSpin : MonoBehaviour
{
	// Variables
    public float _SpinSpeed;

    private RectTransform RectTransform;

    // Functions:
    private void Start()
	{
		RectTransform = GetComponent<RectTransform>();
	}
	
    private void Update()
    {
        RectTransform.Rotate(Vector3.back * _SpinSpeed * Time.deltaTime);
    }
}
