/*
 * Shows one swipe hint at a time and freezes the game until the player performs that gesture. Each
 * ShowTutorial method puts the hand at its tween's start point, activates the object, and starts a
 * coroutine. At the end of the frame, that coroutine saves the time scale, sets it to 0, stops all
 * four tweens and replays the chosen one. Update matches swipe or button input against m_state.
 * When they match, DisableMe waits for the swipe detector, restores the saved time scale and hides
 * the object.
 */
using UnityEngine;
using System.Collections;

public class UITutorials : MonoBehaviour
{
	/// <summary>
	/// NONE means no gesture is awaited, so Update ignores every input.
	/// </summary>
	private enum TutorialState
	{
		NONE,
		JUMP,
		SLIDE,
		STRAFE_RIGHT,
		STRAFE_LEFT
	}

	public InputSwipeDetector	m_inputSwipeScript;
	public UIWidget				m_uiWHand;

	public TweenPosition		m_uiTPSwipeUp;
	public TweenPosition		m_uiTPSwipeDown;
	public TweenPosition		m_uiTPSwipeLeft;
	public TweenPosition		m_uiTPSwipeRight;
	
	private TutorialState		m_state;

	/// <summary>
	/// Time.timeScale as it was just before the pause; DisableMe restores it.
	/// </summary>
	private float				m_currTimeScale;

	void Start()
	{
		// Clearing the anchor keeps anchoring from overriding the hand positions set in the
		// ShowTutorial methods.
		m_uiWHand.SetAnchor(null);
	}

	void Update() 
	{
		// && binds tighter than ||, so each line pairs one gesture with its state. For example, a
		// swipe up while in SLIDE does nothing.
		if((m_inputSwipeScript.IsSwipeUp() || Input.GetButtonDown("Jump")) && m_state == TutorialState.JUMP ||
		   (m_inputSwipeScript.IsSwipeDown() || Input.GetButtonDown("Slide")) && m_state == TutorialState.SLIDE ||
		   (m_inputSwipeScript.IsSwipeRight() || Input.GetButtonDown("Right")) && m_state == TutorialState.STRAFE_RIGHT ||
		   (m_inputSwipeScript.IsSwipeLeft() || Input.GetButtonDown("Left")) && m_state == TutorialState.STRAFE_LEFT)
		{
			// Setting NONE first stops later frames from starting DisableMe again.
			m_state = TutorialState.NONE;
			StartCoroutine(DisableMe());
		}
	}

	public void ShowTutorialUp()
	{
		m_uiWHand.transform.position = m_uiTPSwipeUp.from;
		
		gameObject.SetActive(true);
		StartCoroutine(StartTutorialUp());
	}

	public void ShowTutorialDown()
	{
		m_uiWHand.transform.position = m_uiTPSwipeDown.from;
		
		gameObject.SetActive(true);
		StartCoroutine(StartTutorialDown());
	}

	public void ShowTutorialLeft()
	{
		m_uiWHand.transform.position = m_uiTPSwipeLeft.from;
		
		gameObject.SetActive(true);
		StartCoroutine(StartTutorialLeft());
	}

	public void ShowTutorialRight()
	{
		m_uiWHand.transform.position = m_uiTPSwipeRight.from;
		
		gameObject.SetActive(true);
		StartCoroutine(StartTutorialRight());
	}

	IEnumerator StartTutorialUp()
	{
		// Because of this wait, Update in the current frame still sees the previous state.
		yield return new WaitForEndOfFrame();
		
		m_state						= TutorialState.JUMP;
		
		m_currTimeScale	= Time.timeScale;
		Time.timeScale	= 0.0f; //pause

		// All tweens are stopped so that one left running from an earlier hint cannot overlap the
		// one played next.
		m_uiTPSwipeUp.enabled		= false;
		m_uiTPSwipeDown.enabled		= false;
		m_uiTPSwipeLeft.enabled		= false;
		m_uiTPSwipeRight.enabled	= false;
		
		m_uiTPSwipeUp.ResetToBeginning();
		m_uiTPSwipeUp.PlayForward();
	}

	IEnumerator StartTutorialDown()
	{
		yield return new WaitForEndOfFrame();
		
		m_state						= TutorialState.SLIDE;
		
		m_currTimeScale	= Time.timeScale;
		Time.timeScale	= 0.0f; //pause

		m_uiTPSwipeUp.enabled		= false;
		m_uiTPSwipeDown.enabled		= false;
		m_uiTPSwipeLeft.enabled		= false;
		m_uiTPSwipeRight.enabled	= false;

		m_uiTPSwipeDown.ResetToBeginning();
		m_uiTPSwipeDown.PlayForward();
	}

	IEnumerator StartTutorialLeft()
	{
		yield return new WaitForEndOfFrame();
		
		m_state						= TutorialState.STRAFE_LEFT;
		
		m_currTimeScale	= Time.timeScale;
		Time.timeScale	= 0.0f; //pause
		
		m_uiTPSwipeUp.enabled		= false;
		m_uiTPSwipeDown.enabled		= false;
		m_uiTPSwipeLeft.enabled		= false;
		m_uiTPSwipeRight.enabled	= false;
		
		m_uiTPSwipeLeft.ResetToBeginning();
		m_uiTPSwipeLeft.PlayForward();
	}
	
	IEnumerator StartTutorialRight()
	{
		yield return new WaitForEndOfFrame();
		
		m_state						= TutorialState.STRAFE_RIGHT;
		
		m_currTimeScale	= Time.timeScale;
		Time.timeScale	= 0.0f; //pause
		
		m_uiTPSwipeUp.enabled		= false;
		m_uiTPSwipeDown.enabled		= false;
		m_uiTPSwipeLeft.enabled		= false;
		m_uiTPSwipeRight.enabled	= false;
		
		m_uiTPSwipeRight.ResetToBeginning();
		m_uiTPSwipeRight.PlayForward();
	}
	
	IEnumerator DisableMe()
	{
		while(!m_inputSwipeScript.IsReady()) yield return null;

		Time.timeScale	= m_currTimeScale;
		gameObject.SetActive(false);
	}
}
