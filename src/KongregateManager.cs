using UnityEngine;

/// <summary>The web portal's platform manager, on "PlatformManager".</summary>
public class KongregateManager : MonoBehaviour
{
}
