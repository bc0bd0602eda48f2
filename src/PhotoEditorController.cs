/*
 * Guides the two-step level editor: step 1 picks a photo, step 2 marks the differences, and the
 * send button saves the level after confirmation. Other code switches steps through the static
 * setStepInfo delegate, which Start subscribes and OnDestroy clears. Answer add and remove events
 * swap the send button between its enabled sprite and the sprite it started with.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PhotoEditorController : BaseController
{
	public static System.Action<int> setStepInfo;

	[SerializeField]
	private PhotoEditorGameArea photoEditorGameArea;

	[SerializeField]
	private Button sendBtn;
	[SerializeField]
	private Text stepNum;
	[SerializeField]
	private Text stepInfo;
	private string[] stepNums;
	private string[] stepInfos;
	[SerializeField]
	private Sprite sendEnableSprite;
	private Sprite sendStartSprite;

	[SerializeField]
	private AnswerBuild answerBuild;
    private void Start()
	{
		stepNums = new string[2]{"STEP 1","STEP 2"};
		stepInfos = new string[2]{"CHOOSE PHOTO","MARK THE DIFFERENCES"};

		stepNum.text = stepNums[0];
		stepInfo.text = stepInfos[0];

		sendBtn.gameObject.SetActive(false);

		sendStartSprite = sendBtn.image.sprite;
		sendBtn.onClick.AddListener(OnSendClick);

		setStepInfo += SetStepInfo;
		GameEvents.AnswerBuildEvent.AddListener(ShowSendBtn);
		GameEvents.AnswerRemoveEvent.AddListener(RemoveAnswer);
	}

	void OnDestroy()
	{
		// Nulling the static delegate stops callers from reaching this destroyed controller.
		setStepInfo = null;
		GameEvents.AnswerBuildEvent.RemoveListener(ShowSendBtn);
		GameEvents.AnswerRemoveEvent.RemoveListener(RemoveAnswer);

	}

	public void OnSendClick()
	{
		SoundManager.ClickSound();
		// An empty answer list blocks saving with a message. Save runs only from the confirm
		// dialog's callback.
		if( answerBuild.answers.Count <=0){
			GeneralDialog.ShowDialog("Please mark the differences before saving levels");
			return;
		}

        AffirmSendDialog.ShowDialog(()=>
        {
            photoEditorGameArea.Save();
        });
    }

    protected override bool HandleBackEvent()
	{
		OnBackClick();
		return true;
	}

	public void OnBackClick()
	{
		SoundManager.ClickSound();
		SceneNavigator.GotoBattleMain();
	}

	public void OnCompressed(string path)
	{
		GameEvents.ImageCompressedEvent.Invoke(path);
	}

	void ShowSendBtn(Vector2 anchoredPosition)
	{
		sendBtn.image.sprite = sendEnableSprite;
	}

	void RemoveAnswer(int id)
	{

		// The start sprite comes back only once the last answer is gone.
		if (answerBuild.answers.Count <=0){
			sendBtn.image.sprite = sendStartSprite;
		}
	}

	void SetStepInfo(int index)
	{
		// The text changes only when InBetween accepts the index. Index 1 also reveals the send
		// button, which has been hidden since Start.
		if(CustomUtil.InBetween(index,0,stepInfos.Length)){
			stepInfo.text = stepInfos[index];
			stepNum.text = stepNums[index];
		}
		if(index == 1){
			sendBtn.gameObject.SetActive(true);
		}

	}

}
