/*
 * Suspect-picking dialog: Show lists every clue from every level of the chapter and wires each
 * suspect's check and select callbacks. Checking a suspect shows only its detail panel, and
 * tapping a clue shows its description while hiding the others. Selecting the suspect at
 * criminalIndex marks all clues as matched, plays match animations and, after 1.5 s, closes and
 * opens WinDialog with the context's win data. A wrong pick hides that suspect's selection and
 * clears the clue results after 1.5 s, so the player can try again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SuspectSelectionDialog : Dialog<SuspectSelectionDialogContext>
{
    [SerializeField]
    public Suspect[] suspects;

    [SerializeField]
    public GameObject[] suspectDetails;

    [SerializeField]
    public int criminalIndex;

    [SerializeField]
    public SuspectClueItem clueItemPrefab;

    [SerializeField]
    public Transform clueContainer;

    [SerializeField]
    public SuspectMatchAnim matchAnimPrefab;

    private SuspectClueItem[] clueItems;
    private bool isMatched;

    public override void Show()
    {
        base.Show();
        SetClues();
        SetSuspects();
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }

    private void SetClues()
    {
        List<SuspectClueItem> items = new List<SuspectClueItem>();
        foreach (LevelInfo levelInfo in dialogContext.ChapterInfo.LevelList)
        {
            foreach (Clue clue in levelInfo.Clues)
            {
                SuspectClueItem item = Instantiate(clueItemPrefab, clueContainer);
                item.SetClueContent(clue.GetSprite(), clue.Text, () =>
                {
                    OnClueClicked(item);
                });
                items.Add(item);
            }
        }
        clueItems = items.ToArray();
    }

    private void SetSuspects()
    {
        for (int i = 0; i < suspects.Length; i++)
        {
            // Copies i so each callback captures its own index rather than the loop's final value.
            int index = i;
            suspects[i].SetSuspect(null, () =>
            {
                OnSuspectChecked(index);
            }, () =>
            {
                OnSuspectSelected(index);
            });
        }
    }

    private void OnClueClicked(SuspectClueItem clueItem)
    {
        foreach (SuspectClueItem item in clueItems)
        {
            if (item != clueItem)
            {
                item.HideDescription();
            }
        }
        clueItem.ShowDescription();
    }

    private void OnSuspectChecked(int index)
    {
        SoundManager.ClickSound();
        // suspectDetails is indexed like suspects: index 2 activates suspectDetails[2] and
        // deactivates all the rest.
        for (int i = 0; i < suspectDetails.Length; i++)
        {
            suspectDetails[i].SetActive(i == index);
        }
    }

    public void OnSuspectDetailClicked()
    {
        foreach (GameObject detail in suspectDetails)
        {
            detail.SetActive(false);
        }
    }

    private void OnSuspectSelected(int index)
    {
        // After a correct pick, further selections are ignored; this also covers taps during the
        // 1.5 s delay.
        if (isMatched)
        {
            return;
        }

        OnSuspectDetailClicked();
        // isMatched is both the result of this pick and the latch for later ones; a wrong pick
        // leaves it false.
        isMatched = index == criminalIndex;
        foreach (SuspectClueItem item in clueItems)
        {
            item.HideDescription();
            item.ShowMatchResult(isMatched);
        }

        if (isMatched)
        {
            SoundManager.RightSound();
            foreach (Suspect suspect in suspects)
            {
                suspect.HideSelection();
            }
            foreach (SuspectClueItem item in clueItems)
            {
                SuspectMatchAnim matchAnim = Instantiate(matchAnimPrefab, item.transform);
                matchAnim.GetComponent<Image>().sprite = item.Sprite;
            }
            Timer.Schedule(1.5f, () =>
            {
                Close(() =>
                {
                    DialogUtil.ShowDialogWithContext("WinDialog", dialogContext.WinDialogContext);
                });
            }, this);
        }
        else
        {
            SoundManager.WrongSound();
            suspects[index].HideSelection();
            Timer.Schedule(1.5f, () =>
            {
                foreach (SuspectClueItem item in clueItems)
                {
                    item.HideMatchResult();
                }
            }, this);
        }
    }
}
