/*
 * Spins the diamond by rotationAdd degrees every rotationTime seconds, looping endlessly.
 */
using UnityEngine;

public class Diamond : MonoBehaviour
{
    public float rotationAdd = 360;
    public float rotationTime = 1.6f;

    void Start() {
        LeanTween.rotateAround(gameObject, Vector3.up, rotationAdd, rotationTime).setLoopClamp();
    }
}
