using System;

/// <summary>
/// Builds the match fixture from the club's data: the user's club plays the side gameData.mpData.isHome
/// says, its lineup and then its bench; the other side is the engine's own (AI), drawn from the catalogue
/// of all players. Each side has SeController.NUM_PLAYERS places: index 0 unused, 1 the keeper, and
/// one unused place at the end.
/// </summary>
public class SeUtil
{
    /// <summary>A kit id of 0 gives the side the kit of its club in gameData.mpData.</summary>
    public SeFixtureInfo GAME_loadToSE(GameData gd, int homeKitID, int awayKitID, int seed)
    {
        SeFixtureInfo fixture = new SeFixtureInfo();
        SeFixtureInfo.SeFixtureInfoData info = fixture.fixtureInfo;
        info.seed = seed;
        MatchLeagueOrFriendlyData mp = gd.mpData;
        SeFixtureInfo.SeFixtureInfoTeamData user = mp.isHome ? info.home : info.away;
        SeFixtureInfo.SeFixtureInfoTeamData engine = mp.isHome ? info.away : info.home;

        user.name = gd.clubData.clubName;
        user.isAI = false;
        user.formationID = gd.tacticsData.formationID;
        user.tacticsData = gd.tacticsData;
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
        user.players = Players(squad, gd);

        engine.name = mp.isHome ? mp.GetAwayClubData().clubName : mp.GetHomeClubData().clubName;
        engine.isAI = true;
        engine.formationID = gd.tacticsData.formationID;
        engine.tacticsData = new TacticsData() { formationID = gd.tacticsData.formationID, lineup = gd.tacticsData.lineup, powerCards = gd.tacticsData.powerCards };
        engine.players = Players(gd.allPlayerData, gd);

        info.home.kitID = homeKitID != 0 ? homeKitID : mp.GetHomeClubData().kitID;
        info.away.kitID = awayKitID != 0 ? awayKitID : mp.GetAwayClubData().kitID;
        return fixture;
    }

    SeFixtureInfo.SePlayerInfo[] Players(PlayerData[] squad, GameData gd)
    {
        SeFixtureInfo.SePlayerInfo[] players = new SeFixtureInfo.SePlayerInfo[SeController.NUM_PLAYERS + 2];
        int abilityCount = AbilityCatalogue.SetupAbilityConfig().Length;
        for (int i = 0; i < squad.Length && i < SeController.NUM_PLAYERS; i++)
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
