using UnityEngine;

/// <summary>
/// On "PlayerGenerator" in the match scene: builds a player's model from the rig prefab. Child 0 of the
/// rig carries the Animator; the outfield players wear the club's kit, the keepers kit 0 (their own).
/// </summary>
public class PlayerModelGenerator : MonoBehaviour
{
	public GameObject playerModelPrefab;

	public GameObject GeneratePlayer(SeFixtureInfo.SePlayerInfo playerInfo, int kitID)
	{
		GameObject model = Instantiate(playerModelPrefab);
		model.name = "Player" + playerInfo.playerDataID;
		KitData kit = GameManager.instance.GetKitData(kitID);
		if (kit != null)
		{
			model.transform.GetChild(0).Find("Body").GetComponent<SkinnedMeshRenderer>().material.color = Util.HexToColour(kit.TextColour);
		}
		return model;
	}
}
