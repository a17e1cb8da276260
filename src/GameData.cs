using System;
using System.Collections.Generic;

/// <summary>
/// The club's data as the server sends it (JsonUtility target; field names are the JSON keys).
/// Nested objects are created up front, so the game can read them before the first reply.
/// </summary>
[Serializable]
public class GameData
{
    public int success;
    public ClubData clubData = new ClubData();
    public ClanData clanData = new ClanData();
    public PackData packData = new PackData();
    public PlayerData[] playerData = new PlayerData[0];
    public int[] playerDataIDs = new int[0];
    public PlayerData[] allPlayerData = new PlayerData[0];
    public TacticsData tacticsData = new TacticsData();
    public PlayerData[] transferData = new PlayerData[0];
    public MatchLeagueOrFriendlyData mpData = new MatchLeagueOrFriendlyData();
    public ServerAchievement[] achievementsData = new ServerAchievement[0];
    public DirectFriendlyData activeDirectFriendlyRequest = new DirectFriendlyData();
    public ChallengeData challengeData = new ChallengeData();
    public DonationMessageData donationMessageData = new DonationMessageData();
    public InfoData[] infoData = new InfoData[0];
    public int claimedDailyLoginToday;
    public int lastOnlineDateTS;
    public int rewardOffersOn;
    public int serverTime;
    public int numSupportMsgs;
    public int[] managerLevelUnlocksData = new int[0];
    public KitData[] kitData = new KitData[0];
    public PowercardData powercardData = new PowercardData();
    public List<int> clubKits = new List<int>();
    public DataPackData[] dataPackData = new DataPackData[0];
    public int dataPackID;
    public string dataPackName;
    public int dataPackVote;
    public int dataPackRating;
    public int dataPackChanged;
    public int numPackEditSlots;
    public int extraInfo;
    public int offerTime;
    public FriendData[] friendsList = new FriendData[0];
    public ClubData viewedProfileClubData = new ClubData();
    public PlayerData[] viewedProfileplayerData = new PlayerData[0];
    public TacticsData viewedProfileTacticsData = new TacticsData();
    public int[] viewedManagerLevelUnlocksData = new int[0];

    /// <summary>
    /// Gives the match its lineup in shirt numbers: the match fixture, built from tacticsData, lists
    /// the lineup in order from shirt 1 (the keeper), so a player's shirt is his lineup slot plus one.
    /// The club's tacticsData becomes a copy that keeps the lineup of playerDataIDs (the next
    /// tutorial stage builds its fixture from it).
    /// </summary>
    public void ConvertTacticsLineupToShirtNums()
    {
        TacticsData match = tacticsData;
        tacticsData = new TacticsData { formationID = match.formationID, lineup = (int[])match.lineup.Clone(), powerCards = match.powerCards };
        for (int i = 0; i < match.lineup.Length; i++)
        {
            match.lineup[i] = i + 1;
        }
    }
}
