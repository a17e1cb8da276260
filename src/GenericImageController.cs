/*
 * Sets the sprite at spriteKey from images on this object's UI Image, or on its SpriteRenderer
 * when there is no Image, and copies it to a child named Shadow.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericImageController : MonoBehaviour
{
	public Sprite[] images;

	public void LoadImage(int spriteKey)
	{
		if (GetComponent<Image> () != null) 
		{
			GetComponent<Image> ().sprite = images [spriteKey];
		} 
		else 
		{
			GetComponent<SpriteRenderer> ().sprite = images [spriteKey];
		}

		if (transform.Find ("Shadow") != null) 
		{
			transform.Find ("Shadow").GetComponent<SpriteRenderer> ().sprite = images [spriteKey];
		}
	}
}
