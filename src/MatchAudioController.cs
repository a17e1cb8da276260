using UnityEngine;

/// <summary>
/// On "AudioPlayer": the sound clips, played through that object's AudioSources.
/// </summary>
public class MatchAudioController : MonoBehaviour
{
	public AudioClip Pack_Open;
	public AudioClip Upgrade_02;
	public AudioClip Upgrade_03;
	public AudioClip CashBuy;
	public AudioClip CoinsBuy;
	public AudioClip Crowd;
	public AudioClip Miss;
	public AudioClip Ref_Whistle_01;
	public AudioClip Ref_Whistle_02;
	public AudioClip Ref_Whistle_03;
	public AudioClip Cheer_01;
	public AudioClip Cheer_02;
	public AudioClip Cheer_03;
	public AudioClip Boo_01;
	public AudioClip Boo_02;

}
