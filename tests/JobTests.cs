/*
 * Runs one xUnit test per user job against the scene that SceneTest sets up. Each test drives the
 * app through scene.Run commands such as tap, click, pick, flip, key, slide, rotate, swipe and
 * wait. It then checks the widgets, the settings saved with ES2, the Advertising and
 * InAppPurchasing state and the lines gathered in Debug.lines. Restart checks that a value
 * outlives a new start, and StartFirstIn begins in another culture such as de-DE. Toasts, opened
 * URLs and dialogs are checked as logged text, and several checks reach private fields by name
 * through Field.
 */
using System.Globalization;
using System.Linq;
using EasyMobile;
using MaterialUI;
using SectorScene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of ../shared/JOBS.md, from the user's input to what the screen shows.</summary>
public class JobTests : SceneTest
{
	/// <summary>
	/// A fresh start is expected to save the language en and the grid as on, list the three
	/// languages in English, show the banner and raise no toast. After Restart the list is rebuilt
	/// the same way. The rating dialog must not appear within wait 69 but must appear after two
	/// more, so its delay lies between those waits. The $PRODUCT_NAME placeholders are expected to
	/// be left as they are.
	/// </summary>
	[Fact]
	public void StartUpSavesTheSettingsAndALaterStartRestoresThem()
	{
		Assert.Equal("en", ES2.Load<string>("s2settings.gal?tag=language"));
		Assert.True(ES2.Load<bool>("s2settings.gal?tag=grid"));
		Assert.Equal(new[] { "German", "English", "French" }, scene.gui.languageDD.options.Select(option => option.text));
		Assert.True(Advertising.bannerShowing);
		Assert.DoesNotContain(Debug.lines, line => line.StartsWith("Toast:"));

		Restart();
		Assert.Equal(new[] { "German", "English", "French" }, scene.gui.languageDD.options.Select(option => option.text));
		scene.Run("wait 69");
		Assert.DoesNotContain(Debug.lines, line => line.StartsWith("Rating dialog"));
		scene.Run("wait 2");
		Assert.Contains(Debug.lines, line => line.StartsWith("Rating dialog: Rate $PRODUCT_NAME | Do you like $PRODUCT_NAME?"));
	}

	/// <summary>
	/// The start sector is (0, 0, 0). Its label counts five stars, the name labels come in this
	/// order, and the star objects are parented under ssec.sector, which is checked on Wolf 359.
	/// </summary>
	[Fact]
	public void SectorAtStartShowsItsStarsWithLabels()
	{
		Assert.Equal("Sector (0, 0, 0) - 5 Stars", scene.ssec.uiLabel.text);
		Assert.Equal(new[] { "Sol", "Alpha Centauri A", "Barnard's Star", "Gl 411", "Wolf 359" }, scene.ssec.starNames.Select(label => label.text));
		Assert.Equal(scene.ssec.sector.transform, Find("Wolf 359").transform.parent);
	}

	/// <summary>
	/// Tapping a star marks its label green, moves panelViewScript to screen 1 and fills the panel
	/// from the star's data. The header and article use the system title Alpha Centauri, not the
	/// tapped star's name. Numbers in the data text keep four decimals, and the radius sprite is
	/// picked by the colour name FFFF00.
	/// </summary>
	[Fact]
	public void TapAStarFillsThePanel()
	{
		scene.Run("tap Alpha Centauri A");

		Assert.Equal(Color.green, Find("Alpha Centauri A").GetComponentInChildren<TextMeshPro>().color);
		Assert.Equal(1, scene.gui.panelViewScript.currentScreen);
		Assert.Equal("Alpha Centauri", TextOf("infoPanelHeaderText"));
		Assert.Equal("\nAlpha Centauri is the star system closest to the Solar System.", TextOf("infoPanelText"));
		Assert.Equal("Catalogues: HD 128620; Gl 559A; \n\nSystem type: Triple star\n\nType: Main sequence star\nYerkes class: V\n"
			+ "\nX: 1.6000\nY: 1.4000\nZ: 3.8000\nDistance: 4.3700 light years\nRadius: 1.2175 Sun radii \n"
			+ "\nSpectral type: G2V\n\nTemperature: 5790.0000 Kelvin\nBmV: 0.71\nAbsolute magnitude: 4.3800\n"
			+ "Radial velocity: -21.4\nSpectral info: G2V; \n", TextOf("infoPanelDBText"));
		Assert.Equal("Constellation: Centaurus", TextOf("constellationText"));
		Assert.Equal("Centaurus", scene.touchCamera.constellationPhoto.GetComponent<Image>().sprite.name);
		Assert.Equal("FFFF00", ((Image)Field(scene.touchCamera, "radiusImage")).sprite.name);
		// The SunRadius model is scaled by the inverse of the star's radius in Sun radii: 1 /
		// 1.2175 is about 0.8214, compared to four decimal places.
		Assert.Equal(1 / 1.2175f, Find("SunRadius").transform.GetChild(0).GetChild(0).localScale.x, 4);
		Assert.False(scene.gui.progressBar.activeSelf);

		// A second tap moves the selection, so the earlier label goes back to white.
		scene.Run("tap Sol");
		Assert.Equal(Color.white, Find("Alpha Centauri A").GetComponentInChildren<TextMeshPro>().color);
		Assert.Equal("Solar System", TextOf("infoPanelHeaderText"));
		Assert.False(Find("BGImage").activeSelf);
	}

	/// <summary>
	/// Gaia BH1 lies in sector (1, 0, 0), hence the +X tap first. A black hole gets its own data
	/// layout with units on lines of their own, and the radius comparison panel is hidden.
	/// </summary>
	[Fact]
	public void TapABlackHoleShowsTheBlackHolePanel()
	{
		scene.Run("tap +X");
		scene.Run("tap Gaia BH1");

		Assert.Equal("Circumference: 178.0 km\n\nPeriod: 185.6 days\n\nType: Stellar black hole\n\nMass: 9.62\n Sun masses\n"
			+ "Semi-major axis: 1.4\n AU\nSystem type: Binary\n\nX: 14.0000\nY: 4.0000\nZ: 4.0000\nDistance: 14.3000 light years\n",
			TextOf("infoPanelDBText"));
		Assert.False(Find("panelRadius").activeSelf);
		Assert.Equal("Gaia BH1", TextOf("infoPanelHeaderText"));
	}

	/// <summary>
	/// +X moves from (0, 0, 0) to (1, 0, 0). The six direction markers are relabelled with the
	/// neighbours one step along each axis, for example +X to (2, 0, 0) and -X back to (0, 0, 0).
	/// The old sector's objects are destroyed rather than hidden, so Sol is gone from
	/// GameObject.all.
	/// </summary>
	[Fact]
	public void TapASectorMarkerLoadsTheNextSector()
	{
		scene.Run("tap +X");

		Assert.Equal("+X (2, 0, 0), -X (0, 0, 0), +Y (1, 1, 0), -Y (1, -1, 0), +Z (1, 0, 1), -Z (1, 0, -1)",
			string.Join(", ", scene.touchCamera.directions.Select(direction => direction.text)));
		Assert.Equal(new[] { "Ross 128", "Gaia BH1" }, scene.ssec.starNames.Select(label => label.text));
		Assert.DoesNotContain(GameObject.all, o => o.name == "Sol");
		Assert.Equal("Sector (1, 0, 0) - 2 Stars", scene.ssec.uiLabel.text);
		Assert.False(scene.gui.progressBar.activeSelf);

		// A sector with no stars still loads and shows a count of 0.
		scene.Run("tap -Y");
		Assert.Equal("Sector (1, -1, 0) - 0 Stars", scene.ssec.uiLabel.text);
	}

	/// <summary>
	/// A tap on no object closes the panel to screen 0. In the 3D view a tap on the Star3D model
	/// opens screen 1 again, and after small on a down gesture leads to screen 2.
	/// </summary>
	[Fact]
	public void TapEmptySpaceClosesThePanelAndTheModelReopensIt()
	{
		scene.Run("tap Sol");
		scene.Run("tap");
		Assert.Equal(0, scene.gui.panelViewScript.currentScreen);

		scene.Run("click click3DView");
		scene.Run("tap Star3D");
		Assert.Equal(1, scene.gui.panelViewScript.currentScreen);

		scene.Run("small on");
		scene.Run("down");
		Assert.Equal(2, scene.gui.panelViewScript.currentScreen);
	}

	/// <summary>
	/// For Barnard's Star the rim and atmosphere are fully red, the body is 0.8 red and the noise
	/// tile falls somewhere from 5 to 29. The camera is pulled to Distance 6. Star3D's children at
	/// index 0 and 2 are expected to hold the atmosphere depth and the prominence, so their order
	/// matters.
	/// </summary>
	[Fact]
	public void ThreeDViewColoursTheStarAndGoesBack()
	{
		scene.Run("tap Barnard's Star");
		scene.Run("click click3DView");

		GameObject star = Find("Star3D");
		Material material = (Material)Field(scene.touchCamera, "starMaterial");
		Assert.True(star.activeSelf);
		Assert.False(scene.ssec.sector.activeSelf);
		Assert.Equal(new Color(1, 0, 0, 1), material.GetColor("_RimColor"));
		Assert.Equal(new Color(0.8f, 0, 0, 1), material.GetColor("_Color"));
		Assert.InRange(material.GetFloat("_NoiseTile"), 5, 29);
		Assert.Equal(new Color(1, 0, 0, 1), star.transform.GetChild(0).GetComponent<SgtAtmosphereDepth>().InnerColor);
		Assert.Equal(new Color(1, 0, 0, 1), star.transform.GetChild(2).GetComponent<SgtProminence>().Color);
		Assert.Equal(6, scene.touchCamera.Distance);

		// Going back restores the sector and the camera Distance of 300.
		scene.Run("click clickBackToSector");
		Assert.False(star.activeSelf);
		Assert.True(scene.ssec.sector.activeSelf);
		Assert.Equal(300, scene.touchCamera.Distance);

		// Opening the 3D view on a black hole shows BlackHole3D instead and keeps Star3D hidden.
		scene.Run("tap +X");
		scene.Run("tap Gaia BH1");
		scene.Run("click click3DView");
		Assert.True(Find("BlackHole3D").activeSelf);
		Assert.False(star.activeSelf);
	}

	/// <summary>
	/// After a first start in de-DE the header shows the German title. Asking for the English
	/// article replaces the text and hides the single English-page button.
	/// </summary>
	[Fact]
	public void EnglishArticleRefreshAndExternalPage()
	{
		StartFirstIn("de-DE");
		scene.Run("tap Barnard's Star");
		Assert.Equal("Barnards Pfeilstern", TextOf("infoPanelHeaderText"));

		scene.Run("click clickEnglishArticle False");
		Assert.Equal("\nBarnard's Star is a small red dwarf in the constellation of Ophiuchus.", TextOf("infoPanelText"));
		Assert.False(scene.gui.englishPageButtonSingle.activeSelf);

		// The progress bar is switched on by hand so that the check below proves getStarInfo
		// switches it off when the reload ends.
		scene.gui.progressBar.SetActive(true);
		scene.Run("click getStarInfo Barnard's Star");
		Assert.False(scene.gui.progressBar.activeSelf);
		Assert.Equal("\nBarnard's Star is a small red dwarf in the constellation of Ophiuchus.", TextOf("infoPanelText"));

		// The external link uses the German wiki and the German title, with its space left
		// unescaped.
		scene.Run("click clickExternalWiki");
		Assert.True(Logged("Open URL: https://de.wikipedia.org/wiki/Barnards Pfeilstern"));
	}

	/// <summary>
	/// Picking index 0 switches to German. Labels, switch texts, the rate text and the sector label
	/// are translated. The language and the fetched translations, among them Gitter, are saved, and
	/// the dropdown names its languages in German.
	/// </summary>
	[Fact]
	public void ChangeLanguageTranslatesAndEnglishPutsItBack()
	{
		scene.Run("pick 0");
		Assert.Equal("Stern namen", Find("StarNamesSwitch").GetComponentInChildren<Text>().text);
		Assert.Equal("Stern namen", Find("StarNamesSwitch").GetComponent<MaterialSwitch>().toggleOnLabel);
		Assert.Equal("\nBewerte diese app\n", Find("RateText").GetComponent<Text>().text);
		Assert.Equal("Sektor (0, 0, 0) - 5 Sterne", scene.ssec.uiLabel.text);
		Assert.Equal("de", ES2.Load<string>("s2settings.gal?tag=language"));
		Assert.Contains(ES2.LoadList<SaveTranslations>("s2settings.gal?tag=savedTranslations"), saved => saved.TRANSLATION == "Gitter");
		Assert.Equal(new[] { "Deutsch", "Englisch", "Französisch" }, scene.gui.languageDD.options.Select(option => option.text));

		// Index 1 puts English back: miscStrings starts again with sector, and the saved
		// translations are deleted rather than kept.
		scene.Run("pick 1");
		Assert.Equal("Star names", Find("StarNamesSwitch").GetComponentInChildren<Text>().text);
		Assert.Equal("\nRate this app\n", Find("RateText").GetComponent<Text>().text);
		Assert.Equal("Sector (0, 0, 0) - 5 Stars", scene.ssec.uiLabel.text);
		Assert.Equal("sector", ES2.LoadList<string>("s2settings.gal?tag=miscStrings")[0]);
		Assert.False(ES2.Exists("s2settings.gal?tag=savedTranslations"));

		// After German, index 2 is expected to leave the sector label in its English form.
		scene.Run("pick 0");
		Assert.Equal("Sektor (0, 0, 0) - 5 Sterne", scene.ssec.uiLabel.text);
		scene.Run("pick 2");
		Assert.Equal("Sector (0, 0, 0) - 5 Stars", scene.ssec.uiLabel.text);
	}

	/// <summary>
	/// The three switches are turned off. Each must act at once, survive Restart, and still hold
	/// for star labels made later, which the +X tap checks on a newly loaded sector.
	/// </summary>
	[Fact]
	public void SettingsSwitchesAreAppliedSavedAndRestored()
	{
		scene.Run("flip StarNamesSwitch");
		scene.Run("flip GridSwitch");
		scene.Run("flip SectorTransitionsSwitch");
		Assert.All(scene.ssec.starNames, label => Assert.False(label.gameObject.activeSelf));
		Assert.False(Find("grid").activeSelf);
		Assert.False(scene.gui.sectorTransitions);

		Restart();
		Assert.False(Find("StarNamesSwitch").GetComponent<Toggle>().isOn);
		Assert.All(scene.ssec.starNames, label => Assert.False(label.gameObject.activeSelf));
		Assert.False(Find("grid").activeSelf);
		Assert.False(scene.gui.sectorTransitions);

		scene.Run("tap +X");
		Assert.All(scene.ssec.starNames, label => Assert.False(label.gameObject.activeSelf));
	}

	/// <summary>
	/// Each search checkbox shows its own content block. The black hole switch replaces the star
	/// filters with the black hole ones, and it also unticks the catalogue checkbox and hides the
	/// star filter blocks. A second flip of a checkbox hides its block again.
	/// </summary>
	[Fact]
	public void SearchFiltersShowAndHideTheirContent()
	{
		scene.Run("flip CatalogCheckbox");
		Assert.True(Find("catalogContent").activeSelf);
		scene.Run("flip ConstellationCheckbox");
		scene.Run("flip StarTypeCheckbox");
		scene.Run("flip StarNameCheckbox");
		Assert.True(Find("starNameContent").activeSelf && Find("constellationContent").activeSelf && Find("starTypeContent").activeSelf);

		scene.Run("flip BlackHoleSwitch");
		Assert.True(Find("blackHoleContent").activeSelf);
		Assert.False(Find("starContent").activeSelf);
		Assert.False(scene.gui.catalogCheckbox.GetComponent<Toggle>().isOn);
		Assert.False(Find("catalogContent").activeSelf || Find("starNameContent").activeSelf);

		scene.Run("flip BlackHoleNameCheckbox");
		Assert.True(Find("blackHoleNameContent").activeSelf);
		scene.Run("flip BlackHoleNameCheckbox");
		Assert.False(Find("blackHoleNameContent").activeSelf);
	}

	/// <summary>
	/// The first swipePanel click expands the panel to the top of the screen and hides the banner.
	/// The second click collapses it to an upper offset of 85 and shows the banner again.
	/// </summary>
	[Fact]
	public void SwipePanelExpandsAndCollapses()
	{
		scene.Run("click swipePanel");
		Assert.True(scene.gui.panelDirection);
		Assert.Equal(new Vector2(1, 1), ((RectTransform)Field(scene.gui, "infoPanel")).anchorMax);
		Assert.False(Advertising.bannerShowing);

		scene.Run("click swipePanel");
		Assert.False(scene.gui.panelDirection);
		Assert.Equal(85, ((RectTransform)Field(scene.gui, "infoPanel")).offsetMax.y);
		Assert.True(Advertising.bannerShowing);
	}

	/// <summary>
	/// A slider value of 15 is expected back after Restart, both on the slider and as an audio
	/// volume of 0.5. Muting sets the volume to 0, swaps the button sprite and saves 0 as the
	/// volume.
	/// </summary>
	[Fact]
	public void VolumeIsSavedRestoredAndMuted()
	{
		scene.Run("slide 15");
		Restart();
		Assert.Equal(0.5f, ((AudioSource)Field(scene.gui, "audioSource")).volume);
		Assert.Equal(15, ((MaterialSlider)Field(scene.gui, "volumeSlider")).slider.value);

		scene.Run("click muteSound");
		Assert.Equal(0, ((AudioSource)Field(scene.gui, "audioSource")).volume);
		Assert.Equal("soundOffImage", Find("soundButton").GetComponent<Image>().sprite.name);
		Assert.Equal(0, ES2.Load<float>("s2settings.gal?tag=volume"));
	}

	/// <summary>
	/// Without an owned product, the purchase logs its failure and a restore finds nothing, so the
	/// banner stays up. Once Remove ads is owned, the purchase shows a toast with a break after the
	/// full stop and saves the adf tag. It also sets bannerShowing to null rather than false, which
	/// means only hidden, as in SwipePanelExpandsAndCollapses. The banner stays away after Restart.
	/// </summary>
	[Fact]
	public void RemoveAdsFailsUnpaidAndRemovesAdsWhenPaid()
	{
		scene.Run("click purchaseItem");
		Assert.True(Logged("Remove ads has failed."));
		scene.Run("click restorePurchase");
		Assert.True(Logged("Toast: There is no purchase to restore."));
		Assert.True(Advertising.bannerShowing);

		InAppPurchasing.ownedProducts.Add("Remove ads");
		scene.Run("click purchaseItem");
		Assert.True(Logged("Toast: Thank you for your purchase.\n Ads were removed."));
		Assert.Null(Advertising.bannerShowing);
		Assert.True(ES2.Exists("s2settings.gal?tag=adf"));

		Restart();
		Assert.Null(Advertising.bannerShowing);
	}

	[Fact]
	public void LinksOpenTheirPages()
	{
		// Each button logs an Open URL line. The first eight are compared in order, and
		// Substring(10) cuts off the ten characters of the Open URL: prefix.
		foreach (string button in new[] { "clickFacebookButton", "clickTwitterButton", "clickHelpButton", "clickPrivacyButton",
			"clickGalaxyMapButton", "clickStarMapButton", "clickGalaxyMapPROButton", "clickNebulaPackButton", "EmailUs" })
		{
			scene.Run("click " + button);
		}
		Assert.Equal(new[] { "fb://page/000000000000000", "twitter://user?screen_name=sectorviewerapp",
			"http://www.sector-viewer.example", "http://www.sector-viewer.example/#!/privacy",
			"market://details?id=com.example.sectorviewer", "market://details?id=com.example.skychart",
			"market://details?id=com.example.sectorviewerpro", "market://details?id=com.example.nebulapack" },
			Debug.lines.Where(line => line.StartsWith("Open URL: ")).Select(line => line.Substring(10)).Take(8));
		// The mail link comes last, with its subject and body percent-encoded: %20 for spaces and
		// %2F for the slash.
		Assert.StartsWith("Open URL: mailto:feedback@sector-viewer.example?subject=Star%20Map%20Feedback%2FSuggestion&body=Please%20Enter",
			Debug.lines.Last());
	}

	[Fact]
	public void ExitSavesAndShowsAnAdBeforeQuitting()
	{
		// miscStrings[0] is changed first so that the saved list proves the exit writes the
		// current values. With an interstitial ready, exiting shows it and then quits.
		scene.gui.miscStrings[0] = "zone";
		scene.Run("click clickExitButton");
		Assert.Equal("zone", ES2.LoadList<string>("s2settings.gal?tag=miscStrings")[0]);
		Assert.True(Logged("Interstitial ad shown"));
		Assert.True(Application.quit);

		Restart();
		// interstitialReady is static, so it is set back right after the click. With no ad ready,
		// the exit must still quit and no ad line may appear.
		Advertising.interstitialReady = false;
		scene.Run("click clickExitButton");
		Advertising.interstitialReady = true;
		Assert.False(Logged("Interstitial ad shown"));
		Assert.True(Application.quit);
	}

	/// <summary>
	/// Menu opens and closes the nav drawer. With search results at skip 20 on single screen 1,
	/// Escape returns to screen 0 and resets skip to 0. With a star panel open, Escape first closes
	/// the panel, and the next Escape leaves the nav drawer closed.
	/// </summary>
	[Fact]
	public void AndroidKeysStepBackThroughScreens()
	{
		scene.Run("key Menu");
		Assert.True(scene.gui.navDrawerBackground.activeSelf);
		scene.Run("key Menu");
		Assert.False(scene.gui.navDrawerBackground.activeSelf);

		scene.search.skip = 20;
		scene.gui.singleScreenViewScript.Transition(1);
		scene.Run("key Escape");
		Assert.Equal(0, scene.gui.singleScreenViewScript.currentScreen);
		Assert.Equal(0, scene.search.skip);

		scene.Run("tap Sol");
		scene.Run("key Escape");
		Assert.Equal(0, scene.gui.panelViewScript.currentScreen);
		scene.Run("key Escape");
		Assert.False(scene.gui.navDrawerBackground.activeSelf);
	}

	/// <summary>
	/// A landscape rotation rebuilds the banner while it shows. With the nav drawer open, rotating
	/// back to Portrait leaves the banner hidden.
	/// </summary>
	[Fact]
	public void OrientationChangeRecreatesTheBanner()
	{
		scene.Run("rotate LandscapeLeft");
		Assert.True(Advertising.bannerShowing);

		scene.Run("key Menu");
		scene.Run("rotate Portrait");
		Assert.False(Advertising.bannerShowing);
	}

	/// <summary>
	/// A swipe over the bar is expected to act like a click on swipePanel.
	/// </summary>
	[Fact]
	public void SwipeOnTheBarClicksItsButtons()
	{
		scene.Run("swipe Bar");
		Assert.True(scene.gui.panelDirection);
	}

	/// <summary>
	/// ToastMessage puts a line break after a full stop, so One. Two. becomes One.\n Two. with the
	/// space kept after the break. It also ends loading by hiding the progress bar and showing the
	/// refresh button.
	/// </summary>
	[Fact]
	public void ToastBreaksLinesAfterFullStops()
	{
		scene.gui.progressBar.SetActive(true);
		scene.gui.refreshButton.SetActive(false);
		scene.gui.ToastMessage("One. Two.");
		Assert.True(Logged("Toast: One.\n Two."));
		Assert.False(scene.gui.progressBar.activeSelf);
		Assert.True(scene.gui.refreshButton.activeSelf);
	}

	/// <summary>
	/// Frames of 0.05 seconds count down Seconds of 0.1. After the first frame 0.05 remains and the
	/// object stays; after the second the time is used up and the object leaves GameObject.all.
	/// </summary>
	[Fact]
	public void SgtAutoDestroyDestroysItsObjectWhenTheSecondsRunOut()
	{
		GameObject flare = new GameObject("Flare");
		flare.AddComponent<SgtAutoDestroy>().Seconds = 0.1f;
		EngineLoop.Frame(0.05f);
		Assert.Contains(flare, GameObject.all);
		EngineLoop.Frame(0.05f);
		Assert.DoesNotContain(flare, GameObject.all);
	}
}
