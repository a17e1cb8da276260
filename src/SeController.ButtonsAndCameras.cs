/*
 * Drives the in-match HUD and camera switching for SeController. Each UpdateButtons call shows or
 * hides the pitch shoot button, sets its fill and flame rate from GetShootButtonWeight, and
 * weights a keeper animator layer. It also redraws the ability buttons, but only when the ball or
 * play state changes. SwitchToShootingCamera and SwitchToGoalkeeperCamera shrink the players, slow
 * the snow, pause the crowd and turn a gimbal toward the goal; SwitchToDefaultCamera later waits
 * in a coroutine for the shot to resolve before undoing this. ToggleToCamera enables exactly one
 * of the four cameras and briefly turns off UI raycasting, while the debug markers, area tests and
 * coin toss read the same sm match state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public partial class SeController : MonoBehaviour
{
    /// <summary>
    /// Values are explicit; ToggleToCamera maps each one to a camera and sends any other value to
    /// the main camera.
    /// </summary>
    public enum CameraMode 
    { 
        DEFAULT = 0, 
        SHOOT = 1, 
        GOALKEEPER = 2,
        REPLAY = 3
    };


    public class CardData
    {
        public string cardName;
    }

    /// <summary>
    /// Pairs a keeper with how its dive should play: wrongway and catching flags, plus a distance
    /// that starts at 15 unless changed.
    /// </summary>
    public class KeeperAnimation
    {
        public cPlayer keeper;
        public bool wrongway;
        public bool catching;
        public float distanceToBall = 15;

        /// <summary>
        /// Leaves catching false; the three-argument overload is needed to set it.
        /// </summary>
        public KeeperAnimation(cPlayer player, bool wrong)
        {
            keeper = player;
            wrongway = wrong;
        }

        public KeeperAnimation(cPlayer player, bool catchit, bool wrong)
        {
            keeper = player;
            wrongway = wrong;
            catching = catchit;
        }
    }


    /// <summary>
    /// Called repeatedly. The lastBallInHalf, lastBallInBox, shotHappened, freeBallTransition and
    /// shotPaused fields remember the previous state, so ability buttons are redrawn only when
    /// something changes, not on every call.
    /// </summary>
    private void UpdateButtons()
    {
        // A positive vx is treated as the opponent's half.
        bool inOppHalf = match.ball.getPosition(liveTime).vx > 0;

        bool inOppBox = InOppArea();

        // The remembered value is updated only while this side's team is in play. A change that
        // happened during the other team's possession therefore still triggers a redraw once this
        // team has the ball again.
        if (lastBallInHalf != inOppHalf && match.teamInPlay == GetTeamTypeString(isHome))
        {
            abilitiesButtons.ShowPlayersAbilityButtons(match.playerOnBall);
            lastBallInHalf = inOppHalf;
        }
        if (lastBallInBox != inOppBox && match.teamInPlay == GetTeamTypeString(isHome))
        {
            abilitiesButtons.ShowPlayersAbilityButtons(match.playerOnBall);
            lastBallInBox = inOppBox;
        }

        // The button's visibility changes only on transitions, which keeps shootButtonVisible in
        // step with its active state.
        if (IsShootingValidCurrently())
        {
            if (!pitchShootButton.activeSelf)
            {
                pitchShootButton.SetActive(true);
                shootButtonVisible = true;
            }

            // The fill scale follows the weight directly; the flame emission uses a rescaled
            // weight.
            float weight = GetShootButtonWeight(false);
            pitchShootButtonFill.localScale = new Vector3(weight, weight, 0);

            ParticleSystem.EmissionModule emission = pitchShootButtonFlames.emission;

            // Maps weights 0.65–1.0 onto roughly 0–1. For example, 0.8 gives 0.15×2.86 ≈ 0.43, so
            // about 86 particles per second, and 1.0 gives about 200.
            weight = (weight - 0.65f) * 2.86f;
            emission.rateOverTime = 200 * weight;

            //keeper
            weight = GetShootButtonWeight(true);
            // The keeper's weight gets the same rescale and is then cut to about 80%, so 1.0
            // becomes roughly 0.8 and layer 4 never reaches full strength.
            weight = (weight - 0.65f) * 2.86f;
            weight *= 0.8f;
            // When this side's team is in play, team2Keeper's layer 4 is driven, otherwise
            // team1Keeper's; the other keeper keeps whatever weight it last had.
            if (match.teamInPlay == GetTeamTypeString(isHome))
            {
                team2Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(4, weight);
            }
            else
            {
                team1Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(4, weight);
            }
        }
        else
        {
            
            if (pitchShootButton.activeSelf)
            {
                pitchShootButton.SetActive(false);
                shootButtonVisible = false;
            }

            // With no valid shot, layer 4 is cleared on both keepers.
            team1Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(4, 0);
            team2Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(4, 0);
        }


        // This runs after the hide above, so with gloFlag set and the shooting meter on screen the
        // button is shown again in the same call.
        if (gloFlag)
        {
            if (shootingMeterController.IsOnScreen())
            {
                if (!pitchShootButton.activeSelf)
                {
                    pitchShootButton.SetActive(true);
                    shootButtonVisible = true;
                }
            }
        }


        // Pressing "c" fires the shot through pitchInput with zero inputs, but only when a shot
        // would be valid.
        if (Input.GetKeyDown("c"))
        {
            if (IsShootingValidCurrently())
            {
                pitchInput.ShootButtonLogic(true, 0, 0, 0, 0);//AI doing shot for this player
            }
        }


        // The three blocks below share one pattern: redraw the ability buttons once when a
        // condition turns true, then clear the flag when it turns false so the next rise redraws
        // again.
        if (match.teamInPlay == GetTeamTypeString(isHome))
        {
            if (BallJustKicked())
            {
                if (!shotHappened)
                {
                    abilitiesButtons.ShowPlayersAbilityButtons(match.playerOnBall);
                    shotHappened = true;
                }
            }
            else
            {
                if (shotHappened)
                {
                    shotHappened = false;
                }
            }



            if (IsFreeBall())
            {
                if (!freeBallTransition)
                {
                    abilitiesButtons.ShowPlayersAbilityButtons(match.playerOnBall);
                    freeBallTransition = true;
                }
            }
            else
            {
                if (freeBallTransition)
                {
                    freeBallTransition = false;
                }
            }


            if (IsInShootPause())
            {
                if (!shotPaused)
                {
                    abilitiesButtons.ShowPlayersAbilityButtons(match.playerOnBall);
                    shotPaused = true;
                }
            }
            else
            {
                if (shotPaused)
                {
                    shotPaused = false;
                }
            }
        }

    }



    /// <summary>
    /// Returns at once; the restore itself happens in the SwitchAfterDelay coroutine.
    /// </summary>
    private void SwitchToDefaultCamera()
    {
        StartCoroutine(SwitchAfterDelay());
    }

    /// <summary>
    /// Restores snow speed and crowd at once, then polls every 0.1 s until cameraEventFinished is
    /// true. If that flag is already true on entry, the loop is skipped and the current
    /// longCameraEvent and instantCameraEvent values choose the delay. Every path ends with the
    /// default camera, full-size players and the 3D shoot and keeper UI hidden.
    /// </summary>
    IEnumerator SwitchAfterDelay()
    {
        SetMoscowSnowSpeed(1.0f);

        if (crowdAnim == null)
            crowdAnim = GameObject.FindObjectOfType<CrowdUVAnimator>();
        if (crowdAnim != null)
            crowdAnim.SetCrowdPaused(false);

        float countTime = 0;
        while (cameraEventFinished == false)
        {
            yield return new WaitForSeconds(0.1f);

            // The shot counts as resolved once the ball holder or the team in play differs from
            // the recorded shooter.
            if (sm.match.playerOnBall != playerDoingShot || ((sm.match.teamInPlay == "home" ? true : false) != homeTeamDoingShot))
            {
                cameraEventFinished = true;
                // Player 1 on the ball leads to the one-second delay instead of an instant return.
                if (sm.match.playerOnBall == 1)//keeper getting free kick
                    instantCameraEvent = false;
                else
                    instantCameraEvent = true;
            }

            // Gives up after roughly one second of polling and clears both flags, so the
            // one-second delayed path is taken.
            countTime += 0.1f;
            float maxWaitTime = 1;
            if (countTime > maxWaitTime)
            {
                cameraEventFinished = true;
                longCameraEvent = false;
                instantCameraEvent = false;
            }
        }

        // Layer 5 on both keeper animators is reset before the camera returns.
        team2Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(5, 0);
        team1Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(5, 0);

        // Delays are 2 s for a long event, 1 s when not instant, and none when instant.
        if (longCameraEvent)
        {
            yield return new WaitForSeconds(2);
            ToggleToCamera(CameraMode.DEFAULT);
            AdjustPlayerScales(1);
            currentCameraMode = CameraMode.DEFAULT;
        }
        else if (!instantCameraEvent)
        {
            yield return new WaitForSeconds(1);
            ToggleToCamera(CameraMode.DEFAULT);
            AdjustPlayerScales(1);
            currentCameraMode = CameraMode.DEFAULT;
        }
        else
        {
            //its instant
            ToggleToCamera(CameraMode.DEFAULT);
            AdjustPlayerScales(1);
            currentCameraMode = CameraMode.DEFAULT;
        }
        // All event flags are cleared here so the next shot starts from a clean state.
        instantCameraEvent = false;
        longCameraEvent = false;
        cameraReturning = false;
        shootUI3D.SetActive(false);
        keeperUI3D.SetActive(false);

        // These trails are started by the switch-in methods; stopping them here leaves them idle
        // until the next shot.
        GameObject.Find("ShootingCamera/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail").GetComponent<ParticleSystem>().Stop();
        GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail").GetComponent<ParticleSystem>().Stop();
        shotMessageShown = false;
        shotMade = false;
    }

    /// <summary>
    /// Scales the first child of each keeper and player. Null player slots are skipped, but both
    /// keepers must exist. The default view uses 1 and the 3D views use 0.65.
    /// </summary>
    private void AdjustPlayerScales(float scale)
    {
        team1Keeper.transform.GetChild(0).localScale = new Vector3(scale, scale, scale);
        team2Keeper.transform.GetChild(0).localScale = new Vector3(scale, scale, scale);
        for (int j = 0; j < team1Players.Length; j++)
        {
            if (team1Players[j] != null)
                team1Players[j].transform.GetChild(0).localScale = new Vector3(scale, scale, scale);
        }
        for (int j = 0; j < team2Players.Length; j++)
        {
            if (team2Players[j] != null)
                team2Players[j].transform.GetChild(0).localScale = new Vector3(scale, scale, scale);
        }
    }

    private void SwitchToShootingCamera()
    {
        ToggleToCamera(SeController.CameraMode.SHOOT);
        AdjustPlayerScales(0.65f);
        SetMoscowSnowSpeed(0.1f);

        CrowdUVAnimator crowd = GameObject.FindObjectOfType<CrowdUVAnimator>();
        if (crowd != null)
            crowd.SetCrowdPaused(true);

        GameObject.Find("ShootingCamera/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail").GetComponent<ParticleSystem>().Play();

        GameObject shootingCamRig = GameObject.Find("ShootingCamera");
        shootingCamRig.transform.position = ballObj.transform.position;//for each shot point this camera to ball and then adjust slightly
        shootingCamRig.transform.localPosition += new Vector3(0, -0.016f, 0);//because height of ball is 0.016
        // The camera is snapped to the CamTarget position and its smoothing velocity is zeroed, so
        // no motion carries over from the previous shot.
        shootingCam.transform.localPosition = GameObject.Find("ShootingCamera/Gimble/CamTarget").transform.localPosition;
        smoothCamVelocity = new Vector3(0, 0, 0);

        GameObject.Find("ShootingCamera/Gimble/BallAnchor").transform.position = ballSmallPos;

        Vector3 goalForward = GameObject.Find("3DPitch/GoalTarget").transform.forward;
        // toGoal uses the rig position set above, so that move must come first.
        Vector3 toGoal = (GameObject.Find("3DPitch/GoalTarget").transform.position - shootingCamRig.transform.position).normalized;

        // Vector2.Angle gives an unsigned 0–180° angle in the x–y plane, and a positive cross z
        // makes it negative. For example, 30° with cross z > 0 becomes 360−30 = 330, then folds to
        // −30; exactly 180 stays 180.
        float rotDeg = Vector2.Angle(goalForward, toGoal);
        if (Vector3.Cross(goalForward, toGoal).z > 0)
        {
            rotDeg = 360 - rotDeg;
            if (rotDeg > 180.0f)
                rotDeg = -360 + rotDeg;
        }

        Transform gimbal = GameObject.Find("ShootingCamera/Gimble").transform;
        // Only the gimbal's yaw is replaced; its x and z rotation are kept.
        gimbal.localEulerAngles = new Vector3(gimbal.localEulerAngles.x, rotDeg, gimbal.localEulerAngles.z);


        shootUI3D.SetActive(true);
        // Starts a 2.5 s timer for this side.
        shootUI3D.transform.Find("ShotTimerCircle").GetComponent<PauseTimerController>().StartTimer(true, isHome, 2.5f);
        shootUI3D.transform.Find("ShotPowerBar").GetComponent<ShotPowerBar>().ResetBar();
        keeperUI3D.SetActive(false);


        GameObject.Find("MatchCanvas/3DShootUI/ShotPowerBar/ShootingAttrBox").SetActive(true);

        cPlayer playerOnBallEntity = sm.match.teams[GetTeamTypeString(isHome)].players[GetPlayerOnBall()];

        // The speed readout is cleared and hidden until a new value is set.
        GameObject.Find("MatchCanvas/3DShootUI/BallSpeedIndicator/SpeedText").GetComponent<UnityEngine.UI.Text>().text = "-";
        GameObject.Find("MatchCanvas/3DShootUI/BallSpeedIndicator").GetComponent<CanvasGroup>().alpha = 0;


        GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>().RedrawPlayerAbilities();

        shootingCam.GetComponent<Animator>().SetBool("Reset", true);
    }

    private void SwitchToGoalkeeperCamera()
    {
        ToggleToCamera(SeController.CameraMode.GOALKEEPER);
        AdjustPlayerScales(0.65f);
        SetMoscowSnowSpeed(0.1f);

        CrowdUVAnimator crowd = GameObject.FindObjectOfType<CrowdUVAnimator>();
        if (crowd != null)
            crowd.SetCrowdPaused(true);

        // The trail is restarted through a coroutine rather than played directly.
        StartCoroutine(ShowGoalkeeperBallTrail());


        GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor").transform.position = ballSmallPos;

        GameObject keeperCamRig = GameObject.Find("GoalkeeperCamera");
        // goalBackward is reversed and toRig runs from the ball to the rig, mirroring the shooting view. The
        // signed-angle folding below works the same way.
        Vector3 goalBackward = GameObject.Find("3DPitch/GoalTarget").transform.forward * -1;
        // Measured from the ball's ballSmallPos to the gimbal, not to the rig root.
        Vector3 toRig = (keeperCamRig.transform.Find("Gimble").transform.position - ballSmallPos).normalized;

        float rotDeg = Vector2.Angle(goalBackward, toRig);
        if (Vector3.Cross(goalBackward, toRig).z > 0)
        {
            rotDeg = 360 - rotDeg;
            if (rotDeg > 180.0f)
                rotDeg = -360 + rotDeg;
        }

        Transform gimbal = GameObject.Find("GoalkeeperCamera/Gimble").transform;
        gimbal.localEulerAngles = new Vector3(gimbal.localEulerAngles.x, rotDeg, gimbal.localEulerAngles.z);



        // Matches the shooting view's UI setup but uses the keeper timer and bar, and hides the
        // shooting UI.
        keeperUI3D.SetActive(true);
        keeperUI3D.transform.Find("KeeperTimerCircle").GetComponent<PauseTimerController>().StartTimer(true, isHome, 2.5f);
        keeperUI3D.transform.Find("KeeperPowerBar").GetComponent<ShotPowerBar>().ResetBar();
        shootUI3D.SetActive(false);


        goalkeeperCam.GetComponent<Animator>().SetBool("Reset", true);
    }

    /// <summary>
    /// Stops the trail, waits 0.2 s and plays it again, so a trail still running from before is
    /// cleared first.
    /// </summary>
    private IEnumerator ShowGoalkeeperBallTrail()
    {
        GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail").GetComponent<ParticleSystem>().Stop();

        yield return new WaitForSeconds(0.2f);

        GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail").GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Unlike the other 3D views, this leaves snow speed and crowd untouched and shows no UI; it
    /// reuses the goalkeeper rig's ball anchor.
    /// </summary>
    private void SwitchToReplayCamera()
    {
        ToggleToCamera(SeController.CameraMode.REPLAY);
        AdjustPlayerScales(0.65f);

        GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor").transform.position = ballSmallPos;
    }

    /// <summary>
    /// Only records the request and does not switch cameras itself. Spectators always get the
    /// default view.
    /// </summary>
    public void RequestCameraChange(CameraMode reqMode)
    {
        if (IsSpectator)
            reqMode = CameraMode.DEFAULT;
        requestedCameraMode = reqMode;
    }

    /// <summary>
    /// Disables all four cameras and their raycasters before enabling one, so exactly one camera is
    /// active afterwards.
    /// </summary>
    private void ToggleToCamera(CameraMode camMode)
    {
        mainCam.enabled = false;
        mainCam.GetComponent<Physics2DRaycaster>().enabled = false;

        shootingCam.enabled = false;
        shootingCam.GetComponent<PhysicsRaycaster>().enabled = false;

        goalkeeperCam.enabled = false;
        goalkeeperCam.GetComponent<PhysicsRaycaster>().enabled = false;

        replayCam.enabled = false;
        replayCam.GetComponent<PhysicsRaycaster>().enabled = false;

        Camera thisCam = null;
        switch (camMode)
        {
            case CameraMode.DEFAULT:
                thisCam = mainCam;
                break;
            case CameraMode.SHOOT:
                thisCam = shootingCam;
                break;
            case CameraMode.GOALKEEPER:
                thisCam = goalkeeperCam;
                break;
            case CameraMode.REPLAY:
                thisCam = replayCam;
                break;
            default:
                thisCam = mainCam;
                break;
        }

        // Both canvases render against the new camera. Their raycasters stay off until
        // ReEnableRaycaster runs 0.1 s later, so UI clicks are ignored during that gap.
        GameObject.Find("MatchCanvas").GetComponent<Canvas>().worldCamera = thisCam;
        GameObject.Find("MatchCanvas").GetComponent<GraphicRaycaster>().enabled = false;
        GameObject.Find("GeneralCanvas").GetComponent<Canvas>().worldCamera = thisCam;
        GameObject.Find("GeneralCanvas").GetComponent<GraphicRaycaster>().enabled = false;

        StartCoroutine(ReEnableRaycaster());

        thisCam.enabled = true;
        // The main camera carries a Physics2DRaycaster and the others a PhysicsRaycaster;
        // whichever one exists is enabled.
        if (thisCam.GetComponent<PhysicsRaycaster>() != null)
            thisCam.GetComponent<PhysicsRaycaster>().enabled = true;
        else
            thisCam.GetComponent<Physics2DRaycaster>().enabled = true;
    }

    IEnumerator ReEnableRaycaster()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject.Find("MatchCanvas").GetComponent<GraphicRaycaster>().enabled = true;
        GameObject.Find("GeneralCanvas").GetComponent<GraphicRaycaster>().enabled = true;
    }

    public Camera GetShootingCamera()
    {
        return shootingCam;
    }

    public Camera GetGoalkeeperCamera()
    {
        return goalkeeperCam;
    }

    /// <summary>
    /// Checks only the shooting camera, so it returns false in the goalkeeper view.
    /// </summary>
    public bool PitchCameraInUse()
    {
        return shootingCam.enabled;
    }

    public Camera GetMainCamera()
    {
        return mainCam;
    }

    public bool ShootOnScreenPhase()
    {
        return shootingMeterController.IsOnScreen();
    }

    /// <summary>
    /// True for the main view and also for the replay camera, since only the shooting and
    /// goalkeeper cameras are tested.
    /// </summary>
    public bool isOrthoView()
    {
        return !shootingCam.enabled && !goalkeeperCam.enabled;
    }

    public string GetYourKeeperModelName()
    {
        if (isHome)
        {
            return "KeeperSprite1";
        }
        else
        {
            return "KeeperSprite2";
        }
    }

    private void DrawDebugPoint(pitchDebugPoint pitchDebugPoint)
    {
        float baseHeight = 0.93f;
        // Height rises with vz divided by matchHeightScale: vz 2 with scale 1 gives 0.93 + 0.3 =
        // 1.23.
        float height = baseHeight + pitchDebugPoint.point.vz * 0.15f / matchHeightScale;
        Vector3 pos = pitchToWorld(pitchDebugPoint.point, height);
        GameObject point = Instantiate(pitchPoint, this.transform, false);
        // Reading .material gives the renderer its own material instance, and a copy of it becomes
        // the shared material, so each marker keeps its own colour.
        Material markerMaterial = point.transform.GetChild(0).GetComponent<MeshRenderer>().material;
        markerMaterial.color = pitchDebugPoint.color;
        point.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = new Material(markerMaterial);
        point.transform.localPosition = pos;
    }

    /// <summary>
    /// The colour stays yellow unless the second constructor is used.
    /// </summary>
    private class pitchDebugPoint
    {
        public v3d point;
        public Color color = new Color(1, 1, 0);

        public pitchDebugPoint(v3d p)
        {
            point = p;
        }

        public pitchDebugPoint(v3d p, Color c)
        {
            point = p;
            color = c;
        }
    }

    /// <summary>
    /// Each call creates a fresh set of markers under this object; nothing here removes earlier
    /// ones.
    /// </summary>
    public void DrawGoalDebugPoints()
    {
        List<pitchDebugPoint> points = new List<pitchDebugPoint>();

        points.Add(new pitchDebugPoint(sm.places.frontPost[0]));
        points.Add(new pitchDebugPoint(sm.places.frontPost[1]));

        points.Add(new pitchDebugPoint(sm.places.backPost[0]));
        points.Add(new pitchDebugPoint(sm.places.backPost[1]));

        points.Add(new pitchDebugPoint(sm.places.bottomCorner[0]));
        points.Add(new pitchDebugPoint(sm.places.bottomCorner[1]));

        points.Add(new pitchDebugPoint(sm.places.topCorner[0]));
        points.Add(new pitchDebugPoint(sm.places.topCorner[1]));




        // Post-top heights take z from goalSize indexed -1 for the [0] entries and 1 for the [1]
        // entries.
        v3d postTop = new v3d(sm.places.frontPost[0].vx, sm.places.frontPost[0].vy, sm.goalSize[-1].vz);
        points.Add(new pitchDebugPoint(postTop));

        postTop = new v3d(sm.places.frontPost[1].vx, sm.places.frontPost[1].vy, sm.goalSize[1].vz);
        points.Add(new pitchDebugPoint(postTop));




        postTop = new v3d(sm.places.backPost[0].vx, sm.places.backPost[0].vy, sm.goalSize[-1].vz);
        points.Add(new pitchDebugPoint(postTop));

        postTop = new v3d(sm.places.backPost[1].vx, sm.places.backPost[1].vy, sm.goalSize[1].vz);
        points.Add(new pitchDebugPoint(postTop));


        points.Add(new pitchDebugPoint(sm.places.centreSpot));

        // Four markers at y ±17: two at the back post's x and two 17 units in from it.
        points.Add(new pitchDebugPoint(new v3d(sm.places.backPost[1].vx, 17, 0)));
        points.Add(new pitchDebugPoint(new v3d(sm.places.backPost[1].vx, -17, 0)));
        points.Add(new pitchDebugPoint(new v3d(sm.places.backPost[1].vx - 17, 17, 0)));
        points.Add(new pitchDebugPoint(new v3d(sm.places.backPost[1].vx - 17, -17, 0)));



        float segs = 16;
        // Samples a circle of radius parameter 0.15 in steps of π/16. Points that pass
        // inPenaltyArea for side 1 are green; the rest are red.
        for (float i = 0; i < Mathf.PI * 2; i += Mathf.PI / segs)
        {
            v3d circlePoint = sm.GetPointOnCircle(0.15f, i);
            if (sm.inPenaltyArea(circlePoint, 1, 0.15f))
            {
                points.Add(new pitchDebugPoint(circlePoint, new Color(0.2f, 1, 0)));
            }
            else
            {
                points.Add(new pitchDebugPoint(circlePoint, new Color(1, 0.2f, 0)));
            }
        }


        for (int i = 0; i < points.Count; i++)
        {
            DrawDebugPoint(points[i]);
        }
    }

    public bool InOppArea()
    {
        v3d ballPosition = sm.match.ball.getPosition(GetLiveTime());
        // Side 1 for home and -1 for away picks which penalty area is tested.
        return sm.inPenaltyArea(ballPosition, IsHome ? 1 : -1, 0.15f);
    }

    private void SetMoscowSnowSpeed(float speed)
    {
        // Does nothing when there is no snow system.
        if (moscowSnow != null)
        {
            var main = moscowSnow.main;
            main.simulationSpeed = speed;
        }
    }


    /// <summary>
    /// The ball must be in the opposition half first. While the shooting meter is on screen the
    /// answer is false unless gloFlag is set. Otherwise any listed condition blocks the shot,
    /// including the ball already being inside the opponent's area.
    /// </summary>
    public bool IsShootingValidCurrently()
    {
        if (!IsInOppositionHalf())
        {
            return false;
        }

        if (!shootingMeterController.IsOnScreen() || gloFlag)
        {
            if (!IsInPossessionSimple() || IsInTacklePause() || goalScored || IsSpectator || tutorialShootHide ||
                BallJustKicked() || matchEnded || IsKickoffReturn() || shootingCam.enabled || sm.match.action == 8 ||
                IsFreeBall() || InOppArea() || penaltiesStarted)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public void ShotRequestWasInvalid(int teamID)
    {
        //revert shot icon because it bugged out
        bool clearUsedButton = false;

        // teamID 0 means home. The used button is cleared only when the failed request came from
        // this client's side: an away client clears it for teamID 1 and does nothing for teamID 0.
        bool homeRequested = teamID == 0 ? true : false;
        if (isHome)
        {
            if (homeRequested == true)
                clearUsedButton = true;
        }
        else
        {
            if (homeRequested == false)
                clearUsedButton = true;
        }

        if (clearUsedButton)
            GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>().ClearButtonUsed();
    }

    public void CoinTossNeeded()
    {
        // coinTossRequired makes this run only once; later calls do nothing.
        if (!coinTossRequired)
        {
            // tossWin 0 means home won, and the winner and loser colours and name follow from
            // that.
            Color colourWinner = sm.match.tossWin == 0 ? homeColour : awayColour;
            Color colourLoser = sm.match.tossWin == 0 ? awayColour : homeColour;

            String winnerName = sm.match.tossWin == 0 ? gm.gameData.mpData.GetHomeClubData().clubName : gm.gameData.mpData.GetAwayClubData().clubName;

            coinFlipController.SetupCoinColours(colourWinner, colourLoser);
            coinFlipController.SetupWinnerText(winnerName);
            coinFlipController.StartCoinFlip();

            coinTossRequired = true;
            GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<MatchPenaltiesBars>().coinFlipWinner = sm.match.tossWin;
        }
    }
}
