using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One side of the match, built from its fixture team. A player's number (shirt) is his index in the
/// fixture (1 the keeper); the first PLAYERS_ON_PITCH start on the pitch, in the team's formation, and
/// the others on the bench. On the pitch a player's team position is his shirt.
/// </summary>
public class cTeam
{
	public const int PLAYERS_ON_PITCH = 5;

	public string homeAway;
	public SeFixtureInfo.SeFixtureInfoTeamData teamInfo;
	// Spent on legacy boost cards and abilities.
	public float power;
	// The players on the pitch by shirt, and by team position (the same players).
	public Dictionary<int, cPlayer> players = new Dictionary<int, cPlayer>();
	public Dictionary<int, cPlayer> teamPos = new Dictionary<int, cPlayer>();
	// The whole squad, bench included, by fixture index.
	public Dictionary<int, cPlayer> playerCache = new Dictionary<int, cPlayer>();

	internal cMatch match;

	public cTeam(cMatch match, string homeAway, SeFixtureInfo.SeFixtureInfoTeamData info)
	{
		this.match = match;
		this.homeAway = homeAway;
		teamInfo = info;
		int[][] formation = new formationdata().arenaFormations[info.formationID];
		// The formation is laid out on the team's own half: grid rows 0 (goal line) to 9 (halfway),
		// columns 0 to 6 across; home defends -x, away +x.
		float side = homeAway == "home" ? -1f : 1f;
		for (int i = 1; i < info.players.Length; i++)
		{
			if (info.players[i] == null)
			{
				continue;
			}
			cPlayer p = new cPlayer(this, i, info.players[i]);
			playerCache[i] = p;
			if (i <= PLAYERS_ON_PITCH)
			{
				int[] cell = formation[i - 1];
				p.pos = new v3d(side * (cSoccerEngine.PITCH_LENGTH / 2f) * (1f - cell[1] / 9f), cell[0] / 6f * cSoccerEngine.PITCH_WIDTH - cSoccerEngine.PITCH_WIDTH / 2f, 0f);
				p.onPitch = true;
				players[i] = p;
				teamPos[i] = p;
			}
		}
	}

	/// <summary>
	/// The shirts of the players on the pitch, nearest to pos first, leaving out exclude and, with include,
	/// any not in it; sampled at time since the state's start (the match's live time when null). The
	/// callers pass null for include and time.
	/// </summary>
	public int[] getClosestPlayers(v3d pos, List<int> exclude = null, List<int> include = null, float? time = null)
	{
		float t = time ?? match.now - match.time;
		return teamPos.Values
			.Where(p => (exclude == null || !exclude.Contains(p.playerNum)) && (include == null || include.Contains(p.playerNum)))
			.OrderBy(p => v3d.dist(pos, p.getPosition(t)))
			.Select(p => p.playerNum)
			.ToArray();
	}

	/// <summary>The shirt of the player on the pitch nearest to pos at liveTime.</summary>
	public int getClosePlayer(v3d pos, float liveTime)
	{
		return getClosestPlayers(pos, null, null, liveTime)[0];
	}

	/// <summary>Player playerOn (a shirt from the bench) takes the place of playerOff on the pitch.</summary>
	public void subOn(int playerOn, int playerOff)
	{
		// stage 2: the rules of when a substitution may be made (play stopped, the side's own subs) and
		// what the engine does with the change in its current state.
		cPlayer on = playerCache[playerOn];
		cPlayer off = playerCache[playerOff];
		on.pos = off.getPosition(match.now - match.time);
		off.onPitch = false;
		players.Remove(playerOff);
		teamPos.Remove(playerOff);
		on.onPitch = true;
		on.justSubbed = true;
		players[playerOn] = on;
		teamPos[playerOn] = on;
	}
}
