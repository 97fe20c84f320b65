/*
 * Keeps itself in a static instance and moves the ball forward and sideways each frame, with two
 * coroutines sharing currentSpeed and active. The speed rises in two phases: a steady climb to
 * maxSpeed, then score-gated steps toward maxSpeed2. Diamond hits and direction changes here leave
 * the score untouched; the score is only read to gate the second phase.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BallMovementDG : MonoBehaviour
{
    public static BallMovementDG instance;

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

	private void Awake()
	{
        // Whichever object wakes last becomes the instance others reach.
        instance = this;
	}


	void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        StartCoroutine(MovementRoutine());
        StartCoroutine(SpeedIncreaseRoutine());
        currentSpeed = startSpeed;
    }

	private IEnumerator SpeedIncreaseRoutine()
	{
        while (true)
        {
            // WaitForSeconds resumes at most once per frame, so the effective tick rate is bounded
            // by the frame rate.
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
            // This is set before the active check, so a fallen ball stops being simulated even
            // when inactive.
            rigidbody.isKinematic = transform.position.y < HeightToStopMovement;
            if (!active) continue;
            CheckDiamondCollision();
            // The result is velocity times speedMult times deltaTime, in local space; dirMult only
            // flips the x part.
            var dir = Vector3.Lerp(Vector3.zero, new Vector3(currentSpeed * dirMult, 0, currentSpeed) * speedMult, Time.deltaTime);
            transform.Translate(dir);
        }
	}

    public void CheckDiamondCollision()
    {
        var colls = Physics.OverlapSphere(transform.position, crashDiamondRadius);
        foreach (var c in colls)
        {
            // The collider's parent must hold a FracturedObject somewhere below it, and no score
            // is added here.
            if(c && c.name.Contains("Diamond") && c.gameObject && c.gameObject.transform.parent && c.gameObject.transform.parent.GetComponentInChildren<FracturedObject>())
            {
                c.gameObject.transform.parent.GetComponentInChildren<FracturedObject>().Explode(transform.position, explosionForce);
            }
        }
    }

    public void ChangeDirection()
    {
        // A positive dirMult afterwards plays LeftClickSound.
        dirMult *= -1;
        AudioSource.PlayClipAtPoint(dirMult > 0 ? LeftClickSound : RightClickSound, Camera.main.transform.position);
    }


}
