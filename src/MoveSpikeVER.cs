/*
 * Moves a spike along world z at _SpikeSpeed per second and destroys it once z reaches ±_Bounds;
 * moving before the check keeps spikes spawned exactly at an edge alive.
 */
using UnityEngine;

public class MoveSpikeVER : ValueVariables2
{
    private void Update()
    {
        transform.Translate(Vector3.forward * _SpikeSpeed * Time.deltaTime, Space.World);

        if(transform.position.z <= -_Bounds)
        {
            Destroy(gameObject);
        }
        else if(transform.position.z >= _Bounds)
        {
            Destroy(gameObject);
        }
    }
}
