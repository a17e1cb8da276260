using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The player's controls in a match started from the menu, delivered as the host delivers them (clicks,
// pointer presses and releases); the engine's side of each command is the engine's own tests'.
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

	// The local side (home) has the ball at shirt on the ball.
	static void HomeOnBall(int shirt)
	{
		Match.teamInPlay = Match.nextTeamInPlay = "home";
		Match.playerOnBall = Match.nextPlayerOnBall = shirt;
	}

	[Fact]
	public void TouchesOnThePitchBecomeTheEnginesCommandsWithTheirPreviews()
	{
		StartMatch();
		HomeOnBall(3);

		// A press shows the ghost of the player on the ball running to the point; the release dribbles there.
		Pointer("press PitchInput" + At(20f, 10f));
		GameObject ghost = Se.GetPlayerGhost(3);
		Assert.True(ghost.activeSelf);
		Assert.True(Vector3.Distance(Se.pitchToWorld(new v3d(20f, 10f, 0f)), ghost.transform.localPosition) < 0.001f);
		Pointer("release PitchInput" + At(20f, 10f));
		Assert.True(Logged("PitchInput: requestDribble(0, (20, 10))"));

		// A tap on a team-mate passes to him; a swipe towards the goal shoots only when a shot is on.
		Pointer("press " + Hitbox("Player104"));
		Assert.True(Logged("PitchInput: requestPass(0, 4)"));
		Pointer("press PitchInput" + At(0f, 0f));
		Pointer("release PitchInput" + At(30f, 0f));
		Assert.Equal(Se.IsShootingValidCurrently(), Logged("PitchInput: requestShot(0)"));

		// The opponent on the ball: a tap on him (or near the ball) is a tackle by the nearest player.
		Match.teamInPlay = Match.nextTeamInPlay = "away";
		Match.playerOnBall = Match.nextPlayerOnBall = 3;
		Pointer("press " + Hitbox("PitchPlayer2Sprite2"));
		Assert.True(Logged("PitchInput: requestTackle(0, "));

		// A free ball: the nearest player runs to the point.
		Match.playerOnBall = Match.nextPlayerOnBall = 0;
		Match.ball.player = null;
		Assert.True(Se.IsFreeBall());
		int nearest = Match.teams["home"].getClosestPlayers(new v3d(-30f, 0f, 0f))[0];
		Pointer("tap PitchInput" + At(-30f, 0f));
		Assert.True(Logged("PitchInput: requestRun(0, " + nearest + ", (-30, 0))"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnAbilityButtonArmsItsAbilityForTheNextCommandOnceItsSideHasThePower()
	{
		StartMatch();
		HomeOnBall(3);
		AbilityButtonController buttons = GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>();
		buttons.ShowPlayersAbilityButtons(3);
		PlayerAbility ability = buttons.GetAbilityForPlayer(3, 0);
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
		Assert.True(Logged("Ability " + name + " of 3 played"));
		Assert.Contains(name, EngineLoop.Log);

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

		Pointer("tap " + Hitbox("Player103"));
		Assert.True(Match.teams["home"].players.ContainsKey(6));
		Assert.False(Match.teams["home"].players.ContainsKey(3));
		Assert.Equal("Moreno", GameObject.Find(card + "/Name").GetComponent<Text>().text);
		Assert.False(GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>().SubSet());
		Frames(2);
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
		for (int change = 1; change <= 3; change++)
		{
			Click(button);
			Assert.True(tactics.tacticsModalVisible);
			Click("MatchCanvas/TacticsModal/Formation" + change);
			Assert.True(Logged("Tactics: requestFormation(0, " + change + ")"));
			Assert.False(tactics.tacticsModalVisible);
			Assert.Equal(3 - change, room.tacticsUses[0]);
			Frames(1);
			Assert.Equal((3 - change).ToString(), GameObject.Find(button + "/Count").GetComponent<Text>().text);
		}
		Assert.Equal(3, room.tacticsUses[1]);
		Assert.False(GameObject.Find(button).GetComponent<Button>().interactable);
		tactics.RequestTactics();
		Assert.False(tactics.tacticsModalVisible);
	}

	[Fact]
	public void TheSwingometersShotTakesItsAccuracyFromWhereTheArrowIs()
	{
		StartMatch();
		HomeOnBall(3);
		Se.ShowShotPauseVisuals(20f, 0, 60f);
		SwingometerController meter = GameObject.Find("MatchCanvas/ShotAimer").GetComponent<SwingometerController>();
		Assert.True(meter.IsOnScreen() && meter.IsSwinging());
		// One sweep a second from the shooter's end: after 0.7 s the arrow is past his zone (0 to 0.6),
		// halfway to the keeper's (0.8 to 1).
		Frames(21);
		Assert.Equal(0.5f, meter.Accuracy(), 2);
		GameObject.Find("MatchCanvas/ShotAimer/AimerShootButton").SendMessage("SwingometerButtonClicked");
		Assert.True(Logged("Swingometer: shotAim(0, 0.50, 1.00)"));
		Assert.False(meter.IsSwinging());
		Assert.True(Se.GetShootingCamera().enabled);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheShotAndKeeperSwipesAimInTheirViews()
	{
		StartMatch();
		HomeOnBall(3);
		Se.ShowShotPauseVisuals(20f, 0, 60f);
		Frames(1);
		// Straight up and long: full power, but power beyond the shooter's 60 costs accuracy.
		Pointer("press PitchSwipe 0 0");
		Pointer("release PitchSwipe 0 3");
		Assert.True(Logged("PitchSwipe: shotAim(0, 0.60, 1.00)"));
		Assert.Equal(1f, GameObject.Find("MatchCanvas/3DShootUI/ShotPowerBar/Fill").GetComponent<Image>().fillAmount);
		Se.HideShotPauseVisuals();
		Frames(40);

		Match.teamInPlay = "away";
		Se.ShowShotPauseVisuals(60f, 1, 70f);
		Frames(1);
		Assert.True(Se.GetGoalkeeperCamera().enabled);
		// A finger down before the pause is lifted first; then a swipe to the keeper's left.
		Pointer("release KeeperSwipe 0 0");
		Assert.False(Logged("KeeperSwipe"));
		Pointer("press KeeperSwipe 0 0");
		Pointer("release KeeperSwipe -2 0");
		Assert.True(Logged("KeeperSwipe: keeperAim(0, -1.00, 0.67)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheTackleBarRunsToTheResultAndHides()
	{
		StartMatch();
		cPlayer home = Match.teams["home"].players[3];
		cPlayer away = Match.teams["away"].players[2];
		Se.ShowTackleBar(new TackleResolution.TackleInfo { homePlayer = home, awayPlayer = away, homeAttr = 70f, awayAttr = 40f, homeOnBall = false, homeWins = true });
		Transform bars = GameObject.Find("PitchHolder/TackleResolutionBarPrefab(Clone)/Bars/BarsHolder").transform;
		Assert.Equal(0f, bars.Find("BarLeft").localScale.x);
		Frames(60);
		Assert.Equal(1f, bars.Find("BarLeft").localScale.x);
		Assert.Equal(0f, bars.Find("BarRight").localScale.x);
		Assert.True(home.currentObject.transform.GetChild(0).GetComponent<Animator>().GetBool("Tackle"));
		Se.HideTacklebarOnPitch();
		Assert.Null(EngineLoop.FindExisting("PitchHolder/TackleResolutionBarPrefab(Clone)/Bars"));
	}

	[Fact]
	public void ThePenaltyBarsShowTheShootOutsKicks()
	{
		StartMatch();
		Match.tossWin = 1;
		Se.CoinTossNeeded();
		Assert.Equal("Training", GameObject.Find("MatchCanvas/PensCoinFlip/WinnerText").GetComponent<Text>().text);
		Match.penaltiesResults.Add(new cMatch.PenaltyKick { home = false, scored = true });
		Match.penaltiesResults.Add(new cMatch.PenaltyKick { home = true, scored = false });
		Match.penaltiesResults.Add(new cMatch.PenaltyKick { home = false, scored = true });
		Match.penaltyUpdate = true;
		Frames(1);
		MatchPenaltiesBars bars = GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<MatchPenaltiesBars>();
		Assert.Equal(new[] { 0, 2 }, bars.GetHomeAndAwayScore());
		Assert.Equal("2", GameObject.Find("MatchCanvas/PenaltiesHeader/AwayPanel/Score").GetComponent<Text>().text);
		Assert.True(GameObject.Find("MatchCanvas/PenaltiesHeader/AwayPanel/Kick2").activeSelf);
		Assert.Equal(1, bars.coinFlipWinner);
		Assert.NotNull(EngineLoop.FindExisting("MatchCanvas/GoalPopup(Clone)"));
	}

	[Fact]
	public void AReplayRewindsTheMatchAndRestoresItsTime()
	{
		StartMatch();
		Frames(30);
		float live = Se.GetLiveTime() + Match.time;
		Se.startPlayback(live - 1f, live - 0.5f);
		Assert.Equal(live - 1f, Se.GetLiveTime() + Match.time, 3);
		Frames(2);
		Assert.True(EngineLoop.FindExisting("ReplayCamera/Gimble/Camera").GetComponent<Camera>().enabled);
		// Replays run at 0.7 of the speed; when the replay's end is reached the live time is back.
		Assert.True(RunUntil(() => Logged("[Photon] event 3"), 5));
		Assert.Equal(live, Se.GetLiveTime() + Match.time, 3);
		Frames(10);
		Assert.True(Se.GetMainCamera().enabled);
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
		Assert.Equal(next, slot.GetChild(slot.childCount - 1).GetComponent<BoostCardController>().cardID);
		// The label stands where the card was put, in the canvas's units.
		Text label = GameObject.Find("MatchCanvas").GetComponentsInChildren<Text>().Last(t => t.name.StartsWith("PowerUpTextPrefab"));
		Vector2 at = label.GetComponent<RectTransform>().anchoredPosition;
		Assert.Equal(540f * 375f / Screen.width, at.x, 3);
		Assert.Equal(960f * 667f / Screen.height, at.y, 3);

		// The engine's side plays from its own hand.
		Transform botSlot = GameObject.Find("AwayPackSlot2").transform;
		BoostCardController botCard = botSlot.GetChild(0).GetComponent<BoostCardController>();
		int botNext = GameObject.Find("AwayNextPackSlot").transform.GetChild(0).GetComponent<BoostCardController>().cardID;
		Se.PlayBotCard(2, botCard.cardID, botCard.cardName, Se.getPowerCost(botCard.cardID));
		Assert.Equal(botNext, botSlot.GetChild(botSlot.childCount - 1).GetComponent<BoostCardController>().cardID);
		Frames(1);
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
		Assert.Empty(EngineLoop.Exceptions);
	}
}
