/*
 * Checks the rules the jobs rest on through the same SceneTest setup. These cover a failed
 * connection, how encyclopedia titles are chosen, a star colour with no image, the English
 * fallback, purchases restored at start and Escape stepping back one screen at a time.
 */
using System;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
	[Fact]
	public void NoConnectionIsReported()
	{
		// SECTOR_SERVER sends every WWW request to port 1 on the local machine, where the
		// connection is expected to fail. The start must report this in a toast and in the log,
		// and it builds no star labels. toastMessages[1] is replaced so the purchase reports the
		// lost connection rather than a failed purchase.
		Environment.SetEnvironmentVariable("SECTOR_SERVER", "http://127.0.0.1:1");
		StartFirstIn("en-US");

		Assert.True(Logged("Toast: No internet connection.\n The languages could not be loaded."));
		Assert.True(Logged("No Internet Connection"));
		Assert.Empty(scene.ssec.starNames);
		scene.gui.toastMessages[1] = "No internet connection";
		scene.Run("click purchaseItem");
		Assert.True(Logged("Toast: No internet connection"));
		Assert.False(Logged("Remove ads has failed."));
	}

	/// <summary>
	/// The shown title can differ from the star's name, and a page title can carry a (star) suffix.
	/// A missing radius gives unknown, and a missing article gives an empty text.
	/// </summary>
	[Fact]
	public void EncyclopediaTitlesFollowTheirRules()
	{
		scene.Run("tap Gl 411");
		Assert.Equal("Lalande 21185", TextOf("infoPanelHeaderText"));
		Assert.Contains("Radius: unknown\n", TextOf("infoPanelDBText"));

		scene.Run("tap Wolf 359");
		Assert.Equal("\nWolf 359 is a red dwarf in the constellation of Leo.", TextOf("infoPanelText"));
		Assert.Equal("https://en.wikipedia.org/wiki/Wolf 359 (star)", scene.gui.currentWikiPage);

		scene.Run("tap +X");
		scene.Run("tap Ross 128");
		Assert.Equal("Ross 128", TextOf("infoPanelHeaderText"));
		Assert.Equal("\n", TextOf("infoPanelText"));
	}

	/// <summary>
	/// Tapping Barnard's Star first gives the radius image a sprite, which Wolf 359's unmatched
	/// colour must clear.
	/// </summary>
	[Fact]
	public void UnknownStarColourHasNoRadiusImage()
	{
		scene.Run("tap Barnard's Star");
		scene.Run("tap Wolf 359");
		Assert.Null(((Image)Field(scene.touchCamera, "radiusImage")).sprite);
		Assert.Equal(0.144f, Find("StarRadius").transform.GetChild(0).GetChild(0).localScale.x);
		Assert.Equal("Wolf 359", Find("StarRadius").transform.GetChild(1).GetComponent<Text>().text);
	}

	/// <summary>
	/// Wolf 359 has no German page, so English is shown with a German toast. The English-page
	/// button is still shown after Restart.
	/// </summary>
	[Fact]
	public void LanguageWithNoPageFallsBackToEnglish()
	{
		StartFirstIn("de-DE");
		Assert.Equal("Sektor (0, 0, 0) - 5 Sterne", scene.ssec.uiLabel.text);

		scene.Run("tap Wolf 359");
		Assert.Equal("\nWolf 359 is a red dwarf in the constellation of Leo.", TextOf("infoPanelText"));
		Assert.True(Logged("Toast: Es gibt keine artikel in deiner sprache.\n der englische wird gibt gezeigt."));

		Restart();
		Assert.Equal("Sektor (0, 0, 0) - 5 Sterne", scene.ssec.uiLabel.text);
		Assert.Equal("Stern namen", Find("StarNamesSwitch").GetComponentInChildren<Text>().text);
		Assert.True(scene.gui.englishPageButtonSingle.activeSelf);
	}

	/// <summary>
	/// A product owned at start removes ads silently; only a later restore shows a toast.
	/// </summary>
	[Fact]
	public void OwnedPurchaseIsRestoredSilentlyAtStartThenWithAToast()
	{
		InAppPurchasing.ownedProducts.Add("Remove ads");
		Restart();
		Assert.Null(Advertising.bannerShowing);
		Assert.DoesNotContain(Debug.lines, line => line.StartsWith("Toast:"));

		scene.Run("click restorePurchase");
		Assert.True(Logged("Toast: Your purchase was restored."));
	}

	/// <summary>
	/// Escape from screen 2 lands on screen 0 and opens the nav drawer. From an expanded panel,
	/// Escape only collapses it.
	/// </summary>
	[Fact]
	public void EscapeStepsBackOneScreenAtATime()
	{
		scene.gui.screenViewScript.Transition(2);
		scene.Run("key Escape");
		Assert.Equal(0, scene.gui.screenViewScript.currentScreen);
		Assert.True(scene.gui.navDrawerBackground.activeSelf);

		scene.Run("tap Sol");
		scene.Run("click swipePanel");
		scene.Run("key Escape");
		Assert.False(scene.gui.panelDirection);
		Assert.Equal(1, scene.gui.panelViewScript.currentScreen);
	}
}
