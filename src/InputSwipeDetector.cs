/*
 * Turns each mouse or touch press into at most one swipe direction. A press arms the detector.
 * Each frame the pointer's offset from the press point is classified, and the first direction
 * found locks it until release. The direction is held until an IsSwipe query reads and clears it,
 * so each swipe is reported once.
 */
using UnityEngine;

public class InputSwipeDetector : MonoBehaviour {

	// --------------- enum----------------------
	enum InputReadiness{
		READY_TO_DOWN,
		READY_TO_MOVE,
		READY_TO_UP
    }

	enum SwipeDirection{
		NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
    // --------------- enum end---------------------
	// --------------- variable----------------------
    public float m_sensitivity = 15f;

	Vector3 m_oldMousePos = Vector3.zero;
	SwipeDirection m_swipeDirection = SwipeDirection.NONE;
	InputReadiness m_inputReadiness = InputReadiness.READY_TO_DOWN;
	// --------------- variable end---------------------
	#region =================================== Unity Functions ===================================
    void Update () {
		if (m_inputReadiness == InputReadiness.READY_TO_DOWN){
			if (Input.GetMouseButtonDown(0)){
				m_oldMousePos = Input.mousePosition;
				m_inputReadiness = InputReadiness.READY_TO_MOVE;

				GameManager.SendAnalytics("Swipe:Start", Input.mousePosition);
			}
		} else {
			// A release in either waiting state re-arms the detector for the next press. It is
			// checked before classifying, so a release frame computes nothing.
			if ((m_inputReadiness == InputReadiness.READY_TO_UP || m_inputReadiness == InputReadiness.READY_TO_MOVE)){
				if (Input.GetMouseButtonUp(0)){
					m_inputReadiness = InputReadiness.READY_TO_DOWN;
				}
			}
			if (m_inputReadiness == InputReadiness.READY_TO_MOVE){
				CalculateSwipeDirection(Input.mousePosition);
				if (m_swipeDirection != SwipeDirection.NONE){
					m_inputReadiness = InputReadiness.READY_TO_UP;
				}
			}
		}
	}
	#endregion
	
	// --------------- class methods---------------------
	public bool IsSwipeUp(){
		if (m_swipeDirection == SwipeDirection.UP){
			m_swipeDirection = SwipeDirection.NONE;
			return true;
		}
		return false;
	}

	public bool IsSwipeDown(){
		if (m_swipeDirection == SwipeDirection.DOWN){
			m_swipeDirection = SwipeDirection.NONE;
			return true;
		}
		return false;
	}

	public bool IsSwipeLeft(){
		if (m_swipeDirection == SwipeDirection.LEFT){
			m_swipeDirection = SwipeDirection.NONE;
			return true;
		}
		return false;
	}

	public bool IsSwipeRight(){
		if (m_swipeDirection == SwipeDirection.RIGHT){
			m_swipeDirection = SwipeDirection.NONE;
			return true;
		}
		return false;
	}

	public bool IsReady(){
		return m_inputReadiness == InputReadiness.READY_TO_DOWN;
	}

    void CalculateSwipeDirection(Vector3 currMousePos)
    {
		// get difference
		Vector3 deltaMousePos = currMousePos-m_oldMousePos;
		
		// With no horizontal movement the ratio is infinite and counts as vertical. A zero offset
		// never reaches the comparison, because the distance check returns first.
		float ratio = Mathf.Abs(deltaMousePos.y/deltaMousePos.x);
		
		// get Distance
		float dist = Vector3.Distance(currMousePos,m_oldMousePos);
		
		// With the default sensitivity of 15 on a 1080-pixel-wide screen, the pointer must move
		// more than 72 pixels from the press point.
		if (dist <= (Screen.width/m_sensitivity)){
			m_swipeDirection = SwipeDirection.NONE;
			return;
		}
		
		// A ratio above 1 means mostly vertical and below 1 mostly horizontal. An offset of (30,
		// -100) gives a ratio of 3.33, so the swipe is DOWN.
		if (deltaMousePos.y > 0 && ratio > 1){
			m_swipeDirection =  SwipeDirection.UP;
		} else if (deltaMousePos.y < 0 && ratio > 1){
			m_swipeDirection =  SwipeDirection.DOWN;
		} else if (deltaMousePos.x > 0 && ratio < 1){
			m_swipeDirection =  SwipeDirection.RIGHT;
		} else if (deltaMousePos.x < 0 && ratio < 1){ 
			m_swipeDirection =  SwipeDirection.LEFT;
		} 
	}
	// --------------- class methods end---------------------
}
