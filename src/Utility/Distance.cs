/*
 * Measures how far apart two points are along the z axis only, ignoring x and y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
    public class Distance : MonoBehaviour
    {

        public static float Get1DDistance(Vector3 a, Vector3 b)
        {
            // The absolute value makes the order irrelevant: z values 2 and 5 give 3 either way.
            return Mathf.Abs(a.z - b.z);
        }

        public static float Get1DDistance(Transform a, Transform b)
        {
            return Get1DDistance(a.position, b.position);
        }
    }
}
