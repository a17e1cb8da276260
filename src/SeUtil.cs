using System;

/// <summary>
/// Builds the match fixture from the club's data: the home side is the club's lineup and then its
/// bench (index 0 unused, 1 the keeper); the away side is the engine's own (AI) side, drawn from
/// the catalogue of all players.
/// </summary>
public class SeUtil
{
    public SeFixtureInfo GAME_loadToSE(GameData gd, int homeKitID, int awayKitID, int seed)
    {
        SeFixtureInfo fixture = new SeFixtureInfo();
        SeFixtureInfo.SeFixtureInfoData info = fixture.fixtureInfo;
        info.seed = seed;

        info.home.name = gd.clubData.clubName;
        info.home.isAI = false;
        info.home.kitID = homeKitID;
        info.home.formationID = gd.tacticsData.formationID;
        info.home.tacticsData = gd.tacticsData;
        PlayerData[] squad = new PlayerData[gd.playerData.Length];
        int n = 0;
        foreach (int id in gd.tacticsData.lineup)
        {
            squad[n++] = gd.playerData[Array.IndexOf(gd.playerDataIDs, id)];
        }
        foreach (PlayerData p in gd.playerData)
        {
            if (Array.IndexOf(gd.tacticsData.lineup, p.playerDataID) < 0)
            {
                squad[n++] = p;
            }
        }
        info.home.players = Players(squad, gd);

        info.away.name = Translation.GetText("string-clubs");
        info.away.isAI = true;
        info.away.kitID = awayKitID;
        info.away.formationID = gd.tacticsData.formationID;
        info.away.tacticsData = new TacticsData() { formationID = gd.tacticsData.formationID, lineup = gd.tacticsData.lineup, powerCards = gd.tacticsData.powerCards };
        info.away.players = Players(gd.allPlayerData, gd);
        return fixture;
    }

    SeFixtureInfo.SePlayerInfo[] Players(PlayerData[] squad, GameData gd)
    {
        SeFixtureInfo.SePlayerInfo[] players = new SeFixtureInfo.SePlayerInfo[squad.Length + 1];
        int abilityCount = AbilityCatalogue.SetupAbilityConfig().Length;
        for (int i = 0; i < squad.Length; i++)
        {
            PlayerData p = squad[i];
            DataPackData dp = Array.Find(gd.dataPackData, d => d.PlayerDataID == p.playerDataID);
            players[i + 1] = new SeFixtureInfo.SePlayerInfo
            {
                name = dp != null ? dp.Forename : p.playerName,
                surname = dp != null ? dp.Surname : p.playerName,
                playerImageUrl = dp != null ? dp.ImageURL : "",
                positionString = p.positionDescription,
                playerDataID = p.playerDataID,
                rating = p.rating,
                ratingOrig = p.rating,
                level = p.level,
                playerCost = 1 + p.rating / 20,
                abilities = new int[] { p.playerDataID % abilityCount }
            };
        }
        return players;
    }
}
