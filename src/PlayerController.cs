/*
 * Drives the chosen pony from keyboard input: W moves it along its local back direction, Left
 * Shift raises speed and switches to the run animation, A and D turn it, and Space jumps while it
 * touches ground. LateUpdate keeps x and z within ±_Bounds after movement. Collisions end a jump
 * on Ground. A Spike hit resets GameManager's static state and loads scene 2. Touching a Coin
 * raises the shared score and destroys the coin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : ValueVariables
{
	private Animator Animator;
	private Rigidbody Rigidbody;
	private AudioSource AudioSourceComp;

	public AudioClip CoinCollect;

	private void Start()
	{
		Animator = GetComponent<Animator>();
		Rigidbody = GetComponent<Rigidbody>();
		AudioSourceComp = GetComponent<AudioSource>();
	}

    // Functions:
    private void Update()
	{
		if(Input.GetKey(KeyCode.W))
		{
			transform.Translate(Vector3.back * _PlayerWalkSpeed * Time.deltaTime);
			
			Animator.SetTrigger("StartWalk");

			// A run only starts on the ground; holding Shift in the air leaves the speed
			// unchanged, so a jump keeps its walking or running pace.
			if(Input.GetKey(KeyCode.LeftShift) && _InAir == false)
			{
				Animator.ResetTrigger("StartWalk");
				Animator.SetTrigger("StartRun");
				_PlayerWalkSpeed = 50f;
			}
			else if(!Input.GetKey(KeyCode.LeftShift))
			{
				Animator.ResetTrigger("StartRun");
				Animator.SetTrigger("EndRun");
				// Releasing Shift while holding W drops back to walking speed.
				_PlayerWalkSpeed = 12.2f;
			}
		}
		else if(!Input.GetKey(KeyCode.W))
		{
			// Both branches set EndRun, so letting go of W ends both the run and walk animations.
			if(Input.GetKey(KeyCode.LeftShift))
			{
				Animator.SetTrigger("EndRun");
			}
			else if(!Input.GetKey(KeyCode.LeftShift))
			{
				Animator.SetTrigger("EndRun");
			}

			Animator.ResetTrigger("StartWalk");
			Animator.SetTrigger("EndWalk");
		}

		if(Input.GetKey(KeyCode.A))
		{
			transform.Rotate(Vector3.down * _PlayerWalkTurnSpeed * Time.deltaTime);
		}
		else if(Input.GetKey(KeyCode.D))
		{
            transform.Rotate(Vector3.up * _PlayerWalkTurnSpeed * Time.deltaTime);
		}
	}

    /// <summary>
    /// Runs after Update, so this frame's movement is already applied before clamping; with _Bounds
    /// at 95, an x of 96.3 is snapped to 95.
    /// </summary>
    private void LateUpdate()
    {
        // X Movement bounds
        if (transform.position.x < -_Bounds)
        {
            transform.position = new Vector3(-_Bounds, transform.position.y, transform.position.z);
        }
        else if (transform.position.x > _Bounds)
        {
            transform.position = new Vector3(_Bounds, transform.position.y, transform.position.z);
        }
        // Z Movement bounds
        if (transform.position.z < -_Bounds)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, -_Bounds);
        }
        else if (transform.position.z > _Bounds)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, _Bounds);
        }
    }

    private void OnCollisionStay(Collision collision)
	{
		// Checked on every physics step during contact, so the jump fires as soon as Space is held
		// while on the ground.
		if(Input.GetKey(KeyCode.Space))
		{
			if(collision.collider.CompareTag("Ground"))
			{
				Rigidbody.AddForce(Vector3.up * _JumpStrength, ForceMode.Impulse);
				Animator.SetTrigger("StartJump");
				_InAir = true;
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.CompareTag("Ground"))
		{
			Animator.ResetTrigger("StartJump");
			Animator.SetTrigger("EndJump");
			_InAir = false;
		}
		else if(collision.collider.CompareTag("Spike"))
		{
			// Static state is cleared before loading, so a GameManager in scene 2 takes the
			// non-playing branch with a score of 0.
			GameManager._GameStarted = false;
			GameManager._Score = 0;
			SceneManager.LoadScene(2);
		}
		else if(collision.collider.CompareTag("Coin"))
		{
            // Destroying the coin here also cancels its pending self-destruct Invoke.
            GameManager._Score = GameManager._Score + 1;
			AudioSourceComp.PlayOneShot(CoinCollect);
            Destroy(collision.gameObject);
        }
	}
}
