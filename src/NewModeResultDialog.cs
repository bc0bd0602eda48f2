/*
 * Result dialog for a hidden-level attempt. It chooses its buttons by win or loss and by whether
 * an answer prefab exists for the level. Show hides every button except the top retry by zeroing
 * its alpha. ShowWinUI or ShowFailUI then decides which buttons are active and how they appear:
 * either faded in directly, or revealed by ShowButtomAnim once ShowMessageAnim has finished typing
 * its message. Click handlers go to the chapter list, the next hidden level or a replay, log an
 * analytics event and update Reg.isNewModePlayFirstFail.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class NewModeResultDialog : Dialog<NewModeResultDialogContext> 
{
    public Button topRetryBtn; 
    public Button retryBtn;
    public Button largeRetryBtn;
    public Button continueBtn;
    public Button largeContinueBtn; 
    public Button answerBtn;
    public Button cancleBtn;

   
    NewModeLevelInfo levelInfo;
    GameObject answerPrefab;
    public Text titleText;
    public Text messageText;
    public Image messageContainer;
    public Image panelImage;
    public Sprite correctPanelSprite;
    public Sprite wrongPanelSprite;
    /// <summary>
    /// Delay before the large retry and cancel buttons appear when no answer is offered.
    /// </summary>
    float btnDelay=0.6f;
    
    public override void Show()
    {
        base.Show();
        // Zero alpha lets PlayFadeAndScaleAnim fade each button in from invisible later.
        // topRetryBtn is left out, so it shows at once whenever it is active.
        CustomUtil.SetGroupAlpha (retryBtn.gameObject, 0.0f);
        CustomUtil.SetGroupAlpha (continueBtn.gameObject, 0.0f);
        CustomUtil.SetGroupAlpha (largeContinueBtn.gameObject,0.0f);
        CustomUtil.SetGroupAlpha (answerBtn.gameObject,0.0f);
        CustomUtil.SetGroupAlpha (cancleBtn.gameObject,0.0f);
        CustomUtil.SetGroupAlpha (largeRetryBtn.gameObject,0.0f);
        
        // A 3:4 screen moves the panel to y 180 and shrinks it to 90%; any other ratio keeps the
        // prefab layout.
        var   scale=(float)Screen.width/(float)Screen.height;  
        if(scale==3.0f/4.0f){
             panel.GetComponent<RectTransform>().anchoredPosition=new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, 180);
             panel.transform.localScale=new Vector3(0.9f,0.9f,0.9f);

        }
        if (dialogContext != null)
        {
            levelInfo = dialogContext.LevelInfo;
        }
        // This lookup decides whether an answer can be shown. A Unity object converts to false
        // when null, and the SetActive calls below rely on that.
        answerPrefab = MonoSingleton<StoryAssetsManager>.Instance.GetAnswerPrefab(levelInfo.Id);
        if (dialogContext.IsWin)
        {
            ShowWinUI();
            FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_win_show");   
        }
        else
        {
            ShowFailUI();
            FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_fail_show");   
        }
       
    }

    void ShowWinUI()
    {
        // With an answer prefab the small continue and answer buttons show; without one, only the
        // large continue button does.
        answerBtn.gameObject.SetActive(answerPrefab);
        continueBtn.gameObject.SetActive(answerPrefab);
        largeContinueBtn.gameObject.SetActive(!answerPrefab);
        topRetryBtn.gameObject.SetActive(true);
        retryBtn.gameObject.SetActive(false);
        largeRetryBtn.gameObject.SetActive(false);
        cancleBtn.gameObject.SetActive(false);
        titleText.text = "CORRECT ANSWER";
        panelImage.sprite =correctPanelSprite;
        // Hidden chapters skip the message and show the buttons at once; otherwise the message is
        // typed first.
        if(dialogContext.IsHideChapter){
            messageContainer.gameObject.SetActive(false); 
            ShowButtomAnim(answerPrefab);
        }else{
            messageContainer.gameObject.SetActive(true);
            ShowMessageAnim(answerPrefab);
        }

    }
    void ShowFailUI()
    {
        Debug.Log("ShowFailUI IsFirstFailure:" +dialogContext.IsFirstFailure);
      
        titleText.text = "WRONG ANSWER";
        continueBtn.gameObject.SetActive(false);
        largeContinueBtn.gameObject.SetActive(false);
        topRetryBtn.gameObject.SetActive(false);
        cancleBtn.gameObject.SetActive(true);
        panelImage.sprite =wrongPanelSprite;
        // The answer is offered only after a repeat failure, and only if a prefab exists. On a
        // first failure the player gets large retry and cancel, with no message.
        var showAnswer= !dialogContext.IsFirstFailure&&answerPrefab;
        answerBtn.gameObject.SetActive(showAnswer);
        largeRetryBtn.gameObject.SetActive(!showAnswer);
        retryBtn.gameObject.SetActive(showAnswer);
        messageContainer.gameObject.SetActive(showAnswer);
        // Without an answer, the two buttons fade in after btnDelay (0.6 seconds) instead of going
        // through ShowButtomAnim.
        if(!showAnswer){
            PlayFadeAndScaleAnim(largeRetryBtn.gameObject,btnDelay);
            PlayFadeAndScaleAnim(cancleBtn.gameObject,btnDelay);
        }else{
            if(dialogContext.IsHideChapter){
                messageContainer.gameObject.SetActive(false); 
                ShowButtomAnim(showAnswer);
            }else{
                messageContainer.gameObject.SetActive(true);
                ShowMessageAnim(showAnswer);
              }
        }

    }
      

     void ShowMessageAnim(bool showAnswer){
         Sequence mySequence = DOTween.Sequence();
         // Types the fixed message over 2.5 seconds and only then reveals the buttons, so the
         // buttons wait for the text to finish.
         mySequence.Append(messageText.DOText("Next Hidden Level in next chapter",2.5f));
			mySequence.OnComplete(() => {
              ShowButtomAnim(showAnswer);
			});
    }
    void ShowButtomAnim(bool showAnswer){
        // On a loss with no answer this method shows nothing, because ShowFailUI handles that case
        // itself.
        if(dialogContext.IsWin){
            if(showAnswer){
                PlayFadeAndScaleAnim(answerBtn.gameObject,0);
                PlayFadeAndScaleAnim(continueBtn.gameObject,0);
            }else{
                PlayFadeAndScaleAnim(largeContinueBtn.gameObject,0);
            }
        }else{
            if(showAnswer){
                PlayFadeAndScaleAnim(retryBtn.gameObject,0);
                PlayFadeAndScaleAnim(answerBtn.gameObject,0);
                PlayFadeAndScaleAnim(cancleBtn.gameObject,0);           
            }
        }
    }

   

   /// <summary>
   /// Starts the button at zero scale. After the delay it fades the button to full alpha and scales
   /// it to 1 together over 0.5 seconds. SetUpdate(true) runs the sequence on unscaled time, so it
   /// still plays when Time.timeScale is 0.
   /// </summary>
   void PlayFadeAndScaleAnim(GameObject button,float delay){
       button.transform.localScale= Vector3.zero;
       Sequence sequence = DOTween.Sequence();
       sequence.Join( CustomUtil.DoGroupFade (button,1.0f,0.5f).SetDelay(delay));
       sequence.Join(button.transform.DOScale(1.0f,0.5f).SetDelay(delay));
       sequence.SetUpdate (true);
   
   }
    #region back btn  

    /// <summary>
    /// The device back key takes the same route as the back button, but without the click sound or
    /// the analytics event.
    /// </summary>
    protected override bool HandleBackEvent()
    {
        OnBack();
        return true;
    }

    void OnBackClick()
    {
        SoundManager.ClickSound();
        OnBack();
    }
    void OnBack()
    {
        // Navigation is requested first, and only then is the hidden chapter manager asked to set
        // its chapter order.
        SceneNavigator.GotoChapterList(false);
        Singleton<HideChapterManager>.Instance.TrySetChapterOrder();
    }
    public void OnBackBtnClicked(){
     OnBackClick();
        if(dialogContext.IsWin){
              FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_win_back"); 
        }else{
              FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_fail_back"); 
        }
    }
    #endregion
    public void OnContinueClicked(){
        OnNextLevel();
        FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_win_continue"); 
    }
    public void OnTopRetryBtnClicked(){
        OnRetry();
        FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_win_retry"); 
    }

#region some operator

    public void OnNextLevel()
    {
        SoundManager.ClickSound();

        // In a hidden chapter this tries the next hidden level and falls back to the chapter list
        // when GotoHideLevel returns false. Outside hidden chapters it returns to the chapter
        // list.
        if (Singleton<HideChapterManager>.Instance.IsHideChapter())
        {
            if (!Singleton<HideChapterManager>.Instance.GotoHideLevel())
            {
				SceneNavigator.GotoChapterList(false);
            }
        }
        else
        {
            SceneNavigator.GotoChapterList(false);
        }
        // Going on to the next level sets the first-failure flag to true, while OnRetry after a
        // loss clears it.
        if (!Reg.isNewModePlayFirstFail)
        {
            Reg.isNewModePlayFirstFail = true;
        }
        Close();
    }
    public void OnRertyBtnClicked()
    {
        OnRetry();
        FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_fail_retry"); 
    }
    public void OnGiveupBtnClicked()
    {
        OnNextLevel();
        FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_fail_giveup"); 
    }

    public void OnRetry()
    {
        		SoundManager.ClickSound();
        		// GotoHiddenLevel gets false as its second argument inside a hidden chapter and
        		// true elsewhere.
        		if (Singleton<HideChapterManager>.Instance.IsHideChapter())
        		{
            		SceneNavigator.GotoHiddenLevel(dialogContext.LevelInfo.Id, false);
        		}
        		else
        		{
        		    SceneNavigator.GotoHiddenLevel(dialogContext.LevelInfo.Id, true);
        		}
        
        		// Only a retry after a loss clears the flag; a retry after a win leaves it
        		// unchanged.
        		if (dialogContext != null && !dialogContext.IsWin)
        		{
        		    if (Reg.isNewModePlayFirstFail)
        		    {
        		        Reg.isNewModePlayFirstFail = false;
        		    }
        		}
    }

    public void OnAnswerClick()
    {
         SoundManager.ClickSound();
         
        // Opens the answer dialog with the level info and the prefab looked up in Show.
        DialogUtil.ShowDialogWithContext<NewModeAnswerDialogContext>("NewModeAnswerDialog", new NewModeAnswerDialogContext(levelInfo, answerPrefab));
       if(dialogContext.IsWin){
              FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_win_answer"); 
        }else{
              FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_fail_answer"); 
        }
    }

    #endregion

}
