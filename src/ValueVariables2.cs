/*
 * Per-spike speed, set by GameManager before instantiating, plus the ±98 z limit.
 */
using UnityEngine;

public class ValueVariables2 : MonoBehaviour
{
    public float _SpikeSpeed;
    public float _Bounds = 98f;
}
