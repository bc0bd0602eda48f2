/*
 * Shows one item for each clue of the current Christmas level, with a remaining count on each, and
 * counts them down as FindClueEvent reports found clues. When every item is marked found, it
 * raises GameWinEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasBottomBar : MonoBehaviour
{
    [SerializeField]
    Transform list;
    [SerializeField]
    ChristmasClueItem clueItemPrefab;

    private List<ChristmasClueItem> clueItems = new List<ChristmasClueItem>();

    void Awake()
    {
        GameEvents.FindClueEvent.AddListener(OnFindClue);
    }

    void OnDestroy()
    {
        GameEvents.FindClueEvent.RemoveListener(OnFindClue);
    }

    public void SetClues()
    {
        ChristmasLevelInfo levelInfo = ChristmasLevelManager.Instance.GetCurrentLevelInfo();
        foreach (ChristmasClue clue in levelInfo.Clues)
        {
            ChristmasClueItem item = Instantiate(clueItemPrefab, list);
            item.gameObject.SetActive(true);
            item.levelId = levelInfo.Id;
            item.clueId = clue.Id;
            item.count = clue.Count;
            item.isFinded = false;
            item.clueImage.sprite = ChristmasClue.GetClueSprite(clue.Id);
            UpdateItem(item);
            clueItems.Add(item);
        }
    }

    private void OnFindClue(int clueId)
    {
        // Picks the first unfinished item with that clue id; a clue id with no open item is
        // ignored, so extra finds do nothing.
        ChristmasClueItem item = clueItems.Find(x => x.clueId == clueId && !x.isFinded);
        if (item == null)
        {
            return;
        }

        item.count--;
        // An item counts as found once its count falls to zero, so a count of 2 needs two finds.
        item.isFinded = item.count <= 0;
        UpdateItem(item);

        if (clueItems.TrueForAll(x => x.isFinded))
        {
            GameEvents.GameWinEvent.Invoke();
        }
    }

    private void UpdateItem(ChristmasClueItem item)
    {
        item.text.GetComponent<Text>().text = item.count.ToString();
        // The count text and the found mark are never shown together.
        item.text.SetActive(!item.isFinded);
        item.finded.SetActive(item.isFinded);
    }
}
