using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The start-up chain as the program runs it, against the backend stand-in.
public class StartupTests : ServerTest
{

	static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

	static bool MenuShown() => GameManager.instance != null && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null;

	[Fact]
	public void NewGuestSignsInAndTheMenuShowsTheClub()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));

		Assert.StartsWith("Guest ", PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk"));
		Assert.Equal("1001", PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"));
		Assert.Equal("5,000", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCashText"));
		Assert.Equal("100", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCoinsText"));
		Assert.Equal("1", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel/LevelText"));
		Assert.Equal("0", PlayerPrefs.GetString("234asdf2143sadfb1"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheStoredGuestIdSignsInAgainOnTheNextStart()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));
		string guest = PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk");

		EngineLoop.Reset();
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));

		Assert.Equal(guest, PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk"));
		Assert.Equal("1001", PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"));
	}

	[Fact]
	public void AReplyWithoutCustomerDataWipesThePrefsAndRestarts()
	{
		// A stored session for a platform user the server does not know: "authenticate" gets no CustomerData.
		PlayerPrefs.SetString("ASDFLKJASFD2321-O1000zk", "session");
		PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", "unknown");
		EngineLoop.LoadScene("GeneratedMenu");
		var first = GameManager.instance;
		Assert.True(RunUntil(() => GameManager.instance != first && MenuShown()));

		Assert.False(PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk"));
		// The new guest's sign-in ends the run of restarts.
		Assert.Equal(0, PlayerPrefs.GetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", -1));
		Assert.StartsWith("Guest ", PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk"));

		// After three restarts, the fourth reply without CustomerData shows the server error and restarts no more.
		PlayerPrefs.SetString("ASDFLKJASFD2321-O1000zk", "session");
		PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", "unknown");
		PlayerPrefs.SetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 3);
		EngineLoop.Reset();
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => PlayerPrefs.GetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", -1) == 0));
		Assert.Equal(Translation.GetText("error-server"), Shown("GeneralCanvas/ToastText"));
	}
}
