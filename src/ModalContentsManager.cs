using UnityEngine;

/// <summary>
/// On "ModalCanvas/ModalContents": its children "ModalContents0", "ModalContents1", ... are the
/// scroll contents templates of the modals.
/// </summary>
public class ModalContentsManager : MonoBehaviour
{
	/// <summary>A new, active copy of template index, made height units tall.</summary>
	public GameObject GetModalContents(int index, float height)
	{
		GameObject contents = Instantiate(transform.Find("ModalContents" + index).gameObject);
		contents.SetActive(true);
		RectTransform rect = contents.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
		return contents;
	}
}
