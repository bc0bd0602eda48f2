/*
 * Pools UI Image items loaded from one prefab and picks random sprite sets for a challenge round.
 * Spawned items go into an open list; UnSpawnItems moves all of them to a closed list, and
 * SpawnItems reuses closed items before it instantiates new ones. GetSprite chooses a random
 * option folder and stores its index in key. GetBgColor reads that stored key, so call it after
 * GetSprite to get the colour that matches the current sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChallengeAssetManager : Singleton<ChallengeAssetManager>
{

    private int optionCount = 0;
    //随机的key
    private int key;

    private Transform parent;

    /// <summary>
    /// Lazily creates a holder GameObject that parks pooled items while they are not in use.
    /// </summary>
    public Transform Parent
    {
        get
        {
            if (null == parent)
            {
                parent = new GameObject("ChallengeAssetManager").transform;
            }
            return parent;
        }
    }

    private Image item;

    /// <summary>
    /// Items handed out since the last UnSpawnItems; the closed list holds idle items waiting to be
    /// reused.
    /// </summary>
    private List<Image> challengeOpenList;
    private List<Image> challengeCloseList;


    /// <summary>
    /// One hex colour per option folder, indexed by key, so it needs at least five entries for keys
    /// 0 to 4.
    /// </summary>
    private List<string> ColorConfig = new List<string> { "FFFFFF", "FFFFFF", "FFF080", "6CD680", "6C2C80" };



    public ChallengeAssetManager()
    {
        item = Resources.Load<Image>("Challenge/ChallengeItem");

        challengeOpenList = new List<Image>();
        challengeCloseList = new List<Image>();
    }

    public Image SpawnItems(Transform parent)
    {
        Image image;

        // Reuse takes the first idle item; a new copy of the prefab is made only when the closed
        // list is empty.
        if (challengeCloseList.Count == 0)
        {
            image = GameObject.Instantiate(item, parent);
        }
        else
        {
            image = challengeCloseList[0];
            challengeCloseList.RemoveAt(0);
            image.transform.SetParent(parent);
        }

        challengeOpenList.Add(image);
        return image;
    }

    //取消已经占用。
    public void UnSpawnItems()
    {
        // Every open item is reparented under the holder before going back to the closed pool,
        // then the open list is emptied.
        for (int i = 0; i < challengeOpenList.Count; i++)
        {
            Image image = challengeOpenList[i];
            image.transform.SetParent(Parent);
            challengeCloseList.Add(image);
        }

        challengeOpenList.Clear();
    }

    //从资源表里随机拿一个
    public void GetSprite(out Sprite bg, out Sprite answer, out Sprite other)
    {
        Sprite[] options = GetOptionSprites();
        if (options.Length >= 2)
        {
            // Random.Range with int bounds excludes the upper bound, so r is 0 or 1. For example,
            // r = 1 makes answer options[1] and other options[0].
            int r = Random.Range(0, 2);
            answer = options[r];
            other = options[1 - r];

            // Exactly three sprites puts the background in the folder. Two sprites, or more than
            // three, uses the shared default background.
            if (options.Length == 3)
            {
                bg = options[2];
            }
            else
            {
                //这个不需要随机
                bg = Resources.Load<Sprite>("Challenge/Sprites/bg");
            }
            return;
        }

        // A folder with fewer than two sprites sets all three outputs to null.
        answer = other = bg = null;
    }

    Sprite[] GetOptionSprites()
    {
        // Overwrites the key that GetBgColor later uses to pick its colour.
        key = Random.Range(0, 5);
        return Resources.LoadAll<Sprite>(string.Format("Challenge/Sprites/Option_{0}", key));
    }

    public Color GetBgColor()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#" + ColorConfig[key], out color);
        return color;
    }

    public void Clear()
    {
        // Only empties both lists; it does not destroy the pooled GameObjects.
        challengeOpenList.Clear();
        challengeCloseList.Clear();
    }
}
