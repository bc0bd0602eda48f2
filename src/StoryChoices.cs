/*
 * Loads and plays the choice screen for a chapter's story. A picked option shows its answer text
 * and picture in a panel, which can be dismissed to pick again or left by going to the chapter
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryChoices : MonoBehaviour
{
    public string[] answersDescriptions;
    public Sprite[] answersSprites;

    public GameObject answersGroup;
    public Text answerText;
    public Image answerImg;

    public static bool Show(Transform parent, int chapter, int level)
    {
        var chapterData = LevelManager.Instance.GetChapter(chapter);
        if (chapterData.StoryId > 0)
        {
            // StoryId is padded to three digits, so StoryId 7 loads
            // "Prefabs/Story2/Story2_C007_Choices". A StoryId of zero or less, or a missing
            // prefab, returns false and creates nothing.
            var path = string.Format("Prefabs/Story2/Story2_C{0:000}_Choices", chapterData.StoryId);
            var loadPrefab = Resources.Load<GameObject>(path);
            if (loadPrefab == null)
            {
                return false;
            }
            
            var choices = Instantiate(loadPrefab, parent);
            var storyChoices = choices.GetComponent<StoryChoices>();
            storyChoices.Play();
            return true;
        }

        return false;
    }

    private void Start()
    {
        CustomUtil.SetGroupAlpha(answersGroup, 0f);
        answersGroup.SetActive(false);
    }

    public void Play()
    {
    }

    public void OnSelect(int opt)
    {
        // opt indexes both arrays, so it must be valid for each.
        answerText.text = answersDescriptions[opt];
        answerImg.sprite = answersSprites[opt];
        answersGroup.SetActive(true);
        CustomUtil.DoGroupFade(answersGroup, 1f, 0.1f);
    }

    public void OnRetryClick()
    {
        answersGroup.SetActive(false);
        CustomUtil.DoGroupFade(answersGroup, 0f, 0.1f);
    }

    public void OnNextClick()
    {
        SceneNavigator.GotoChapterList(true);
    }
}
