/*
 * Moves the ball forward and sideways each frame, flips the sideways direction on ChangeDirection,
 * and speeds the ball up over time. Start launches two coroutines that share currentSpeed and
 * active. SpeedIncreaseRoutine raises the speed, and MovementRoutine reads it to move the ball and
 * shatter nearby diamonds. Both diamond hits and direction changes add to GameplayManager's score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BallMovement : MonoBehaviour
{
    public float startSpeed = 1f;
    public float maxSpeed = 3f;
    public float maxSpeed2 = 4f;
    public float speedIncreaseFactor = 0.0007f;
    public float speedIncreaseFactor2 = 0.11f;

    public float currentSpeed;
    public float dirMult = 1;

    public float speedMult = 25;

    public float HeightToStopMovement = -150;

    public float crashDiamondRadius = 1.3f;
    public float explosionForce = 10;

    private Rigidbody rigidbody;

    public bool active = true;

    public AudioClip LeftClickSound;
    public AudioClip RightClickSound;

    public int extraSpeedIncreaseCount;
    public int extraSpeedIncreasePointLimit = 50;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        StartCoroutine(MovementRoutine());
        StartCoroutine(SpeedIncreaseRoutine());
        currentSpeed = startSpeed;
    }

	/// <summary>
	/// Below maxSpeed the speed rises by 0.0007 per tick, at most one tick per frame, so going from
	/// 1 to 3 takes about 2858 ticks. From then on each 0.11 step needs the score to be above
	/// extraSpeedIncreaseCount times 50: first above 0, then above 50, then above 100, until
	/// maxSpeed2 is reached.
	/// </summary>
	private IEnumerator SpeedIncreaseRoutine()
	{
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            if (!active) continue;
            if (currentSpeed < maxSpeed)
            {
                currentSpeed += speedIncreaseFactor;
            }
            else if (currentSpeed < maxSpeed2 && GameplayManager.instance.CurrentScore > extraSpeedIncreaseCount * extraSpeedIncreasePointLimit)
            {
                currentSpeed += speedIncreaseFactor2;
                extraSpeedIncreaseCount++;
            }
        }
	}

	private IEnumerator MovementRoutine()
	{
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // This runs before the active check, so a ball that has fallen below the height stops
            // being simulated even while inactive.
            rigidbody.isKinematic = transform.position.y < HeightToStopMovement;
            if (!active) continue;
            CheckDiamondCollision();
            // A Lerp from zero with t = deltaTime gives the scaled velocity times the frame time.
            // At speed 1 that is (±25, 0, 25) times deltaTime.
            var dir = Vector3.Lerp(Vector3.zero, new Vector3(currentSpeed * dirMult, 0, currentSpeed) * speedMult, Time.deltaTime);
            transform.Translate(dir);
        }
	}

    public void CheckDiamondCollision()
    {
        var colls = Physics.OverlapSphere(transform.position, crashDiamondRadius);
        foreach (var c in colls)
        {
            // Only colliders whose name contains Diamond and whose parent holds a FracturedObject
            // are shattered. The explosion is centred on the ball.
            if(c && c.name.Contains("Diamond") && c.gameObject && c.gameObject.transform.parent && c.gameObject.transform.parent.GetComponentInChildren<FracturedObject>())
            {
                c.gameObject.transform.parent.GetComponentInChildren<FracturedObject>().Explode(transform.position, explosionForce);
                GameplayManager.instance.CurrentScore += 2;
            }
        }
    }

    public void ChangeDirection()
    {
        GameplayManager.instance.CurrentScore++;
        // The sign of the sideways step flips, and that sign picks the click sound.
        dirMult *= -1;
        AudioSource.PlayClipAtPoint(dirMult > 0 ? LeftClickSound : RightClickSound, Camera.main.transform.position);
    }


}
