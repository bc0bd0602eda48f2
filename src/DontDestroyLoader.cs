/*
 * Instantiates its prefabs once per process and marks them to survive scene loads.
 */
using UnityEngine;

public class DontDestroyLoader : MonoBehaviour
{
    static bool isLoaded = false;
    public GameObject[] prefabs;

    private void Awake()
    {
        if (isLoaded)
        {
            return;
        }
        else
        {
            // Static and set before the null check, so later loaders skip even if the first one
            // had no prefabs.
            isLoaded = true;
        }

        if (prefabs == null)
        {
            return;
        }

        foreach (var prefab in prefabs)
        {
            var instance = Instantiate(prefab);
            DontDestroyOnLoad(instance);
        }
    }
}
