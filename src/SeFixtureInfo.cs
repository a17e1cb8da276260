/// <summary>
/// Holds a sample fixture description: one field built with an object initializer, made up of the
/// nested plain data classes below. The fixture carries a seed, history length, venue and crowd
/// figures, pitch size and friction, an entrance point, and home and away team blocks. Each team
/// block has kit colours as hex strings, formation strings, tactics data and a player array. None
/// of these classes has behaviour; they only group public fields.
/// </summary>
public class SeFixtureInfo
{
    /// <summary>
    /// Both teams' player arrays hold 12 entries with index 0 null and 1–11 filled, so player slots
    /// start at 1. kitIDAway and formationID are never set here and keep their defaults of null and
    /// 0. Each team's lineup and powerCards list the six values 0–5.
    /// </summary>
    public SeFixtureInfoData fixtureInfo =
        new SeFixtureInfoData
        {
            seed = 8,
            historyLength = 10,
            tournName = "Division 1",
            referee = "JohnSmith",
            stadium = "Deepdale",
            date = "Monday 7 Jan 2013",
            capacity = 22000,
            attendance = 16200,
            pitch = new SePitchData { size = new SePitchSizeData { x = 104, y = 78 }, friction = 0.06f },
            pitchEntrance = new SePitchPosData { x = 52, y = -6 },
            home = new SeFixtureInfoTeamData { clubDataID = 61, name = "Preston North End", manager = "Joe Bloggs", isAI = true, kitID = 326, colour = "#E90202", colourAway="#9505f0", numberColour = "#FFFFFF", numberColourAway="#63D0FD", inst = "442", formations = "442", direction = 1,
                players = new SePlayerInfo[] { null, new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo() },
                tacticsData = new TacticsData(){formationID = 0,lineup = new int[6]{0,1,2,3,4,5},powerCards = new int[6]{0,1,2,3,4,5} }
            },
            away = new SeFixtureInfoTeamData { clubDataID = 31, name = "Everton", manager = "David Moyes", isAI = true, kitID = 278, colour = "#E90202", colourAway="#FEEC25", numberColour = "#FFFFFF", numberColourAway="#2551B2", inst = "442", formations = "442", direction = 1,
                players = new SePlayerInfo[] { null, new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo() },
                tacticsData = new TacticsData(){formationID = 0,lineup = new int[6]{0,1,2,3,4,5},powerCards = new int[6]{0,1,2,3,4,5}}
            },
        };


    public class SeFixtureInfoData
    {
        public int seed;
        public int historyLength;
        public string tournName;
        public string referee;
        public string stadium;
        public string date;
        public int capacity;
        public int attendance;
        public SePitchData pitch;
        public SePitchPosData pitchEntrance;
        public SeFixtureInfoTeamData home;
        public SeFixtureInfoTeamData away;
    }

    /// <summary>
    /// Colours are "#RRGGBB" strings, one for each kit, with a separate number colour for each.
    /// </summary>
    public class SeFixtureInfoTeamData
    {
        public int clubDataID;
        public string name;
        public string manager;
        public bool isAI;
        public int kitID;
        public string kitIDAway;
        public string colour;
        public string colourAway;
        public string numberColour;
        public string numberColourAway;
        public string inst;
        public string formations;
        public int formationID;
        public int direction;
        public TacticsData tacticsData;
        /// <summary>
        /// The 13-slot default is replaced whenever players is assigned, as with the 12-entry
        /// arrays in the sample.
        /// </summary>
        public SePlayerInfo[] players = new SePlayerInfo[13];
    }

    /// <summary>
    /// Attributes are floats, while ratings, cost and appearance choices are ints; abilities stays
    /// null until assigned.
    /// </summary>
    public class SePlayerInfo
    {
        public string name;
        public string surname;
        public string playerImageUrl;
        public string positionString;
        public int formationPosition;
        public int playerDataID;
        public int playerStarRating;
        public int playerCost;
        public string foot;
        public int rating;
        public int ratingOrig;
        public int level;
        public float height;
        public float weight;
        public float aerialAbility;
        public float pace;
        public float strength;
        public float aggression;
        public float composure;
        public float concentration;
        public float determination;
        public float creativity;
        public float leadership;
        public float longThrows;
        public float movement;
        public float positioning;
        public float workRate;
        public float commandOfArea;
        public float distribution;
        public float handling;
        public float oneOnOnes;
        public float shotStopping;
        public float flair;
        public float marking;
        public float tackling;
        public float finishing;
        public float dribbling;
        public float longshots;
        public float crossing;
        public float control;
        public float longPassing;
        public float passing;
        public float corners;
        public float freekicks;
        public float penalties;
        public float stamina;
        public float volleying;
        public float workrate;
        public float fitness;
        public float savingPenalties;
        public int[] abilities;


        public int hairColour;
        public int hairstyle;
        public int skinColour;
        public int facialHair;
    }

    /// <summary>
    /// size is given as x by y; the sample uses 104 by 78 with friction 0.06.
    /// </summary>
    public class SePitchData
    {
        public SePitchSizeData size;
        public float friction;
    }

    public class SePitchSizeData
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// Uses the same x, y terms as the pitch size; the sample's x of 52 is half its size.x of 104.
    /// </summary>
    public class SePitchPosData
    {
        public float x;
        public float y;
    }
}
