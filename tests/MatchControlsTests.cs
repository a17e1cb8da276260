using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The player's controls in a match started from the menu, delivered as the host delivers them (clicks,
// pointer presses and releases), on the running match: what the engine's state shows of each.
public class MatchControlsTests : ServerTest
{

	static SeController Se => GameObject.Find("PitchHolder").GetComponent<SeController>();
	static cMatch Match => Se.GetMatch();

	static void Pointer(string line) => Program.Pointer(line);

	static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	static bool Logged(string start) => EngineLoop.Log.Any(l => l.StartsWith(start));

	// The screen point (the stand-in camera's world point) where the pitch point is drawn.
	static string At(float vx, float vy)
	{
		Vector3 p = Se.pitchToWorld(new v3d(vx, vy, 0f));
		return " " + p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	static string Hitbox(string model) => "PitchHolder/" + model + "/PlayerDetailsPrefab(Clone)/ClickHitbox";

	void StartMatch(bool training = true)
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => GameManager.instance != null && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
		if (training)
		{
			Click("TrainingMatchButton");
			Click("OverlayCanvas/ModalPanel(Clone)/GenericModal(Clone)/BottomPanel/YesButton");
		}
		else
		{
			// An invite accepted: the inviter's club is home.
			GameManager.instance.gameData.activeDirectFriendlyRequest = new DirectFriendlyData { clubName = "Rivals", roomID = "room-7" };
			GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().JoinFriendlyGame(2, "room-7", 0);
		}
		Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null));
		Frames(5);
	}

	// Frames until the condition holds: the engine plays on, and plays the user's side too while it gives no command.
	static bool Until(System.Func<bool> condition, int seconds = 120, int framesPerSecond = 30)
	{
		for (int i = 0; i < seconds * framesPerSecond && !condition(); i++) EngineLoop.Step(1f / framesPerSecond);
		return condition();
	}

	// The controller's match time.
	static float Now => Se.GetLiveTime() + Match.time;

	static v3d At(cPlayer p) => p.getPosition(Se.GetLiveTime());

	// Open play with side on the ball.
	static bool InPlay(string side) => Match.engineState == 1 && Match.teamInPlay == side && Match.ball.player != null;

	static bool Taken(string command) => EngineLoop.Log.Any(l => l.StartsWith("PitchInput: " + command) && l.EndsWith(" taken"));

	[Fact]
	public void TheEngineTakesTheTapsToPassDribbleTackleAndRun()
	{
		StartMatch();
		// A swipe away from goal drops the previews (the pass zone hidden).
		Pointer("press PitchInput" + At(0f, 0f));
		Pointer("release PitchInput" + At(-20f, 0f));
		// The user's side (home) on the ball: a tap on a team-mate passes to him, and the pass zone shows, firm.
		Assert.True(Until(() => InPlay("home")));
		int mate = Match.teams["home"].players.Keys.First(s => s > 1 && s != Match.playerOnBall);
		Pointer("press " + Hitbox("Player10" + mate));
		Assert.True(Taken("requestPass(0, " + mate + ")"));
		Assert.Equal(2, Match.engineState);
		Assert.Null(Match.ball.player);
		Transform zone = GameObject.Find("PitchHolder/PassCircle").transform;
		Assert.Equal(new[] { 1f, 1f, 0f }, new[] { zone, zone.Find("Icons"), zone.Find("TempIcons") }.Select(t => t.GetComponent<CanvasGroup>().alpha));

		// On the ball again: a press shows the ghost of the player on the ball, the release dribbles him there.
		Assert.True(Until(() => InPlay("home")));
		cPlayer holder = Match.ball.player;
		v3d to = new v3d(At(holder).vx + 15f, 0f, 0f);
		Pointer("press PitchInput" + At(to.vx, to.vy));
		Assert.True(Se.GetPlayerGhost(holder.playerNum).activeSelf);
		Pointer("release PitchInput" + At(to.vx, to.vy));
		Assert.True(Taken("requestDribble(0, "));
		float away = v3d.dist(At(holder), to);
		Frames(5);
		Assert.True(v3d.dist(At(holder), to) < away);

		// The opponent on the ball near one of ours: a tap on him is a tackle, the bar shows until it is decided.
		Assert.True(Until(() => InPlay("away") && Match.ball.player.playerNum > 1 && v3d.dist(At(Match.teams["home"].players[Match.teams["home"].getClosestPlayers(At(Match.ball.player))[0]]), At(Match.ball.player)) < 3f));
		Pointer("press " + Hitbox("PitchPlayer2Sprite" + (Match.playerOnBall - 1)));
		Assert.True(Taken("requestTackle(0, "));
		Assert.Equal(8, Match.engineState);
		Assert.NotNull(EngineLoop.FindExisting("PitchHolder/TackleResolutionBarPrefab(Clone)/Bars"));
		Assert.True(Until(() => Match.engineState != 8, 2));
		Frames(1);
		Assert.Null(EngineLoop.FindExisting("PitchHolder/TackleResolutionBarPrefab(Clone)/Bars"));

		// A free ball: the nearest player runs to the point tapped.
		Assert.True(Until(() => Match.engineState == 62));
		int runner = Match.teams["home"].getClosestPlayers(new v3d(-30f, 0f, 0f))[0];
		Pointer("tap PitchInput" + At(-30f, 0f));
		Assert.True(Taken("requestRun(0, " + runner + ", (-30, 0))"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheShootButtonsShotPauseTakesTheSwingometersAimAndTheCameraComesBack()
	{
		StartMatch();
		Assert.True(Until(() => Se.IsShootingValidCurrently()));
		Pointer("press MatchCanvas/HomeMatchSlots/PitchShootButton");
		Assert.True(Taken("requestShot(0)"));
		Assert.Equal(5, Match.engineState);
		Frames(1);
		Assert.True(Se.GetShootingCamera().enabled);
		SwingometerController meter = GameObject.Find("MatchCanvas/ShotAimer").GetComponent<SwingometerController>();
		Assert.True(meter.IsSwinging());
		Frames(20);
		string accuracy = meter.Accuracy().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		GameObject.Find("MatchCanvas/ShotAimer/AimerShootButton").SendMessage("SwingometerButtonClicked");
		Assert.True(Logged("Swingometer: shotAim(0, " + accuracy + ", 1.00)"));
		// The engine's keeper dived at once: the ball is struck, and its result shows.
		Frames(1);
		Assert.Equal(6, Match.engineState);
		Assert.False(meter.IsOnScreen());
		Assert.True(Until(() => new[] { "Goal", "Saved", "Missed", "HitPost" }.Any(p => EngineLoop.FindExisting("MatchCanvas/" + p + "Popup(Clone)") != null), 4));
		Assert.True(Until(() => Se.GetMainCamera().enabled, 4));

		// Shots left unaimed (the shoot-out's kicks, their results quick) time out: their popup shows, and no result popup after it.
		Match.currentPeriod = 1;
		Match.clock = 0.5f;
		Assert.True(Until(() => EngineLoop.FindExisting("MatchCanvas/TimeoutPopup(Clone)") != null));
		System.Func<int> results = () => GameObject.Find("MatchCanvas").transform.Cast<Transform>().Count(t => new[] { "Saved", "Missed", "HitPost" }.Any(p => t.name == p + "Popup(Clone)"));
		int shown = results();
		Assert.True(Until(() => Match.engineState == 250 || results() > shown));
		Assert.Equal(shown, results());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheSwipesAimTheUsersShotAndTheKeepersDive()
	{
		StartMatch();
		// The "c" key shoots; an upward swipe on the ball aims the shot.
		Assert.True(Until(() => Se.IsShootingValidCurrently()));
		Input.PressKey("c");
		Frames(2);
		Assert.Equal(5, Match.engineState);
		Pointer("press PitchSwipe 0 0");
		Pointer("release PitchSwipe 0 3");
		Assert.True(Logged("PitchSwipe: shotAim(0, "));
		Frames(1);
		Assert.Equal(6, Match.engineState);

		// The engine's side shoots: the keeper camera; a finger already down lifts first, then a swipe to the keeper's left dives.
		Assert.True(Until(() => Match.engineState == 5 && Match.teamInPlay == "away"));
		Frames(1);
		Assert.True(Se.GetGoalkeeperCamera().enabled);
		Pointer("release KeeperSwipe 0 0");
		Assert.False(Logged("KeeperSwipe"));
		Pointer("press KeeperSwipe 0 0");
		Pointer("release KeeperSwipe -2 0");
		Assert.True(Logged("KeeperSwipe: keeperAim(0, -1.00, 0.67)"));
		Frames(1);
		Assert.Equal(6, Match.engineState);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnAbilityButtonArmsItsAbilityForTheNextCommandOnceItsSideHasThePower()
	{
		StartMatch();
		Assert.True(Until(() => InPlay("home")));
		int shirt = Match.playerOnBall;
		AbilityButtonController buttons = GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>();
		buttons.ShowPlayersAbilityButtons(shirt);
		PlayerAbility ability = buttons.GetAbilityForPlayer(shirt, 0);
		string name = GameManager.instance.configData.configPowerCards[ability.GetCurrentState().abilityID].abilityName;

		// Without the power the button arms nothing.
		Match.teams["home"].power = 0f;
		Click("MatchCanvas/HomeMatchSlots/AbilityButtons/AbilityButton0");
		Pointer("tap PitchInput" + At(10f, 0f));
		Assert.False(Logged("Ability "));

		Match.teams["home"].power = ability.GetAbilityCost();
		Click("MatchCanvas/HomeMatchSlots/AbilityButtons/AbilityButton0");
		Assert.False(GameObject.Find("MatchCanvas/HomeMatchSlots/AbilityButtons/AbilityButton0").GetComponent<Button>().interactable);
		Pointer("tap PitchInput" + At(10f, 0f));
		Assert.True(Logged("Ability " + name + " of " + shirt + " played"));
		Assert.Contains(name, EngineLoop.Log);
		Assert.Equal(0f, Match.teams["home"].power);

		// Armed once: the next command carries no ability until the mark is cleared.
		EngineLoop.Log.Clear();
		Pointer("tap PitchInput" + At(10f, 0f));
		Assert.False(Logged("Ability "));
		buttons.ClearButtonUsed();
		Assert.True(GameObject.Find("MatchCanvas/HomeMatchSlots/AbilityButtons/AbilityButton0").GetComponent<Button>().interactable);
	}

	[Fact]
	public void AnAbilityCardPlaysOnThePlayerTappedAndItsSlotTakesTheNextCard()
	{
		StartMatch();
		PowerCardElement slot = GameObject.Find("MatchCanvas/HomeMatchSlots/PowerCards/Card1").GetComponent<PowerCardElement>();
		PlayerAbility card = slot.ability;
		PitchCardController cards = GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>();

		Assert.Null(EngineLoop.FindExisting("PitchHolder/Player103/PlayerDetailsPrefab(Clone)/UsableMarker"));
		Pointer("release MatchCanvas/HomeMatchSlots/PowerCards/Card1");
		Assert.True(cards.SameAbilitySelected(card));
		Assert.True(EngineLoop.FindExisting("PitchHolder/Player103/PlayerDetailsPrefab(Clone)/UsableMarker") != null);

		// Short of power the card stays chosen; with it, it acts on the player tapped.
		Match.teams["home"].power = 0f;
		Pointer("press " + Hitbox("Player103"));
		Assert.True(cards.AbilitySet());
		Match.teams["home"].power = 10f;
		Pointer("press " + Hitbox("Player103"));
		Assert.Equal(3, card.GetCurrentState().playerIndex);
		Assert.Equal(10f - card.GetCurrentState().abilityCost, Match.teams["home"].power);
		Assert.True(Logged("Ability " + GameManager.instance.configData.configPowerCards[card.GetCurrentState().abilityID].abilityName + " of 3 played"));
		Assert.False(cards.AbilitySet());
		Assert.NotSame(card, slot.ability);
		Assert.Null(EngineLoop.FindExisting("PitchHolder/Player103/PlayerDetailsPrefab(Clone)/UsableMarker"));
		Frames(2);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ASubCardsPlayerTakesThePlaceOfTheLocalPlayerTapped()
	{
		StartMatch();
		string card = "MatchCanvas/HomeMatchSlots/SubCards/SubCard1";
		Assert.Equal("Dumas", GameObject.Find(card + "/Name").GetComponent<Text>().text);

		// Not the keeper, not an opponent.
		Pointer("release " + card);
		Pointer("tap PitchHolder/KeeperSprite1/team1KeeperPlayerDetails/ClickHitbox");
		Pointer("tap " + Hitbox("PitchPlayer2Sprite2"));
		Assert.True(Match.teams["home"].players.ContainsKey(1));
		Assert.False(Match.teams["home"].players.ContainsKey(6));

		// Nor while the engine refuses one: in a shot pause.
		Assert.True(Until(() => Match.engineState == 5));
		Pointer("tap " + Hitbox("Player103"));
		Assert.True(Logged("Substitution 6 for 3 refused"));

		// In play the substitute takes over the player's place and run.
		Assert.True(Until(() => Match.engineState == 1));
		v3d place = At(Match.teams["home"].players[3]);
		Pointer("release " + card);
		Pointer("tap " + Hitbox("Player103"));
		Assert.True(Match.teams["home"].players.ContainsKey(6));
		Assert.True(v3d.dist(place, At(Match.teams["home"].players[6])) < 0.01f);
		Assert.False(Match.teams["home"].players.ContainsKey(3));
		Assert.False(GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>().SubSet());
		Frames(2);
		// The card is used up: the player who came off (Moreno) cannot come back on.
		Assert.Null(EngineLoop.FindExisting(card));
		Assert.Null(EngineLoop.FindExisting("PitchHolder/Player103"));
		Assert.NotNull(EngineLoop.FindExisting("PitchHolder/Player106"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ATacticsChangeUsesOneOfTheSidesChangesUntilNoneAreLeft()
	{
		StartMatch();
		string button = "MatchCanvas/HomeMatchSlots/PlayerCardBar/ChangeTacticsButton";
		MatchTacticsController tactics = GameObject.Find(button).GetComponent<MatchTacticsController>();
		PhotonMultiplayer room = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
		Frames(150);
		for (int change = 1; change <= 3; change++)
		{
			// The match holds while the tactics are open.
			Click(button);
			Assert.True(tactics.tacticsModalVisible);
			float held = Now, clock = Match.clock;
			Frames(10);
			Assert.Equal(held, Now);
			Assert.Equal(clock, Match.clock);
			Click("MatchCanvas/TacticsModal/Formation" + change);
			Assert.True(Logged("Tactics: requestFormation(0, " + change + ") taken"));
			Assert.False(tactics.tacticsModalVisible);
			Assert.Equal(3 - change, room.tacticsUses[0]);
			Frames(1);
			Assert.Equal((3 - change).ToString(), GameObject.Find(button + "/Count").GetComponent<Text>().text);
			Assert.True(Now > held);
		}
		Assert.Equal(3, room.tacticsUses[1]);
		Assert.False(GameObject.Find(button).GetComponent<Button>().interactable);
		tactics.RequestTactics();
		Assert.False(tactics.tacticsModalVisible);
	}

	[Fact]
	public void TheShootOutsKicksAreTakenWithTheControlsAndItsWinnerIsShownOnThePenaltyBars()
	{
		StartMatch();
		// Level at the end of extra time: the coin toss, then the kicks. The user's kicks are aimed with
		// the meter, his keeper dives with the swipe.
		Match.currentPeriod = 1;
		Match.clock = 0.5f;
		SwingometerController meter = GameObject.Find("MatchCanvas").transform.Find("ShotAimer").GetComponent<SwingometerController>();
		int aims = 0, dives = 0;
		Assert.True(Until(() =>
		{
			if (meter.IsSwinging())
			{
				GameObject.Find("MatchCanvas/ShotAimer/AimerShootButton").SendMessage("SwingometerButtonClicked");
				aims++;
			}
			else if (Match.engineState == 242 && Se.GetGoalkeeperCamera().enabled && !GameObject.Find("KeeperSwipe").GetComponent<MatchKeeperSwipe>().timedOut)
			{
				Pointer("press KeeperSwipe 0 0");
				Pointer("release KeeperSwipe 1 1");
				dives++;
			}
			return Match.engineState == 250;
		}));
		string winner = (Match.tossWin == 0 ? "Club 1001" : "Training");
		Assert.Equal(winner, GameObject.Find("MatchCanvas/PensCoinFlip/WinnerText").GetComponent<Text>().text);
		int home = Match.penaltiesResults.Count(k => k.home && k.scored), away = Match.penaltiesResults.Count(k => !k.home && k.scored);
		Assert.Equal(Match.penaltiesResults.Count(k => k.home), aims);
		Assert.Equal(Match.penaltiesResults.Count(k => !k.home), dives);
		MatchPenaltiesBars bars = GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<MatchPenaltiesBars>();
		Assert.Equal(new[] { home, away }, bars.GetHomeAndAwayScore());
		Assert.Equal(away.ToString(), GameObject.Find("MatchCanvas/PenaltiesHeader/AwayPanel/Score").GetComponent<Text>().text);
		Assert.Equal(Match.tossWin, bars.coinFlipWinner);
		Assert.True(RunUntil(() => EngineLoop.FindExisting("MatchCanvas/MatchEndScreen(Clone)") != null));
		Assert.NotNull(EngineLoop.FindExisting("MatchCanvas/MatchEndScreen(Clone)/" + (home > away ? "HomePanel/HomeWinner" : "AwayPanel/AwayWinner")));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AGoalIsReplayedFromItsKickOnTheReplayCameraAndTheLiveTimeComesBack()
	{
		StartMatch();
		// The engine plays on (the user's side too, untouched) until its side scores; shortly after, the replay starts.
		float live = 0f, scored = 0f;
		Assert.True(Until(() =>
		{
			scored = Match.engineState == 7 && scored == 0f ? Now : scored;
			live = Logged("[Photon] event 2") ? live : Now;
			return Logged("[Photon] event 2");
		}, 200, 10));
		int[] score = { Match.matchStats.teams["home"].score, Match.matchStats.teams["away"].score };
		// Rewound to the kick: the ball is on its way, not yet in the net.
		Assert.True(Now < scored);
		Assert.True(System.Math.Abs(Match.ball.getPosition(Se.GetLiveTime()).vx) < 50f);
		// Replays run at 0.7 of the speed, on the replay camera throughout; at the replay's end the live time is
		// back, and the match goes on to its kick-off.
		Camera replay = EngineLoop.FindExisting("ReplayCamera/Gimble/Camera").GetComponent<Camera>();
		Frames(1);
		Assert.True(Until(() => !replay.enabled || Logged("[Photon] event 3"), 10));
		Assert.True(replay.enabled);
		Assert.Equal(live, Now, 3);
		Assert.True(Until(() => Match.engineState == 220, 5));
		Assert.Equal(score, new[] { Match.matchStats.teams["home"].score, Match.matchStats.teams["away"].score });
		Assert.True(Until(() => Se.GetMainCamera().enabled, 5));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABoostCardPlaysWhenItsSidesPowerIsAboveItsCostAndItsSlotTakesTheNextCard()
	{
		StartMatch();
		Transform slot = GameObject.Find("PackSlot1").transform;
		GameObject card = slot.GetChild(0).gameObject;
		int id = card.GetComponent<BoostCardController>().cardID;
		int next = GameObject.Find("NextPackSlot").transform.GetChild(0).GetComponent<BoostCardController>().cardID;
		string path = "MatchCanvas/HomeMatchSlots/BoostCards/PackSlot1/" + card.name;

		Match.teams["home"].power = Se.getPowerCost(id) - 1;
		Pointer("tap " + path);
		Pointer("press ValidPlayZone 540 960");
		Frames(1);
		Assert.Contains("Not enough energy!", EngineLoop.Log);
		Assert.Same(card, slot.GetChild(0).gameObject);

		Match.teams["home"].power = Se.getPowerCost(id) + 1;
		Frames(2);
		Assert.Equal(1f, Match.teams["home"].power);
		Assert.Equal(next, slot.GetChild(slot.childCount - 1).GetComponent<BoostCardController>().cardID);
		// The label stands where the card was put, in the canvas's units.
		Text label = GameObject.Find("MatchCanvas").GetComponentsInChildren<Text>().Last(t => t.name.StartsWith("PowerUpTextPrefab"));
		Vector2 at = label.GetComponent<RectTransform>().anchoredPosition;
		Assert.Equal(540f * 375f / Screen.width, at.x, 3);
		Assert.Equal(960f * 667f / Screen.height, at.y, 3);

		// The new card, tapped itself and played within the second (the card before it still fading out): it goes, the next takes its place.
		CardInputHandler again = slot.GetChild(slot.childCount - 1).GetComponent<CardInputHandler>();
		int after = GameObject.Find("NextPackSlot").transform.GetChild(0).GetComponent<BoostCardController>().cardID;
		Match.teams["home"].power = 10f;
		again.OnPointerDown(null);
		((UnityEngine.EventSystems.IPointerUpHandler)again).OnPointerUp(null);
		Pointer("press ValidPlayZone 540 960");
		Frames(40);
		Assert.Equal(new[] { after }, slot.Cast<Transform>().Select(t => t.GetComponent<BoostCardController>().cardID));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AwayTheControlsActForTheAwaySide()
	{
		StartMatch(false);
		Assert.False(Se.IsHome);
		// The user's circles carry his abilities' costs; the card markers go to his players.
		PlayerAbility ability = GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>().GetAbilityForPlayer(3, 0);
		Assert.Equal(ability.GetAbilityCost().ToString(), Se.GetDetailsController(3, 1).transform.Find("PlayerCircleCanvas/AbilityCost").GetComponent<Text>().text);
		Pointer("release MatchCanvas/HomeMatchSlots/PowerCards/Card1");
		Assert.NotNull(EngineLoop.FindExisting("PitchHolder/PitchPlayer2Sprite2/PlayerDetailsPrefab(Clone)/UsableMarker"));

		// A boost card spends the away side's power.
		Match.teams["home"].power = 0f;
		Match.teams["away"].power = 10f;
		Transform slot = GameObject.Find("AwayPackSlot1").transform;
		GameObject card = slot.GetChild(0).gameObject;
		Pointer("tap MatchCanvas/AwayBoostCards/AwayPackSlot1/" + card.name);
		Pointer("press ValidPlayZone 540 960");
		Frames(2);
		Assert.DoesNotContain("Not enough energy!", EngineLoop.Log);
		Assert.NotSame(card, slot.GetChild(slot.childCount - 1).gameObject);
		Assert.Equal(10f - Se.getPowerCost(card.GetComponent<BoostCardController>().cardID), Match.teams["away"].power);

		// The engine's side (home) plays from its own hand, with its own power.
		Match.teams["home"].power = 10f;
		Transform botSlot = GameObject.Find("PackSlot2").transform;
		int botCost = Se.getPowerCost(botSlot.GetChild(0).GetComponent<BoostCardController>().cardID);
		int botNext = GameObject.Find("NextPackSlot").transform.GetChild(0).GetComponent<BoostCardController>().cardID;
		Se.PlayBotCardFromHand(2);
		Assert.Equal(botNext, botSlot.GetChild(botSlot.childCount - 1).GetComponent<BoostCardController>().cardID);
		Assert.Equal(10f - botCost, Match.teams["home"].power);

		// A pass (the ability card chosen above put back): its zone is drawn on the team-mate tapped.
		Pointer("release MatchCanvas/HomeMatchSlots/PowerCards/Card1");
		Assert.True(Until(() => InPlay("away")));
		int mate = Match.teams["away"].players.Keys.First(s => s > 1 && s != Match.playerOnBall);
		Pointer("press " + Hitbox("PitchPlayer2Sprite" + (mate - 1)));
		Assert.True(Taken("requestPass(1, " + mate + ")"));
		Assert.True(Vector3.Distance(Se.pitchToWorld(At(Match.teams["away"].players[mate])), GameObject.Find("PitchHolder/PassCircle").transform.localPosition) < 0.01f);
		Frames(1);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
