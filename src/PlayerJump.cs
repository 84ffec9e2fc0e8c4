/*
 * Moves the object vertically along a parabola during a jump, leaving x and z to other code, and
 * triggers matching sound and animation. Jump sets the start and peak times; Update recomputes the
 * height every frame and lands the object at y 0 once the arc comes back down. OnDisable and
 * OnEnable shift both times by the time spent disabled, so a paused jump resumes where it stopped.
 */
using UnityEngine;

public class PlayerJump : MonoBehaviour
{
    [SerializeField]
    private Animator playerModelAnim;

    private bool jump;
    private float jumpStartTime;
    private float jumpMidTime;
    private float disableTime;
    public float jumpAmplitude = 4;
    private Vector3 horizontalPosition = Vector3.zero;

    void Update()
    {
        if (jump)
        {
            horizontalPosition.x = transform.position.x;
            horizontalPosition.z = transform.position.z;
            // Height is 2.25 × jumpAmplitude × ((start − mid)² − (t − mid)²), zero at the start
            // and highest at mid. Example: speed 1, short jump, amplitude 4 peaks at 2.25 × 4 ×
            // 0.25 = 2.25.
            transform.position = horizontalPosition + Mathf.Pow(1.5f, 2) * jumpAmplitude * Vector3.up * (Mathf.Pow((jumpStartTime - jumpMidTime), 2) - Mathf.Pow((Time.time - jumpMidTime), 2));

            if (Time.time > jumpMidTime)
            {
                // Landing is checked only after the peak, since y is also 0 at the very start.
                if (transform.position.y <= 0) // end jump
                {
                    jump = false;
                    transform.position = horizontalPosition;
                }
            }
        }
    }

    void OnDisable()
    {
        disableTime = Time.time;
    }

    void OnEnable()
    {
        float deltaTime = Time.time - disableTime;
        jumpStartTime += deltaTime;
        jumpMidTime += deltaTime;
    }

    public void Jump(float speed, bool shortJump)
    {
        jump = true;
        jumpStartTime = Time.time;
        // A short jump peaks after 0.5/speed s and lands after 1/speed s, a long one after 1/speed
        // and 2/speed s, matching the time to travel one or two units at that speed.
        jumpMidTime = Time.time + ((shortJump ? .5f : 1) / speed);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayJumpSound(shortJump);
		}

		if (playerModelAnim.gameObject.activeSelf)
		{
			playerModelAnim.speed = 1.5f;
			playerModelAnim.SetTrigger(shortJump ? "ShortJump" : "LongJump");
		}
	}

	public void Reset()
    {
        jump = false;
        playerModelAnim.Play("Idle");
    }
}
