/*
 * Rotates target as if it were a child of this pivot. Both are unparented, target is parented to
 * the pivot, and the pivot gets newRotation, so target swings around the pivot's position. Both
 * then return to their original parents.
 */
using UnityEngine;

public class RotationPivot : MonoBehaviour {
    public Transform target;

    public void SetRotation(Quaternion newRotation) {


        Transform originalParent = this.transform.parent;


        Transform targetOriginalParent = target.transform.parent;

        // Detaching both first makes newRotation a plain world rotation for the pivot.
        RemoveParents();


        target.transform.SetParent(this.transform);


        this.transform.rotation = newRotation;

        // target is detached again before the pivot rejoins its parent, so the pivot's move does
        // not carry target with it.
        RemoveParents();
        this.transform.SetParent(originalParent);


        target.transform.SetParent(targetOriginalParent);
    }

    private void RemoveParents() {

        target.transform.SetParent(null);


        this.transform.SetParent(null);
    }
}
