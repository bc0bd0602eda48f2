// Stand-in for the BitBenderGames mobile touch camera helper: it keeps the camera's boundary, taken
// from a collider's bounds.
using UnityEngine;

namespace BitBenderGames
{
    public class SetBoundaryFromCollider : MonoBehaviour
    {
        public Vector2 BoundaryMin { get; private set; }
        public Vector2 BoundaryMax { get; private set; }

        public void ResetCameraBoundaries(BoxCollider boxCollider)
        {
            if (boxCollider == null)
            {
                return;
            }
            Bounds bounds = boxCollider.bounds;
            BoundaryMin = bounds.min;
            BoundaryMax = bounds.max;
        }
    }
}
