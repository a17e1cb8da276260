using UnityEngine;

/// <summary>On the "GameManager" object: the player whose upgrade request is on its way.</summary>
public class UpgradePlayer : MonoBehaviour
{
	int upgradingPlayerID;

	// Set by PlayerUpgradeScreen.DrawUpgradeStart when an upgrade starts.
	public void SetUpgradingPlayerID(int playerDataID)
	{
		upgradingPlayerID = playerDataID;
	}

	public int GetUpgradingPlayerID()
	{
		return upgradingPlayerID;
	}
}
