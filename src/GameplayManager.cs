/*
 * Holds the score and runs each round. StartGame resets the ball and path and starts a polling
 * coroutine, which calls GameOver once the ball sinks below MinBallYPos. GameOver deactivates the
 * ball and path, notifies the UI and plays a sound.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GameplayManager : MonoBehaviour
{
    public static GameplayManager instance;

    public float MinBallYPos = 19.5f;

    public BallMovement ballMovement;
    public Vector3 dropBallFrom;

    public AudioClip GameOverSound;

    public int CurrentScore;

	private void Awake()
	{
        instance = this;
	}

    void Start()
    {
        
    }

    public void StartGame()
    {
        CurrentScore = 0;
        StartCoroutine(CheckGameOverRoutine());
        ballMovement.active = true;
        PathGenerator.instance.active = true;
        ballMovement.extraSpeedIncreaseCount = 0;
        ballMovement.GetComponent<Rigidbody>().velocity = Vector3.zero;
        if (ballMovement.transform.position.y < MinBallYPos)
        {
            // Only a ball that has fallen below MinBallYPos is moved, to the first block plus
            // dropBallFrom.
            ballMovement.transform.position = PathGenerator.instance.BlockObjects.First.Value.transform.position + dropBallFrom;
        }
        ballMovement.currentSpeed = ballMovement.startSpeed;
        // Aims the ball at the second block: with the first at x 0 and the second at x 2, this
        // gives -Sign(-2) = 1. It needs at least two blocks.
        ballMovement.dirMult = -Mathf.Sign((PathGenerator.instance.BlockObjects.First.Value.transform.position -
            PathGenerator.instance.BlockObjects.First.Next.Value.transform.position).x);

    }

	private IEnumerator CheckGameOverRoutine()
	{
        while (true)
        {
            // The ball height is checked every 0.06 seconds rather than every frame.
            yield return new WaitForSeconds(0.06f);
            if (ballMovement.transform.position.y < MinBallYPos)
            {
                GameOver();
                // Breaking ends this routine, and the next StartGame starts a new one.
                break;
            }
        }
	}

    public void GameOver()
    {
        ballMovement.active = false;
        PathGenerator.instance.active = false;
        UIManager.instance.GameOver();
        AudioSource.PlayClipAtPoint(GameOverSound, Camera.main.transform.position);
    }


}
