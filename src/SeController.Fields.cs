using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SeController's fields. Public are those other classes read or write (the engine, the realtime layer,
/// the input and tutorial code) and the inspector values a scene file sets: prefabs, materials and the
/// pitch and camera tuning, given here as the match scene sets them.
/// </summary>
public partial class SeController : MonoBehaviour {

	// Squad slots per side: fixture players 1 (the keeper) to NUM_PLAYERS are built.
	public const int NUM_PLAYERS = 12;

	// Engine handles and clock
	cSoccerEngine sm;
	cMatch match;
	cBall ball;
	cTeam team;
	cTeam searchedTeam;
	cPlayer player;
	cPlayer searchedPlayer;
	v3d pos;
	v3d ballPos;
	v3d lockedPos;
	float time;
	float dt;
	float liveTime;
	float liveMatchTime;
	float playbackEndTime;
	int timeInt;
	int timeIntPrev;
	float matchSpeed;
	int updateFunctionCallCount;
	int debugSeed;
	bool inPlayback;
	// The engine steps only while time is before pauseTime; the engine sets it (cMatch.setController).
	public float pauseTime;
	public bool enginePaused;
	bool lastPausedState;
	System.Random globalRand = new System.Random ();
	double randomNum;
	int randomFrustration;
	float prevClock;
	// The clock when the match was rejoined (the start clock otherwise): the 30-second warning needs more than 30.
	float rejoinTime = cMatch.MATCH_SECONDS;
	bool matchEnded;
	bool penaltiesStarted;
	bool maxGoalWinDisplayed;
	bool coinTossRequired;
	bool flipPitch;

	// The local user's side, as the realtime layer set it for this match.
	bool isHome {
		get { return GameManager.instance.gameData.mpData.isHome; }
	}
	public bool IsHome {
		get { return isHome; }
	}
	public bool IsSpectator {
		get { return GameManager.instance.gameData.mpData.isSpectating; }
	}

	// Pitch geometry and camera tuning: the pitch quad is 6 x 8 units for the 104 x 78 pitch, seen by a
	// camera tilted 20 degrees; the camera follows the ball by a tenth of its pitch position.
	public float length = 8f;
	public float cameraCos = 0.9397f;
	public float width = 6f;
	public float zPos = 10f;
	public float realPitchLength = 104f;
	public float realPitchWidth = 78f;
	public float pitchScaleY = 1f;
	public float xScale = 1f;
	public float xOffset = 0f;
	public float yScale = 1f;
	public float yOffset = 0f;
	public float playerOffsetY = 0f;
	float pitchWidth;
	float pitchHeight;
	public float matchHeightScale = 1f;
	public float halfwayLineOffset = 0f;
	public float cameraLimitX = 0.15f;
	public float cameraLimitY = 1.4f;
	public float cameraYOffset = 0f;
	public float cameraMoveDistanceMultiplier = 10f;
	public float cameraPosVerticalMultiplier = 10f;
	public float cameraNegVerticalMultiplier = 10f;
	public float topLimitOffset = 0f;
	public float bottomLimitOffset = 0f;
	float dampedCameraPosX;
	float dampedCameraPosY;
	Vector3 smoothCamVelocity;

	// Cameras and camera events
	GameManager gm;
	Camera mainCam;
	Camera shootingCam;
	Camera goalkeeperCam;
	Camera replayCam;
	CameraMode currentCameraMode;
	CameraMode requestedCameraMode;
	bool cameraEventFinished;
	bool instantCameraEvent;
	bool longCameraEvent;
	// A return to the default camera (SwitchAfterDelay) is under way.
	bool cameraReturning;
	// Who takes the shot that the shot cameras show; set when a shot pause starts.
	public int playerDoingShot;
	public bool homeTeamDoingShot;

	// Scene objects and UI components
	bool gloFlag;
	GameObject shootUI3D;
	GameObject keeperUI3D;
	GameObject pensCoinFlip;
	CoinFlipController coinFlipController;
	GameObject countdownTimer;
	GameObject passTargetZone;
	GameObject pitchShootButton;
	Transform pitchShootButtonTutPointer;
	Transform pitchShootSwipeTutPointer;
	Transform pitchGKSwipeTutPointer;
	Transform pitchShootButtonFill;
	ParticleSystem pitchShootButtonFlames;
	ParticleSystem moscowSnow;
	GameObject target;
	GameObject fingerTrail;
	GameObject tackleResolutionBar;
	GameObject currentPopup;
	SwingometerController shootingMeterController;
	PauseTimerController topPauseTimerController;
	PauseTimerController buttonPauseTimerController;
	TackleResolution tackleResolutionController;
	MatchTacticsController tacticsController;
	PitchInputHandler pitchInput;
	MatchCardCycler cardController;
	PlayerBottomBarController playerController;
	PlayerBottomBarController oppPlayerController;
	AbilityButtonController abilitiesButtons;
	CrowdUVAnimator crowdAnim;
	PlayerDetailsCircleController shootingOppPlayerCircle;
	float screenWidthScale;
	float screenHeightScale;
	bool runOnce = true;

	// Ball
	GameObject ballObj;
	Transform ballVisual;
	Transform ballShadow;
	Transform ballParticles;
	Transform ballLookObj;
	Quaternion ballRot;
	Vector3 ballSmallPos;
	bool rotateBall;
	// The ball is hidden until the engine puts it in play (and when it forces it hidden).
	public bool showBall;
	public bool forceHideBall;
	Animator lastPlayerHoldingBall;
	bool throwingBall;

	// Audio
	GameObject ap;
	AudioSource asource;
	AudioSource asource2;
	AudioSource backgroundAudioSource;
	MatchAudioController mac;
	float sfxVolume;
	float missSoundLastPlayed;

	// Colours and materials
	Color homeColour;
	Color awayColour;
	Color[] fitnessColour;
	public Material homeTeamHighlightMaterial;
	public Material awayTeamHighlightMaterial;
	public Material yellowTeamHighlightMaterial;
	Material homeTeamHighlightMaterialCopy;
	Material awayTeamHighlightMaterialCopy;
	public Material ballYellowMat;
	public Material arrowedLineMat;

	// Prefabs
	public GameObject newBallPrefab;
	public GameObject tapPreview;
	public GameObject playerDetailsPrefab;
	public GameObject fingerTrailPrefab;
	public GameObject pitchPrefab;
	public GameObject tackleResolutionBarPrefab;
	public GameObject playerPreview;
	public GameObject countDownPopup;
	public GameObject goalPopup;
	public GameObject savedPopup;
	public GameObject missedPopup;
	public GameObject hitPostPopup;
	public GameObject timeoutPopup;
	public GameObject popUpGameText;
	public GameObject pitchPoint;
	public GameObject powerupCircle;
	public GameObject powerUpTextPrefab;

	// Player objects, per-slot arrays (slot = shirt - 2, the keepers apart) and possession state
	GameObject team1Keeper;
	GameObject team2Keeper;
	GameObject team1KeeperPlayerDetails;
	GameObject team2KeeperPlayerDetails;
	PlayerDetailsCircleController team1KeeperPlayerDetailsController;
	PlayerDetailsCircleController team2KeeperPlayerDetailsController;
	GameObject[] team1Players = new GameObject[NUM_PLAYERS];
	GameObject[] team2Players = new GameObject[NUM_PLAYERS];
	GameObject[] team1PlayerPlayerDetails = new GameObject[NUM_PLAYERS];
	GameObject[] team2PlayerPlayerDetails = new GameObject[NUM_PLAYERS];
	PlayerDetailsCircleController[] team1PlayerPlayerDetailsController = new PlayerDetailsCircleController[NUM_PLAYERS];
	PlayerDetailsCircleController[] team2PlayerPlayerDetailsController = new PlayerDetailsCircleController[NUM_PLAYERS];
	float[] team1PlayerSpeeds = new float[NUM_PLAYERS];
	float[] team2PlayerSpeeds = new float[NUM_PLAYERS];
	float[] team1PlayerRotations = new float[NUM_PLAYERS];
	float[] team2PlayerRotations = new float[NUM_PLAYERS];
	GameObject[] playerGhosts = new GameObject[NUM_PLAYERS + 1];
	Material[] playerGhostLineMats = new Material[NUM_PLAYERS + 1];
	GameObject[] visionGhosts = new GameObject[2];
	Material[] visionGhostLineMats = new Material[2];
	int[][] homeFormation;
	int[][] awayFormation;
	int homeFormationIndex;
	int awayFormationIndex;
	Animator keeperAnimator;
	bool keeperDiving;
	bool keeperTakingPen;
	float keeper1LockAngle;
	float keeper2LockAngle;
	GameObject lastInPossession;
	GameObject lastHighlightedPlayer;
	int[] closestYourPlayers;
	int[] closestOppPlayers;
	public float fadeDeadzone = 2f;
	public float fadeDistance = 4f;
	public int playerCircleFadeModulus = 5;
	int abilityCounter;
	int justSubbed;
	float justSubbedCountdown;
	bool ghostVisible;
	bool passTargetVisible;
	bool transitioningPlayers;
	int lastPlayerInControl;
	int teamLastInPossession;
	int playerLastInPossession;
	int lastClosestPlayer;
	int barOverridingPlayerNum;
	bool showingAbilityOnButtons;
	bool passShootButtonsShown;
	// Set by the tutorial.
	public bool tutorialTackleButtonsHidden;

	// Shot, pause and tutorial flags
	bool shotMade;
	bool shotMessageShown;
	bool shotHappened;
	bool shotPaused;
	bool shooting3D;
	bool oppositionShooting;
	bool goalScored;
	bool tacticsPause;
	bool freeBallTransition;
	bool pauseMovementVisuals;
	bool lockedShooter;
	bool unlockingShooter;
	int lockedShooterShirtNum;
	string lockedShooterTeam;
	bool shotDirectionSet;
	int shotDirection;
	float timeSinceShotDirectionGiven;
	// Seconds a shot direction given on the pitch stays set.
	public float shotDirectionTime = 2f;
	int countdownPopupValue;
	// Set by the tackle and tutorial code.
	public bool slowTackleState;
	public bool tutorialShootHide;
	bool barVisible;
	bool lastBallInHalf;
	bool lastBallInBox;
	bool shootButtonVisible;
	// Queued by the engine: the keeper dives or catches when the ball comes near.
	public KeeperAnimation queuedKeeperAnim;
}
