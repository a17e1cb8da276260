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
	// The formation it plays in (formationdata cells, the keeper's first).
	internal int[][] formation;

	public cTeam(cMatch match, string homeAway, SeFixtureInfo.SeFixtureInfoTeamData info)
	{
		this.match = match;
		this.homeAway = homeAway;
		teamInfo = info;
		formation = new formationdata().arenaFormations[info.formationID];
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
				p.pos = basePos(p);
				p.tgt = p.pos;
				p.onPitch = true;
				players[i] = p;
				teamPos[i] = p;
			}
		}
	}

	/// <summary>
	/// Where the player's formation place is on the team's own half: grid rows 0 (goal line) to 9
	/// (halfway), columns 0 to 6 across; home defends -x, away +x.
	/// </summary>
	internal v3d basePos(cPlayer p)
	{
		int[] cell = formation[p.slot];
		float side = homeAway == "home" ? -1f : 1f;
		return new v3d(side * (cSoccerEngine.PITCH_LENGTH / 2f) * (1f - cell[1] / 9f), cell[0] / 6f * cSoccerEngine.PITCH_WIDTH - cSoccerEngine.PITCH_WIDTH / 2f, 0f);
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

	/// <summary>
	/// Player playerOn (a shirt from the bench) takes the place of playerOff on the pitch: his formation
	/// place, his run in the current state and the ball if playerOff has it. The keeper is not replaced, a
	/// player who has been off does not come back, and nothing changes in a shot, in the shoot-out or once
	/// the match is over. Whether the substitution was made.
	/// </summary>
	public bool subOn(int playerOn, int playerOff)
	{
		match.given("subOn", homeAway == "home" ? 0 : 1, playerOn, playerOff);
		cPlayer on, off;
		if (!playerCache.TryGetValue(playerOn, out on) || on.onPitch || on.slot < 0 || !players.TryGetValue(playerOff, out off) || off.slot == 0 || !match.substitutionAllowed())
		{
			return false;
		}
		on.pos = off.pos;
		on.tgt = off.tgt;
		on.spd = off.spd;
		on.face = off.face;
		on.slot = off.slot;
		off.slot = -1;
		off.onPitch = false;
		players.Remove(playerOff);
		teamPos.Remove(playerOff);
		on.onPitch = true;
		on.justSubbed = true;
		players[playerOn] = on;
		teamPos[playerOn] = on;
		match.substituted(off, on);
		return true;
	}
}
