/*
 * Updates the in-game score label every frame and animates the aspiration and multiplier bars when
 * asked. Other code reaches the most recently awakened instance through the static Instance
 * property. A multiplier update starts a bounce and a flash after three frames and tweens the bar
 * fill with iTween. iTween finds the update and complete callbacks by name on this game object,
 * and the complete callback also refreshes the multiplier label from GameManager.
 */
using UnityEngine;
using System.Collections;

public class UIIngameManager : MonoBehaviour
{
	public UILabel labelScore;
	
	public UISlider barAspiration;
	public TweenAlpha barAspirationEffect;
	
	public UISprite barMultiplier;
	public UILabel labelMultiplier;
	
	public TweenScale barMultiplierBounceEffect;
	public TweenAlpha barMultiplierEffect;
	
	private static UIIngameManager _instance = null;
	public static UIIngameManager Instance {
		get { return _instance; }
	}
	
	void Awake(){
		_instance = this;
	}
	
	/// <summary>
	/// Groups digits in threes with dots. Each pass peels off the lowest three digits and zero-pads
	/// every group except the highest. For example, 1005 gives "1.005" and 1234567 gives
	/// "1.234.567".
	/// </summary>
	public static string formatNumber (int number) {
		string result = "";
		int num = number % 1000;
		result = result + "" + num;
		number /= 1000;
		while (number > 0) {
			result = (num < 100 ? "0" : "") + (num < 10 ? "0" : "") + result;
			num = number % 1000;
			result = num + "." + result;
			number /= 1000;
		}
		return result;
	}
	
	void Update(){
		if ( labelScore != null ) labelScore.text = formatNumber( (int) GameManager.score );
	}
	
	public void UpdateAspirationBar(float bar, bool isWithFX){
		float addFillAmount, lerpProgress;
		
        // The fill is 2p - p², where p = bar / limit, which gives an ease-out curve. For example,
        // p = 0.5 gives 0.5 + 0.5 × 0.5 = 0.75, and p = 1 gives 1. Lerp clamps its t to 0..1, so
        // for p above 1 the added term is 0 and the fill is just p.
        lerpProgress   = bar / GameConfig.barAspirationLimit;
        addFillAmount  = lerpProgress;
        
        lerpProgress   = bar / GameConfig.barAspirationLimit;
        lerpProgress  *= Mathf.Lerp(1, 0, addFillAmount);

        addFillAmount += lerpProgress;
        
        barAspiration.value = addFillAmount;

		if (isWithFX)
        {
			ShowBarAspirationEffect();
        }
	}
	
	public void UpdateMultiplierBar(float bar){
		StartCoroutine(ShowBarMultiplierEffect());
		
		// The fill is the fractional part of bar / 8, so bar 12 gives 0.5. A nonzero multiple of 8
		// gives 0, which is shown as a full bar and flagged so the complete callback empties it
		// afterwards.
		float barMultiplierFillAmount = ((bar / 8f) - Mathf.Floor(bar / 8f));

		if (barMultiplierFillAmount == 0 && bar != 0)
		{
			barMultiplierFillAmount = 1;
			isMultiplierFull = true;
		}
		
		// The callbacks are passed as strings. Renaming tweenOnUpdateCallBack or
		// tweenOnCompleteCallBack breaks the tween without any compile error.
		iTween.ValueTo( gameObject, 
		   				iTween.Hash("from", barMultiplier.fillAmount, 
        			              "to", barMultiplierFillAmount, 
                    			  "time", 0.5f, 
                    			  "onupdatetarget", gameObject, 
                    			  "onupdate", "tweenOnUpdateCallBack", 
                    			  "oncompletetarget", gameObject, 
                    			  "oncomplete", "tweenOnCompleteCallBack", 
                    			  "easetype", iTween.EaseType.linear) );
	}
	
	public void tweenOnUpdateCallBack(float value)
	{
		barMultiplier.fillAmount = value;
	}
	
	public void tweenOnCompleteCallBack()
	{
		if (isMultiplierFull)
		{
			barMultiplier.fillAmount = 0;
			isMultiplierFull = false;
		}
		labelMultiplier.text = "x" + GameManager.multiplier;
    }
	
	void ShowBarAspirationEffect()
	{
		barAspirationEffect.ResetToBeginning();
		barAspirationEffect.PlayForward();
	}
	
	// TweenBarMultiplier - Animation.
	bool isMultiplierFull = false;
	bool isAnimBounceForward = true;
	
	/// <summary>
	/// Called at the end of each bounce tween run. The end of the forward run plays the bounce in
	/// reverse, and the end of the reverse run only resets the flag for the next bounce.
	/// </summary>
	public void OnAnimBounceFinishNGUI()
	{
		if ( isAnimBounceForward )
		{
			isAnimBounceForward = false;
			barMultiplierBounceEffect.PlayReverse();
		}
		else
		{
			isAnimBounceForward = true;
		}
	}
	
	IEnumerator ShowBarMultiplierEffect()
	{
		// Waits three frames before the effects start.
		int countUpdate = 0;
		while(countUpdate < 3)
		{
			countUpdate++;
			yield return null;
		}
		
		barMultiplierBounceEffect.PlayForward();
		
		barMultiplierEffect.ResetToBeginning();
		barMultiplierEffect.PlayForward();
	}
}
