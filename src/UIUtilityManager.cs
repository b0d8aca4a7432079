/*
 * On Start, sets each listed UIUtility's GameObject active or inactive according to its
 * initialActiveState. Null entries are skipped, and any other state leaves the object as it is. A
 * context-menu command rebuilds the list from every loaded GameObject, including inactive ones,
 * skipping objects whose hideFlags equal exactly NotEditable or HideAndDontSave.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUtilityManager : MonoBehaviour {
	public List<UIUtility> uiList;
	
	// Use this for initialization
	void Start () {
		int count	= uiList.Count;
		for(int i = 0 ; i < count ; i++) {
			if(uiList[i] != null) {
				if(uiList[i].initialActiveState == UIUtility.ActiveState.ACTIVATED) {
					uiList[i].gameObject.SetActive(true);
				}
				else if(uiList[i].initialActiveState == UIUtility.ActiveState.DEACTIVATE) {
					uiList[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Runs from the component's inspector menu and replaces the whole list.
	/// </summary>
	[ContextMenu("Refresh List")]
	void RefreshList () {
		uiList	= new List<UIUtility>();
		
		GameObject[] all 	= Resources.FindObjectsOfTypeAll<GameObject>();
		foreach (GameObject go in all)
		{
		    if (go.hideFlags != HideFlags.NotEditable && go.hideFlags != HideFlags.HideAndDontSave)
		    {
				UIUtility thisUI	= go.GetComponent<UIUtility>();
				if(thisUI != null) {
					uiList.Add(thisUI);
				}
		    }
		}
	}
}
