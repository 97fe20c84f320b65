/*
 * Eases the camera's z toward the target's z plus distance once per frame, leaving x and y
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleCameraFolow : MonoBehaviour
{
    public Transform objectToFolow;
    public float distance;
    public float followSpeed = 10f;
    public bool active = true;

    private void Start()
    {
        StartCoroutine(FollowRoutine());
    }

    IEnumerator FollowRoutine()
    {
        while(true)
        {
            // Resuming at end of frame runs the move after this frame's Update and LateUpdate
            // calls.
            yield return new WaitForEndOfFrame();

            if(!active)
            {
                continue;
            }

            Vector3 nextPos = new Vector3(transform.position.x, transform.position.y, objectToFolow.transform.position.z + distance);
            // The blend factor scales with frame time, so 10 × 0.016 ≈ 0.16 closes about 16% of
            // the remaining gap.
            transform.position = Vector3.Lerp(transform.position, nextPos, followSpeed * Time.deltaTime);
        }
    }
}
