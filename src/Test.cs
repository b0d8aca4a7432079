/*
 * Moves this object in a loop along the paths named Test2 and Test1, five seconds each in local
 * space, where each move's completion callback starts the other leg and plays one iTween event per
 * leg.
 */
using UnityEngine;
using System.Collections;

public class Test : MonoBehaviour
{	
	public iTweenEvent dor;
	public iTweenEvent der;
	
	// Use this for initialization
	void Start ()
	{
		dor.Play();

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	public void TestThis()
	{
		Hashtable tableMove = new Hashtable();
		tableMove.Add("path", "Test2");
		tableMove.Add("isLocal", true);
		tableMove.Add("time", 5f);
		// iTween calls this method by name when the move ends, so renaming ThoseBawl silently
		// breaks the loop.
		tableMove.Add("oncomplete", "ThoseBawl");
		iTween.MoveTo(gameObject, tableMove);
		der.Play();
	}
	
	public void ThoseBawl()
	{
		Hashtable tableMove = new Hashtable();
		tableMove.Add("path", "Test1");
		tableMove.Add("isLocal", true);
		tableMove.Add("time", 5f);
		tableMove.Add("oncomplete", "TestThis");
		iTween.MoveTo(gameObject, tableMove);
		dor.Play();
	}
}
