using UnityEngine;

/// <summary>Marks a modal as a clickable UI element.</summary>
public class ClickableUIElement : MonoBehaviour
{
}
