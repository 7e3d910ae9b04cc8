/*
 * Removes a coin 4.7 seconds after it collides with a Ground-tagged collider, using Invoke with
 * the delay held in _DeletionSpeed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class Coin : MonoBehaviour
{
    // Variables:
    private float _DeletionSpeed = 4.7f; 


    private void OnCollisionEnter(Collision collision)
    {
        // Function(s):
        if (collision.collider.CompareTag("Ground"))
        {
            Invoke("DeleteCoin", _DeletionSpeed);
        }   
    }

    // Method(s):
    private void DeleteCoin()
    {
        Destroy(gameObject);
    }
}
