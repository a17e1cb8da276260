/*
 * Runs the match engine headless on matches built from seed.json, with both sides played by the
 * engine. NewMatch builds a GameManager and a training fixture for a seed, Play advances the match
 * in fixed steps, and FirstMatch searches seeds in order for a finished match that meets a
 * condition. The tests then check three things: how goals are credited, the two ways the match
 * ends, and the extra time and penalties that follow a draw.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The match engine's rules, run headless (no scene) with large steps.
public class MatchEngineTests : EngineTest
{
	// A training match of the seed club (home) against the engine's side; with bothAI the engine plays the home side too.
	static cMatch NewMatch(int seed, bool bothAI)
	{
		var gm = new GameObject("GameManager").AddComponent<GameManager>();
		JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		gm.configData = JsonUtility.FromJson<ConfigData>(data["configData"].ToString());
		gm.configData.configPowerCards = AbilityCatalogue.SetupAbilityConfig();
		gm.gameData = JsonUtility.FromJson<GameData>(data["gameData"].ToString());
		gm.gameData.allPlayerData = gm.gameData.dataPackData.Select(d => new PlayerData { playerDataID = d.PlayerDataID }).ToArray();
		gm.gameData.mpData = new MatchLeagueOrFriendlyData { isTraining = true, isHome = true,
			homeClubData = new MPClubData { clubName = "Club", kitID = 1 }, awayClubData = new MPClubData { clubName = "Training", kitID = 2 } };
		gm.g_fixInfo = new SeUtil().GAME_loadToSE(gm.gameData, 0, 0, seed);
		// Only the home side's isAI is set here, after loading, so bothAI decides whether the
		// engine also plays the home side; the away side keeps its loaded setting.
		gm.g_fixInfo.fixtureInfo.home.isAI = bothAI;
		return new cSoccerEngine(seed, gm, 0).match;
	}

	/// <summary>
	/// Each update returns the next time. The loop stops once nextStateTime reaches float.MaxValue,
	/// meaning no state is left, or once t reaches until. With dt 0.25 and until 2000 that is at
	/// most 8000 updates.
	/// </summary>
	static float Play(cMatch m, float t, float until, float dt = 0.25f)
	{
		while (m.nextStateTime < float.MaxValue && t < until) t = m.update(t, true, dt);
		return t;
	}

	static int Score(cMatch m, string side) => m.matchStats.teams[side].score;

	// The first match (by seed) that satisfies what, played to its end; with the seed for messages.
	static cMatch FirstMatch(Func<cMatch, bool> what, out float end)
	{
		// Seeds 1 to 299 are tried in order, each played to time 2000. A match still running at
		// that time is tested as it stands, and end holds the last time of the latest match tried.
		for (int seed = 1; seed < 300; seed++)
		{
			cMatch m = NewMatch(seed, true);
			end = Play(m, 0f, 2000f);
			if (what(m)) return m;
		}
		throw new Xunit.Sdk.XunitException("no such match");
	}

	[Fact]
	public void EachGoalCountsForTheSideThatShot()
	{
		cMatch m = NewMatch(2, true);
		string shooting = null;
		int home = 0, away = 0, goals = 0;
		for (float t = 0f; m.nextStateTime < float.MaxValue; t = m.update(t, true, 0.1f))
		{
			// The side in play is remembered whenever the engine state is 6, and that value is
			// kept through later states.
			if (m.engineState == 6) shooting = m.teamInPlay;
			// A rise in the total score marks a goal, which must go only to the remembered side.
			// For example, from 1-0 with "away" remembered, the score must be 1-1.
			if (Score(m, "home") + Score(m, "away") > home + away)
			{
				Assert.Equal(shooting == "home" ? home + 1 : home, Score(m, "home"));
				Assert.Equal(shooting == "away" ? away + 1 : away, Score(m, "away"));
				goals++;
			}
			home = Score(m, "home");
			away = Score(m, "away");
		}
		Assert.True(goals > 1);
	}

	[Fact]
	public void TheClockEndsTheMatchAndSoDoesTheMaxGoalWin()
	{
		// This match ends at full time: period 0, neither score at maxGoals, the clock at 0, no
		// draw, and a finishing time of at least MATCH_SECONDS.
		cMatch fullTime = FirstMatch(m => m.currentPeriod == 0 && Score(m, "home") < m.maxGoals && Score(m, "away") < m.maxGoals, out float end);
		Assert.Equal(0f, fullTime.clock);
		Assert.NotEqual(Score(fullTime, "home"), Score(fullTime, "away"));
		Assert.Equal(210, fullTime.engineState);
		Assert.True(end >= cMatch.MATCH_SECONDS);

		// This match reaches maxGoals in period 0 with the clock still above 0, so the match ended
		// early; end is reused here.
		cMatch maxGoals = FirstMatch(m => m.currentPeriod == 0 && (Score(m, "home") == m.maxGoals || Score(m, "away") == m.maxGoals), out end);
		Assert.True(maxGoals.clock > 0f);
		Assert.Equal(210, maxGoals.engineState);
	}

	[Fact]
	public void ADrawGoesToExtraTimeThenPenaltiesAndTheShootOutEndsWithAWinner()
	{
		cMatch m = FirstMatch(x => x.penaltiesResults.Count > 0, out float end);
		Assert.Equal(1, m.currentPeriod);
		Assert.Equal(Score(m, "home"), Score(m, "away"));
		Assert.Equal(m.tossWin == 0, m.homeTakingFirstPenalty);
		Assert.Equal(m.homeTakingFirstPenalty, m.penaltiesResults[0].home);
		// Each kick must come from the other side than the kick before it.
		for (int i = 1; i < m.penaltiesResults.Count; i++) Assert.NotEqual(m.penaltiesResults[i - 1].home, m.penaltiesResults[i].home);
		int home = m.penaltiesResults.Count(k => k.home && k.scored), away = m.penaltiesResults.Count(k => !k.home && k.scored);
		Assert.NotEqual(home, away);
		Assert.True(m.engineState >= 240);
	}
}
