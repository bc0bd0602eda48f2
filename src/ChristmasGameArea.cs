using UnityEngine;

/// <summary>
/// Component on a level's picture prefab, holding the tap-effect prefabs and the clue slots.
/// </summary>
public class ChristmasGameArea: MonoBehaviour{
    public GameObject clickedPrefab;
    public GameObject clickedTreePrefab;
    public GameObject clickedPersonPrefab;
    public GameObject clickedWaterPrefab;
    public ChristmasClueItem [] answers;
}
