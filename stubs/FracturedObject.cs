// Stand-in for the fracturing package's FracturedObject: not that package. Explode shatters the object by
// taking it out of the scene, collider and all; no chunks are made, as there is no renderer to show them.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    public enum ECCAlgorithm { }

    public void Explode(Vector3 position, float force) => Destroy(gameObject);
}
