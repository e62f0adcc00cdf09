/*
 * Shows up to three splash images one after another, each with a fade-in, a hold and a fade-out,
 * and then loads the scene named by sceneName. Start reads settings.xml from the app's assets and
 * fills three slots in vendor, publisher, developer order, and LoadImages downloads and decodes
 * them. Update does nothing until _canShow is set, then counts _time down once per image cycle and
 * sets the GUITexture alpha from it. A touch sets _clickFlag, and Click shortens the current
 * cycle. SetNextTexture skips empty slots and, after the last one, calls LoadApplication.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AndroidLoader : MonoBehaviour
{
  public float displayTime = 2.0F;
  public float fadeTime = 1.0F;
  public float minFadeTime = 0.5F;
  public string sceneName;

  private Texture2D[]_splashTextures = new Texture2D[3];
  private float      _time;
  private int        _currentTexture;
  private float      _aspect;
  private bool       _canShow;
  private bool       _clickFlag;

	public virtual void  Awake (){
		// One full cycle per image; with fadeTime 1 and displayTime 2, _time runs from 4 to 0:
		// fade in from 4 to 3, hold from 3 to 1, fade out from 1 to 0.
		_time = fadeTime * 2.0F + displayTime;
		_aspect = 1.0F * Screen.width / Screen.height;
	}
	
	public virtual IEnumerator  Start (){
		string appPath = "jar:file://" + Application.dataPath + "!/assets/";
		WWW www = new WWW(appPath + "logo/settings.xml");
		yield return www;
		XMLParser	xmlParser	= new XMLParser();
		Hashtable[]	tagsList	= xmlParser.ParseString(www.text);
        string[]	imagesList	= new string[_splashTextures.Length];
		// Entry 0 holds the logo_settings attributes, so only the logo entries from index 1 on are
		// matched to slots.
		for(int j = 1; j < tagsList.Length; ++j)
		{
			var id	= tagsList[j]["imageID"];
			if( object.Equals(id, "vendor") )
				imagesList[0]	= appPath + tagsList[j]["imagePath"].ToString();
			else if( object.Equals(id, "publisher") )
				imagesList[1]	= appPath + tagsList[j]["imagePath"].ToString();
			else if( object.Equals(id, "developer") )
				imagesList[2]	= appPath + tagsList[j]["imagePath"].ToString();
		}
		StartCoroutine(LoadImages(imagesList));
		yield return null;
	}
	
	private IEnumerator LoadImages(string[] fileNames)
	{
		yield return null;
		for(int i = 0; i < _splashTextures.Length; ++i)
		{
	  		if(fileNames[i] == null)
	  			continue;
	  		WWW www = new WWW(fileNames[i]);
	  		yield return www;
	  		if(www.error != null)
	    		_splashTextures[i]	= null;
	  		else
	  		{
	  			_splashTextures[i]	= new Texture2D(0, 0);
	    		// The first image that decodes starts the show: _currentTexture is set to i - 1
	    		// because SetNextTexture increments before use.
	    		if(_splashTextures[i].LoadImage(www.bytes) && !_canShow)
	    		{
	      			_splashTextures[i].filterMode = FilterMode.Bilinear;
	      			_splashTextures[i].wrapMode   = TextureWrapMode.Clamp;
	      			_currentTexture               = i - 1;
	      			SetNextTexture();
	      			_canShow = true;
	    		}
	  		}
		}
		// If no image loaded, starting from -1 lets SetNextTexture skip every empty slot and go
		// straight to LoadApplication.
		if(!_canShow)
		{
	  		_currentTexture = -1;
	  		SetNextTexture();
	  		_canShow = true;
		}
	}

	public virtual void  Update (){
		if(!_canShow)
			return;
		if(_clickFlag)
			Click();
		_time -= Time.deltaTime;
		InputUpdate(Time.deltaTime);
		if(_time <= 0)
		{
	  		_time = fadeTime * 2.0F + displayTime;
	  		SetNextTexture();
		}
		// Alpha peaks at 0.5; with the numbers above, _time 3.5 gives 0.5*(4-3.5)/1 = 0.25.
		if(_time > fadeTime + displayTime)
	  		guiTexture.color   = new Color(0.5F , 0.5F, 0.5F , 0.5f*(fadeTime * 2.0F + displayTime - _time)/fadeTime);
		else if(_time > fadeTime)
	  		guiTexture.color   = new Color(0.5F , 0.5F, 0.5F , 0.5F);
		else
	  		guiTexture.color   = new Color(0.5F , 0.5F, 0.5F , 0.5f* _time/fadeTime);
	}
	
	private void SetNextTexture()
	{
		_currentTexture ++;
		if(_currentTexture >= _splashTextures.Length)
	  		LoadApplication();
		else
		{
	  		var texture = _splashTextures[_currentTexture];
	  		// Skips failed or unconfigured slots by recursion until a texture or the end of the
	  		// array is reached.
	  		if(!texture)
	  		{
	    		SetNextTexture();
	    		return;
	  		}
	  		guiTexture.texture = texture;
	  		float textureAspect = 1.0F * texture.width / texture.height;
	  		var wx = 0f;
	  		var wy = 0f;
	  		// Fits the image inside the screen: on an 800x480 screen (aspect 1.67), a 1024x512
	  		// texture (aspect 2) becomes 800x400.
	  		if(textureAspect > _aspect)
	  		{
	    		wx = Screen.width;
	    		wy = 1.0F * Screen.width / texture.width * texture.height;
	  		}
	  		else
	  		{
	    		wy = Screen.height;
	    		wx = 1.0F * Screen.height / texture.height * texture.width;
	  		}
	  		// The negative half-size offsets centre the image.
	  		guiTexture.pixelInset = new Rect(-wx * 0.5F, -wy * 0.5F, wx, wy);
	  		guiTexture.color      = new Color(0.5F , 0.5F, 0.5F , 0);
		}
		// Drops any touch made during the previous image so it does not skip the new one.
		_clickFlag = false;
	}
	
	private void LoadApplication()
	{
		Application.LoadLevel(sceneName);
		gameObject.active = false;
	}
	
	private void Click()
	{
		// Taps during the first minFadeTime seconds of a cycle are ignored; with 1, 2 and 0.5,
		// that is while _time > 3.5.
		if (_time > fadeTime * 2.0F + displayTime - minFadeTime) // Play maximum 'minFadeTime' sec
	  		return;
		if(_time > fadeTime + displayTime)
		{
			// Mirrors the fade-in position onto the fade-out so alpha does not jump: 3.2 (alpha
			// 0.4) becomes 0.8 (alpha 0.4).
			_time = fadeTime * 2.0F + displayTime - _time; // Play all fading time
	  		_clickFlag = false;
		}
		else if(_time > fadeTime)
		{
	  		_time = fadeTime; // Jump to the waiting state
	  		_clickFlag = false;
		}
	}
	
	private void InputUpdate(float deltaTime)
	{
		var count = Input.touchCount;
		for(var i = 0; i < count; ++i)
	  		if(Input.GetTouch(i).phase == TouchPhase.Began)
	    		_clickFlag = true;
	}
}
