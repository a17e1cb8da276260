/*
 * Serializable club record filled from the server's JSON, holding currencies, progress, tutorial
 * state, pack timers and slots, match statistics and the club name.
 */
using System;

[Serializable]
public class ClubData
{
    public int cash;
    public int credits;
    public int gamePoints;
    public int level;
    public int managerPoints;
    public int clanRoleID;
    public int changeNameCounter;
    public int forceTutorial;
    public int newPlayerUpgrades;
    public int newPlayerCount;
    public int tournamentID;
    public int tournamentTypeID;
    public int tutorialWins;
    public int tutorialStage;
    public int tutorialComplete;
    public int freePackDate;
    public int goalPackDate;
    /// <summary>
    /// Goals collected toward the goal pack; at 20 or more, drawGoalPackButton lets the pack open.
    /// </summary>
    public int goalPackLevel;
    /// <summary>
    /// The request timer runs out 25200 seconds (21600 + 3600) after this time.
    /// </summary>
    public int playerRequestTime;
    /// <summary>
    /// Slot dates are unix seconds when unlocking started, and 0 means not started; a pack unlocks
    /// its level × 3600 seconds later, so a level 3 pack takes 10800 seconds.
    /// </summary>
    public int slot1PackDate;
    /// <summary>
    /// A level of 0 leaves the slot empty.
    /// </summary>
    public int slot1PackLevel;
    public int slot1PackArena;
    public int slot2PackDate;
    public int slot2PackLevel;
    public int slot2PackArena;
    public int slot3PackDate;
    public int slot3PackLevel;
    public int slot3PackArena;
    public int slot4PackDate;
    public int slot4PackLevel;
    public int slot4PackArena;
    public int numPlayers;
    public int matchesPlayed;
    public int wins;
    public int winsThreeGoal;
    public int consecutiveWinsThreeGoal;
    public int cleanSheets;
    public int consecutiveCleanSheets;
    public int consecutiveWin;
    public string clubName;
    // "0" or empty: no match to rejoin.
    public string roomID;
}
