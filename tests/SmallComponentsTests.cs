/*
 * Checks single components on their own: the hash helper, the pack's material choice, the image
 * loader, the card-opening particles, and the login scene that clears stored preferences.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class SmallComponentsTests : EngineTest
{
	[Fact]
	public void HashSensetiveIsUpperCaseHmacSha256()
	{
		// RFC 4231, test case 2.
		Assert.Equal("5BDCC146BF60754E6A042426089575C75A003F089D2739839DEC58B964EC3843",
			Hash.HashSensetive("what do ya want for nothing?", "Jefe"));
	}

	[Fact]
	public void PackMaterialFollowsLevelAndFallsBackToFreePack()
	{
		var pack = new GameObject("PackOpenModel").AddComponent<PackAppearance>();
		// Each material gets a distinct name, so the renderer's sharedMaterial name shows which
		// one LoadPackMaterial applied.
		pack.freePackMat = new Material(Shader.Find("Standard")) { name = "free" };
		pack.goldPackMat = new Material(Shader.Find("Standard")) { name = "gold" };
		pack.leaguePackMat = new Material(Shader.Find("Standard")) { name = "league" };
		var renderer = pack.GetComponent<SkinnedMeshRenderer>();

		// Levels 5 and 10 map to the gold and league materials; level 8, which has no material of
		// its own, falls back to the free pack's.
		pack.LoadPackMaterial(5);
		Assert.Equal("gold", renderer.sharedMaterial.name);
		pack.LoadPackMaterial(10);
		Assert.Equal("league", renderer.sharedMaterial.name);
		pack.LoadPackMaterial(8);
		Assert.Equal("free", renderer.sharedMaterial.name);
	}

	[Fact]
	public void LoadImagePrefersImageElseSpriteRendererAndSetsShadow()
	{
		var sprites = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)),
			Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) };

		// On a UI object the sprite goes to the Image and also to a child "Shadow" SpriteRenderer;
		// an object with only a SpriteRenderer gets it there.
		var ui = new GameObject("Badge");
		var image = ui.AddComponent<Image>();
		var uiController = ui.AddComponent<GenericImageController>();
		uiController.images = sprites;
		uiController.LoadImage(1);
		Assert.Same(sprites[1], image.sprite);
		Assert.Same(sprites[1], ui.transform.Find("Shadow").GetComponent<SpriteRenderer>().sprite);

		var world = new GameObject("Kit");
		var spriteRenderer = world.AddComponent<SpriteRenderer>();
		var worldController = world.AddComponent<GenericImageController>();
		worldController.images = sprites;
		worldController.LoadImage(0);
		Assert.Same(sprites[0], spriteRenderer.sprite);
	}

	[Fact]
	public void DoneAnimatingOpeningPlaysNewCardParticlesOnlyForNewCard()
	{
		var card = new GameObject("Card").AddComponent<SkipCardAnimation>();
		// The opening ends with playingAnimation false and the fireflies playing; the new-card
		// particles stay still until newCard is set and the opening ends again.
		card.StartAnimatingOpening();
		card.DoneAnimatingOpening();
		Assert.False(card.playingAnimation);
		Assert.True(card.transform.Find("ParticlesFireflies").GetComponent<ParticleSystem>().isPlaying);
		Assert.False(card.transform.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().isPlaying);

		card.newCard = true;
		card.DoneAnimatingOpening();
		Assert.True(card.transform.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(card.transform.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void GhostLoginWipesPrefsAndLoadsTheMenu()
	{
		// A customer id is stored under the sign-in key, and one frame of the GhostLogin scene
		// removes it and switches to GeneratedMenu.
		PlayerPrefs.SetString("ASDFLKJASFD2321-S01zk", "42");
		EngineLoop.LoadScene("GhostLogin");
		Frames(1);
		Assert.False(PlayerPrefs.HasKey("ASDFLKJASFD2321-S01zk"));
		Assert.Equal("GeneratedMenu", SceneManager.GetActiveScene().name);
	}
}
