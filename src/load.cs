/*
 * Waits and then loads the game_iPad scene. The first run waits 5 seconds and sets the
 * of_approval_screen preference, so later runs wait only 0.1 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class load : MonoBehaviour {
	
	// Use this for initialization
	public virtual IEnumerator  Start (){
		var waitTime	= 0.1F;
		if(PlayerPrefs.GetString("of_approval_screen", "no") != "yes")
		{
	  		waitTime	= 5;
		}
		yield return new WaitForSeconds (waitTime);
  		_LoadLevel();
	}
 	
	private static void _LoadLevel()
	{
		print("load level");
		PlayerPrefs.SetString("of_approval_screen", "yes");
		Application.LoadLevel("game_iPad");
	}
	
	public virtual void  OnGUI (){
	}
}
