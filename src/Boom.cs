using System;
using UnityEngine;

[Serializable]
public class Boom : MonoBehaviour {
public	int		uvAnimationTileX = 3;
public	int		uvAnimationTileY = 3;
public	float	framesPerSecond = 10.0F;
public	int		oldIndex;

private float	timer;

	public virtual void  Start (){
		var size		= new Vector2( 1.0F / uvAnimationTileX, 1.0F / uvAnimationTileY );
		// oldIndex numbers tiles row by row from the top left: with a 3x3 sheet, index 4 gives u
		// 1, v 1.
		var uIndex		= oldIndex % uvAnimationTileX;
		var vIndex		= oldIndex / uvAnimationTileX;
		// Build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		var offset 		= new Vector2( uIndex * size.x, 1.0F - size.y - vIndex * size.y );
		renderer.material.SetTextureOffset("_MainTex", offset);
		renderer.material.SetTextureScale("_MainTex", size);
	}

	// Update is called once per frame
	public virtual void  Update (){
		timer += Time.deltaTime;
		var index		= (int)(timer * framesPerSecond);
		// Once the last frame has passed, the object is destroyed; this frame's offset is still
		// applied.
		if(index >= uvAnimationTileX * uvAnimationTileY)
	  		GameObject.Destroy(gameObject);
		if(oldIndex == index)
			return;
		oldIndex		= index;
		// Size of every tile
		var size 		= new Vector2( 1.0F / uvAnimationTileX, 1.0F / uvAnimationTileY );
		var uIndex		= index % uvAnimationTileX;
		var vIndex		= index / uvAnimationTileX;
		// Build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		var offset 		= new Vector2( uIndex * size.x, 1.0F - size.y - vIndex * size.y );
		renderer.material.SetTextureOffset("_MainTex", offset);
		renderer.material.SetTextureScale("_MainTex", size);
	}
}
