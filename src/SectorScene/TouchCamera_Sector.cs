/*
 * Drives the sector scene's touch input and info panels. A short tap raycasts into the scene, and
 * what it hits decides the action. A sector-change marker moves to a neighbouring sector and
 * relabels the six direction markers. A star or black hole is selected and highlighted, and two
 * lookups start: a coroutine that fetches its catalogue data and fills the data panel, and a
 * Wikipedia lookup that picks the user's language before fetching the page intro. The tap stores
 * currentTouchedStructure and currentObject, which the article and 3D-view buttons read later;
 * those buttons switch the camera between the sector zoom range and a close-up range.
 */
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System.Linq;

namespace SectorScene
{

/// <summary>
/// Extends the smooth dolly camera, so Distance, DistanceMin and DistanceMax set below are the
/// dolly's zoom state.
/// </summary>
public class TouchCamera_Sector : LeanCameraDollySmooth
{
	private Vector3 mainCameraPosition;
	/// <summary>
	/// When true, taps that hit nothing leave the panel open, and a finger touching down outside
	/// the GUI switches the panel view to state 2.
	/// </summary>
	public bool smallInfoPanelVisible = false;
	/// <summary>
	/// Name of the last tapped object, stored as "The Solar System" for Sol; it becomes the
	/// Wikipedia title and may be rewritten in place from a "Gl" prefix to "Gliese".
	/// </summary>
	public string currentTouchedStructure;
	/// <summary>
	/// Set when a tap matches an entry in the sector's star list; click3DView reads its objectType
	/// and starType, so it must be set before that button is used.
	/// </summary>
	public StarInfo currentObject;
	[SerializeField] private Image radiusImage;
	[SerializeField] private LeanPitchYawSmooth pivotScript;
	[SerializeField] private Material starMaterial;
	[SerializeField] private GameObject infoPanelText;
	[SerializeField] private GameObject infoPanelHeaderText;
	/// <summary>
	/// Object whose label is currently tinted green by Select; null when nothing is selected.
	/// </summary>
	[SerializeField] private GameObject SelectedGameObject;
	[SerializeField] private GameObject infoPanelDBText;
	[SerializeField] private GameObject BGImage;
	[SerializeField] private GameObject starObject;
	[SerializeField] private GameObject bhObject;
	[SerializeField] private GameObject constellationText;
	[SerializeField] private GameObject sunRadiusItem;
	[SerializeField] private GameObject starRadiusItem;
	[SerializeField] private GameObject panelRadius;
	[SerializeField] private GameObject refreshButton;
	[SerializeField] private GameObject backToSectorButton;
	[SerializeField] private GameObject uiLabel;
	public GameObject constellationPhoto;
	[SerializeField] private SectorGUI2 guiScript;
	[SerializeField] private selectSector ssec;
	/// <summary>
	/// Radius sprites picked by star colour code in GetObjectInfo; indexes 0 to 10 are read, so the
	/// list needs at least eleven entries when those codes occur.
	/// </summary>
	[SerializeField] private List<Sprite> starRadiusImage = new List<Sprite>();
	/// <summary>
	/// Constellation sprites, matched by sprite name against the constellation value returned with
	/// the object data.
	/// </summary>
	[SerializeField] private List<Sprite> constellationImages = new List<Sprite>();
	/// <summary>
	/// Six labels in the order +X, −X, +Y, −Y, +Z, −Z, filled by calculateDirections.
	/// </summary>
	public List<TextMeshPro> directions;
	/// <summary>Raycasts skip the built-in Ignore Raycast layer and can hit every other layer.</summary>
	LayerMask LayerMask = Physics.DefaultRaycastLayers;

	/// <summary>
	/// Reloads the stored English title's intro; the button is hidden afterwards because English
	/// text is now being shown.
	/// </summary>
	public void clickEnglishArticle(bool isSingle)
	{
		// Names shortened to "Gl" are expanded, e.g. "Gl 581" becomes "Gliese 581"; names already
		// containing "Gliese" are skipped so the prefix is not expanded twice.
		if (currentTouchedStructure.StartsWith("Gl") && !currentTouchedStructure.Contains("Gliese"))
		{
			currentTouchedStructure = currentTouchedStructure.Replace("Gl", "Gliese");
		}
		StartCoroutine(WWW_GetWikiPageIntro(guiScript.link, "en", isSingle));
		guiScript.englishPageButtonSingle.SetActive(false);
	}

	/// standard functions
	public IEnumerator WWW_GetWikiPageLanguages(string pageTitle, bool isSingle)
	{
		// If construction throws, hs_post stays null and the yield below returns at once, so
		// reading its text fails and lands in the second catch.
		WWW hs_post = null; //Create a post variable and assign it to null.

		try
		{
			// Asks English Wikipedia for up to 500 language links of the title, following
			// redirects; unescaping before escaping keeps an already escaped title from being
			// escaped twice.
			hs_post = new WWW("https://en.wikipedia.org/w/api.php?action=query&redirects&indexpageids=1&titles=" + WWW.EscapeURL(WWW.UnEscapeURL(pageTitle)) + "&prop=langlinks&lllimit=500&format=json");
		}
		catch (System.NullReferenceException nre)
		{
			guiScript.ToastMessage(guiScript.toastMessages[7]);
			Debug.Log("Cannot access Wiki Languages API");
		}

		yield return hs_post; //Wait until the download is done.

		try
		{
			var N = SimpleJSON.JSON.Parse(hs_post.text);
			// The first page id is the key of this page's entry under query.pages.
			var pageID = N["query"]["pageids"][0];
			bool success = false;
			// Remembers the English title so clickEnglishArticle can reload it later.
			guiScript.link = pageTitle;

			if (guiScript.language == "en")
			{
				StartCoroutine(WWW_GetWikiPageIntro(pageTitle, "en", isSingle));
			}
			else
			{
				// Looks for a link whose language code equals the chosen language and fetches that
				// translated title from that language's wiki; the English button is shown so the
				// user can switch back.
				for (int i = 0; i < N["query"]["pages"][pageID]["langlinks"].Count; i++)
				{
					if (guiScript.language == N["query"]["pages"][pageID]["langlinks"][i]["lang"].Value)
					{
						success = true;
						guiScript.englishPageButtonSingle.SetActive(true);
						StartCoroutine(WWW_GetWikiPageIntro(N["query"]["pages"][pageID]["langlinks"][i]["*"].Value, guiScript.language, isSingle));
						break;
					}
				}
				// No translation found: the English intro is loaded instead and a toast tells the
				// user.
				if (!success)
				{
					StartCoroutine(WWW_GetWikiPageIntro(pageTitle, "en", isSingle));
					guiScript.ToastMessage(guiScript.toastMessages[8]);
				}
			}
			// The progress bar shown at tap time is hidden once the intro request has been
			// started, not when the intro arrives.
			guiScript.progressBar.SetActive(false);
			guiScript.refreshButton.SetActive(true);
		}
		catch (System.NullReferenceException nre)
		{
			guiScript.ToastMessage(guiScript.toastMessages[7]);
			Debug.Log("Cannot parse JSON");
		}
	}

	/// <summary>
	/// Fetches the plain-text introduction of a page from the given language's wiki and, unless
	/// isSingle is true, writes the resolved title and text into the info panel.
	/// </summary>
	private IEnumerator WWW_GetWikiPageIntro(string pageTitle, string language, bool isSingle)
	{
		WWW hs_post = null; //Create a post variable and assign it to null.

		try
		{
			// Stores the readable page URL before the request, so it names the requested title
			// whatever the fetch returns.
			guiScript.currentWikiPage = "https://" + language + ".wikipedia.org/wiki/" + pageTitle;
			hs_post = new WWW("https://" + language + ".wikipedia.org/w/api.php?format=json&action=query&redirects&indexpageids=1&prop=extracts&exintro=&explaintext=&titles=" + WWW.EscapeURL(WWW.UnEscapeURL(pageTitle)));
		}
		catch (System.NullReferenceException nre)
		{
			Debug.Log("Cannot access Wiki Intro API");
		}

		yield return hs_post; //Wait until the download is done.

		try
		{
			var N = SimpleJSON.JSON.Parse(hs_post.text);
			var pageID = N["query"]["pageids"][0];
			if (!isSingle)
			{
				infoPanelHeaderText.GetComponent<Text>().text = N["query"]["pages"][pageID]["title"].Value;
				infoPanelText.GetComponent<Text>().text = "\n" + N["query"]["pages"][pageID]["extract"].Value;
			}
			// A disambiguation result starts another lookup with " (star)" appended to the title;
			// this also happens when isSingle is true.
			if (N["query"]["pages"][pageID]["extract"].Value.Contains("may refer to:"))
			{
				StartCoroutine(WWW_GetWikiPageIntro(pageTitle + " (star)", language, isSingle));
			}
		}
		catch (System.NullReferenceException nre)
		{
			Debug.Log("Cannot parse JSON");
		}
	}

	/// mouse functions
	protected override void OnEnable()
	{
		// Subscribes the tap, touch-down and swipe handlers plus orientation changes; OnDisable
		// removes the same four, so the two lists must stay matched.
		LeanTouch.OnFingerUp += OnFingerUp;
		LeanTouch.OnFingerDown += OnFingerDown;
		LeanTouch.OnFingerSwipe += OnFingerSwipe;
		DeviceChange.OnOrientationChange += changeOrientation;
	}

	protected virtual void OnDisable()
	{
		LeanTouch.OnFingerUp -= OnFingerUp;
		LeanTouch.OnFingerDown -= OnFingerDown;
		LeanTouch.OnFingerSwipe -= OnFingerSwipe;
		DeviceChange.OnOrientationChange -= changeOrientation;
	}

	/// <summary>
	/// Recreates the banner ad at the top after a rotation, then hides it if either screen view is
	/// off its first screen, the direction panel flag is set or the navigation drawer background is
	/// active.
	/// </summary>
	public void changeOrientation(DeviceOrientation orientation)
	{
		EasyMobile.Advertising.DestroyBannerAd();
		EasyMobile.Advertising.ShowBannerAd(EasyMobile.BannerAdPosition.Top);
		if (guiScript.singleScreenViewScript.currentScreen != 0 || guiScript.screenViewScript.currentScreen != 0 || guiScript.panelDirection || guiScript.navDrawerBackground.activeSelf)
		{
			EasyMobile.Advertising.HideBannerAd();
		}
	}

	private void OnFingerUp(LeanFinger finger)
	{
		// Only quick taps count: the finger must not have started over UI, must already be lifted,
		// must be under one second old and must not have been recognised as a swipe.
		if (!finger.StartedOverGui && !finger.Set && finger.Age < 1.0f && !finger.Swipe)
		{
			var ray = finger.GetRay();
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask))
			{
				// A 3DObject hit only switches the panel to state 1, without clearing or reloading
				// any text.
				if (hit.transform.gameObject.tag == "3DObject")
				{
					guiScript.panelViewScript.Transition(1);
				}
				else
				{
					// Every other hit clears the panel and shows the progress bar before the kind
					// of hit is checked.
					guiScript.progressBar.SetActive(true);
					guiScript.refreshButton.SetActive(false);
					infoPanelHeaderText.GetComponent<Text>().text = string.Empty;
					infoPanelText.GetComponent<Text>().text = string.Empty;
					if (hit.transform.gameObject.tag == "ChangeSector")
					{
						ssec.isFirst = true;
						guiScript.panelViewScript.Transition(0);
						int dir = 1;
						int xx = 0;
						int yy = 0;
						int zz = 0;
						// Marker names encode the move: a leading "-" gives direction −1, anything
						// else +1, and the second character names the axis, so "-Y" calls
						// changeSector(0, −1, 0); names need at least two characters for
						// Substring.
						if (hit.transform.gameObject.name.Substring(0, 1) == "-")
						{
							dir = -1;
						}
						string coord = hit.transform.gameObject.name.Substring(1, 1);

						if (coord == "X")
						{
							xx = dir;
							// The labels are computed before changeSector, from the current sector
							// plus this move.
							calculateDirections(xx, yy, zz);
							ssec.changeSector(dir, 0, 0);
						}
						else if (coord == "Y")
						{
							yy = dir;
							calculateDirections(xx, yy, zz);
							ssec.changeSector(0, dir, 0);
						}
						else if (coord == "Z")
						{
							zz = dir;
							calculateDirections(xx, yy, zz);
							ssec.changeSector(0, 0, dir);
						}
					}
					else
					{
						infoPanelText.GetComponent<Text>().text = null;
						infoPanelDBText.GetComponent<Text>().text = null;
						// Sol is looked up on Wikipedia as "The Solar System", while the star list
						// below is still matched against the raw object name.
						if (hit.transform.gameObject.name == "Sol")
						{
							currentTouchedStructure = "The Solar System";
						}
						else
						{
							currentTouchedStructure = hit.transform.gameObject.name;
						}
						Select(hit.transform.gameObject);
						guiScript.panelViewScript.Transition(1);
						// Every star whose name equals the hit object's name starts a data
						// request, and currentObject ends as the last match; types other than Star
						// and Black Hole start no request.
						foreach (StarInfo star in ssec.SectorStars)
						{
							if (star.starName == hit.transform.gameObject.name)
							{
								currentObject = star;
								if (star.objectType == "Star")
								{
									StartCoroutine(GetObjectInfo(star, "http://www.galaxydata.example/getStarInfo/" + star.starID));
								}
								else if (star.objectType == "Black Hole")
								{
									StartCoroutine(GetObjectInfo(star, "http://www.galaxydata.example/getBlackHoleInfo/" + star.starID));
								}
							}
						}
						// Expansion comes after the star-list match, which compares against the
						// unexpanded name.
						if (currentTouchedStructure.StartsWith("Gl") && !currentTouchedStructure.Contains("Gliese"))
						{
							currentTouchedStructure = currentTouchedStructure.Replace("Gl", "Gliese");
						}
						// A final word of 1–2 characters is cut off before the lookup. For
						// example, "Gliese 667 C" has length 12 and its last space is at 10; 12−10
						// = 2 ≤ 3, so "Gliese 667" is requested. A name with no space is kept
						// whole.
						int whitespaceThresholdIndex = currentTouchedStructure.LastIndexOf(" ") >= 0 && currentTouchedStructure.Length - currentTouchedStructure.LastIndexOf(" ") <= 3 ? currentTouchedStructure.LastIndexOf(" ") : currentTouchedStructure.Length;
						// Passing false makes the intro fill the panel header and text.
						StartCoroutine(WWW_GetWikiPageLanguages(currentTouchedStructure.Substring(0, whitespaceThresholdIndex), false));
						
					}
				}
			}
			else if (!finger.IsOverGui && !smallInfoPanelVisible)
			{
				// A tap on empty space outside the GUI closes the panel (state 0) unless the small
				// info panel is open.
				guiScript.panelViewScript.Transition(0);
			}
		}
	}

	/// <summary>
	/// Each label is a neighbour of the sector reached by the offset; e.g. sector (2, 0, −1) moving
	/// +X gives "+X (4, 0, −1)" and "-X (2, 0, −1)".
	/// </summary>
	private void calculateDirections(int x, int y, int z)
	{
		//from x
		directions[0].text = "+X (" + (ssec.xSector + x + 1) + ", " + (ssec.ySector + y) + ", " + (ssec.zSector + z) + ")";
		directions[1].text = "-X (" + (ssec.xSector + x - 1) + ", " + (ssec.ySector + y) + ", " + (ssec.zSector + z) + ")";
		//from y
		directions[2].text = "+Y (" + (ssec.xSector + x) + ", " + (ssec.ySector + y + 1) + ", " + (ssec.zSector + z) + ")";
		directions[3].text = "-Y (" + (ssec.xSector + x) + ", " + (ssec.ySector + y - 1) + ", " + (ssec.zSector + z) + ")";
		//from z
		directions[4].text = "+Z (" + (ssec.xSector + x) + ", " + (ssec.ySector + y) + ", " + (ssec.zSector + z + 1) + ")";
		directions[5].text = "-Z (" + (ssec.xSector + x) + ", " + (ssec.ySector + y) + ", " + (ssec.zSector + z - 1) + ")";
	}

	/// <summary>
	/// Opens the info panel by name, shows the given header and starts the same trimmed Wikipedia
	/// lookup as a tap on a star.
	/// </summary>
	private void getStarInfo(string starName)
	{
		guiScript.panelViewScript.Transition("InfoPanel");
		infoPanelHeaderText.GetComponent<Text>().text = starName;
		if (currentTouchedStructure.StartsWith("Gl"))
		{
			currentTouchedStructure = currentTouchedStructure.Replace("Gl", "Gliese");
		}
		// Same trimming as in OnFingerUp: a final word of up to two characters after the last
		// space is dropped.
		int whitespaceThresholdIndex = currentTouchedStructure.LastIndexOf(" ") >= 0 && currentTouchedStructure.Length - currentTouchedStructure.LastIndexOf(" ") <= 3 ? currentTouchedStructure.LastIndexOf(" ") : currentTouchedStructure.Length;
		StartCoroutine(WWW_GetWikiPageLanguages(currentTouchedStructure.Substring(0, whitespaceThresholdIndex), false));
	}

	/// <summary>
	/// Leaves the close-up: hides both 3D models, shows the sector again, and restores the wide
	/// zoom (start 300, range 40–700) and the sector pitch and yaw.
	/// </summary>
	public void clickBackToSector()
	{
		starObject.SetActive(false);
		backToSectorButton.SetActive(false);
		bhObject.SetActive(false);
		ssec.sector.SetActive(true);
		refreshButton.SetActive(true);
		pivotScript.Pitch = 1.23f;
		pivotScript.Yaw = 22f;
		Distance = 300;
		DistanceMin = 40;
		DistanceMax = 700;
		uiLabel.SetActive(true);
		// Closes the direction panel if it is open, using the GUI's own toggle.
		if (guiScript.panelDirection)
		{
			guiScript.swipePanel();
		}
	}

	/// <summary>
	/// Switches to a close-up of currentObject with a near zoom (start 6, range 2–50); the model
	/// shown depends on objectType, and other types leave the sector visible.
	/// </summary>
	public void click3DView()
    {
        if (guiScript.panelDirection)
        {
            guiScript.swipePanel();
        }
        backToSectorButton.SetActive(true);
		refreshButton.SetActive(false);
		DistanceMin = 2;
		Distance = 6;
		DistanceMax = 50;
		pivotScript.Pitch = -15f;
		pivotScript.Yaw = 0f;
		uiLabel.SetActive(false);
		if (currentObject.objectType == "Star")
		{
			starObject.SetActive(true);
			ssec.sector.SetActive(false);
			Color materialColor = new Color();
			// starType holds a hex colour without "#", so it is prefixed before being parsed into
			// the material colour.
			ColorUtility.TryParseHtmlString("#" + currentObject.starType.ToUpper(), out materialColor);
			starMaterial.color = materialColor;
			// The base colour is four fifths of each channel (a channel of 1.0 becomes 0.8), while
			// the rim uses the full colour.
			starMaterial.SetColor("_Color", new Color((4f * materialColor.r) / 5f, (4f * materialColor.g) / 5f, (4f * materialColor.b) / 5f, 1));
			starMaterial.SetColor("_RimColor", materialColor);
			// Surface noise is re-randomised every time the view opens; the integer overload gives
			// a tile count from 5 to 29.
			starMaterial.SetFloat("_NoiseStrength", Random.Range(0.1f, 0.9f));
			starMaterial.SetFloat("_NoiseTile", Random.Range(5, 30));
			starMaterial.SetFloat("_NoiseBias", Random.Range(0.1f, 0.9f));

			// Child order matters: child 0 carries the atmosphere components, and children 1 and 2
			// carry the prominences.
			SgtAtmosphereDepth atmosDepth = starObject.transform.GetChild(0).GetComponent<SgtAtmosphereDepth>();
			atmosDepth.HorizonColor = new Color((4f * materialColor.r) / 5f, (4f * materialColor.g) / 5f, (4f * materialColor.b) / 5f, 1);
			atmosDepth.InnerColor = materialColor;
			atmosDepth.OuterColor = materialColor;
			// The new colours take effect through the UpdateTextures, UpdateMaterial and
			// UpdateOuters calls.
			atmosDepth.UpdateTextures();

			SgtProminence prom = starObject.transform.GetChild(1).GetComponent<SgtProminence>();
			prom.Color = materialColor;
			prom.UpdateMaterial();
			prom = starObject.transform.GetChild(2).GetComponent<SgtProminence>();
			prom.Color = materialColor;
			prom.UpdateMaterial();

			SgtAtmosphere atmosphere = starObject.transform.GetChild(0).GetComponent<SgtAtmosphere>();
			atmosphere.UpdateOuters();
		}
		else if (currentObject.objectType == "Black Hole")
		{
			bhObject.SetActive(true);
			ssec.sector.SetActive(false);
			// Black holes keep the sector view's pitch and yaw instead of the star close-up angle.
			pivotScript.Pitch = 1.23f;
			pivotScript.Yaw = 22f;
		}
        
    }

	/// database functions
	public IEnumerator GetObjectInfo(StarInfo star, string url)
	{
		WWW hs_post = null;

		try
		{
			hs_post = new WWW(url);
			Debug.Log(url);
		}
		catch (System.NullReferenceException nre)
		{
			Debug.Log("No Internet Connection");
		}

		yield return hs_post; //Wait until the download is done.

		try
		{
			var N = SimpleJSON.JSON.Parse(hs_post.text);
			BGImage.SetActive(true);
			panelRadius.SetActive(true);
			// An empty type on the first object marks a star record, and "Black Hole" selects the
			// black-hole layout; any other type writes no data text but still runs the
			// constellation and radius steps.
			if (N[0]["OBJECTS"][0]["TYPE"].Value.Length <= 0)
			{

				string catalogues = string.Empty;
				for (int i = 0; i < N[0]["CATALOGS"].Count; i++)
				{
					// GL designations are listed alone and others as catalogue plus designation,
					// each followed by "; ".
					if (N[0]["CATALOGS"][i]["CAT"].Value == "GL")
					{
						catalogues += N[0]["CATALOGS"][i]["DESIGNATION"].Value + "; ";
					}
					else
					{
						catalogues += N[0]["CATALOGS"][i]["CAT"].Value + " " + N[0]["CATALOGS"][i]["DESIGNATION"].Value + "; ";
					}
				}
				string spectralType = string.Empty;
				for (int i = 0; i < N[0]["SPECTRALINFO"].Count; i++)
				{
					spectralType += N[0]["SPECTRALINFO"][i]["SPEC"].Value + "; ";
				}

				infoPanelDBText.GetComponent<Text>().text = guiScript.FirstLetterToUpper(guiScript.miscStrings[2]) + ": " + catalogues + "\n"
						+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[3]) + ": " + star.systemType
						+ "\n" + "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[4]) + ": " + N[0]["TYPE"].Value + "\n";

				if (N[0]["YERKES"].Value != null && N[0]["YERKES"].Value != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += guiScript.FirstLetterToUpper(guiScript.miscStrings[5]) + ": " + N[0]["YERKES"].Value + "\n";
				}

				// Shown coordinates add ten units per sector, e.g. star.x 3.5 in xSector 2 gives
				// 23.5000.
				infoPanelDBText.GetComponent<Text>().text +=
					  "\nX: " + (star.x + (ssec.xSector * 10)).ToString("F4")
					+ "\nY: " + (star.y + (ssec.ySector * 10)).ToString("F4")
					+ "\nZ: " + (star.z + (ssec.zSector * 10)).ToString("F4")
					+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[6]) + ": " + star.distance.ToString("F4") + " " + guiScript.miscStrings[7] + "\n";

				// A radius of exactly 1 on any star but Sol shows the text in miscStrings[9]
				// instead of a number.
				if (star.radius == 1 && star.starName != "Sol")
				{
					infoPanelDBText.GetComponent<Text>().text += guiScript.FirstLetterToUpper(guiScript.miscStrings[8]) + ": " + guiScript.miscStrings[9] + "\n";
				}
				else
				{
					infoPanelDBText.GetComponent<Text>().text +=
						guiScript.FirstLetterToUpper(guiScript.miscStrings[8]) + ": " + star.radius.ToString("F4") + " " + guiScript.miscStrings[10] + " \n";
				}
				if (N[0]["SPEC"].Value != null && N[0]["SPEC"].Value != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[12]) + ": " + N[0]["SPEC"].Value + "\n";
				}
				// A temperature of zero is left out.
				if (N[0]["TEMP"].AsFloat != 0)
				{
					infoPanelDBText.GetComponent<Text>().text +=
						"\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[13]) + ": " + N[0]["TEMP"].AsFloat.ToString("F4") + " " + guiScript.FirstLetterToUpper(guiScript.miscStrings[14]) + "\n";
				}
				if (N[0]["BMV"].Value != null && N[0]["BMV"].Value + string.Empty != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += "BmV: " + N[0]["BMV"].Value + "\n";
				}
				if (N[0]["ABSMAG"].AsFloat != 0 && N[0]["ABSMAG"] + string.Empty != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += guiScript.FirstLetterToUpper(guiScript.miscStrings[15]) + ": " + N[0]["ABSMAG"].AsFloat.ToString("F4") + "\n";
				}
				if (N[0]["RV"].Value != null && N[0]["RV"].Value + string.Empty != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += guiScript.FirstLetterToUpper(guiScript.miscStrings[16]) + ": " + N[0]["RV"].Value + "\n";
				}
				if (spectralType + string.Empty != string.Empty)
				{
					infoPanelDBText.GetComponent<Text>().text += guiScript.FirstLetterToUpper(guiScript.miscStrings[17]) + ": " + spectralType + "\n";
				}
			}
			else if (N[0]["OBJECTS"][0]["TYPE"].Value == "Black Hole")
			{
				// Black holes hide the radius comparison, background and constellation views
				// before their text is built.
				panelRadius.SetActive(false);
				constellationText.SetActive(false);
				constellationPhoto.SetActive(false);
				BGImage.SetActive(false);
				infoPanelDBText.GetComponent<Text>().text = guiScript.FirstLetterToUpper(guiScript.miscStrings[18]) + ": " + N[0]["CIRC"].Value + " " + guiScript.miscStrings[19] + "\n"
					+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[20]) + ": " + N[0]["PERIOD"].Value + " " + guiScript.miscStrings[21] + "\n"
					+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[22]) + ": " + N[0]["TYPE"].Value + "\n"
					+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[23]) + ": " + N[0]["OBJECTS"][0]["MASS"].Value + "\n"
					+ " " + guiScript.FirstLetterToUpper(guiScript.miscStrings[24]) + "\n"
					+ guiScript.FirstLetterToUpper(guiScript.miscStrings[25]) + ": " + N[0]["OBJECTS"][0]["SMAXIS"].Value + "\n"
					+ " AU\n"
					+ guiScript.FirstLetterToUpper(guiScript.miscStrings[3]) + ": " + star.systemType + "\n"
					+ "\nX: " + (star.x + (ssec.xSector * 10)).ToString("F4")
					+ "\nY: " + (star.y + (ssec.ySector * 10)).ToString("F4")
					+ "\nZ: " + (star.z + (ssec.zSector * 10)).ToString("F4")
					+ "\n" + guiScript.FirstLetterToUpper(guiScript.miscStrings[6]) + ": " + star.distance.ToString("F4") + " " + guiScript.miscStrings[7] + "\n";
			}
			// The constellation sprite is chosen by exact name; if several sprites share the name
			// the last one wins, and with no match the previous sprite stays.
			if (N[0]["CONST"].Value.Length > 0)
			{
				constellationText.SetActive(true);
				constellationPhoto.SetActive(true);
				constellationText.GetComponent<Text>().text = guiScript.FirstLetterToUpper(guiScript.miscStrings[11]) + ": " + N[0]["CONST"].Value;
				Image constellationImage = constellationPhoto.GetComponent<Image>();
				try
				{
					foreach (Sprite image in constellationImages)
					{
						if (image.name == N[0]["CONST"].Value)
						{
							constellationImage.sprite = image;
						}
					}
				}
				catch (System.Exception e)
				{
					Debug.Log(e);
				}
			}
			else
			{
				constellationPhoto.SetActive(false);
				constellationText.GetComponent<Text>().text = string.Empty;
			}
			Sprite radiusImg = null;
			// Each listed colour code picks one radius sprite by index; any other code leaves
			// radiusImg null, so the radius image ends up with no sprite.
			if (star.starType.ToUpper() == "FF0000") { radiusImg = starRadiusImage[0]; }
			else if (star.starType.ToUpper() == "FF6600") { radiusImg = starRadiusImage[1]; }
			else if (star.starType.ToUpper() == "990000") { radiusImg = starRadiusImage[2]; }
			else if (star.starType.ToUpper() == "660033") { radiusImg = starRadiusImage[3]; }
			else if (star.starType.ToUpper() == "660066") { radiusImg = starRadiusImage[4]; }
			else if (star.starType.ToUpper() == "FFFF00") { radiusImg = starRadiusImage[5]; }
			else if (star.starType.ToUpper() == "F1F1F1") { radiusImg = starRadiusImage[6]; }
			else if (star.starType.ToUpper() == "F0F0F0") { radiusImg = starRadiusImage[7]; }
			else if (star.starType.ToUpper() == "4F96DB") { radiusImg = starRadiusImage[8]; }
			else if (star.starType.ToUpper() == "3366FF") { radiusImg = starRadiusImage[9]; }
			else if (star.starType.ToUpper() == "00FF00") { radiusImg = starRadiusImage[10]; }
			try
			{
				radiusImage.sprite = radiusImg;
			}
			catch (System.Exception e)
			{
				Debug.Log(e);
			}
			// Sol has nothing to be compared with, so the background and radius panel stay hidden.
			if (star.starName == "Sol")
			{
				BGImage.SetActive(false);
				panelRadius.SetActive(false);
			}
			else
			{
				// The larger body is drawn at full size and the other is scaled by the ratio:
				// radius 4 shrinks the sun marker to 0.25, and radius 0.5 shrinks the star marker
				// to 0.5.
				if (star.radius > 1)
				{
					sunRadiusItem.transform.GetChild(0).transform.GetChild(0).localScale = new Vector3(1f / star.radius, 1f / star.radius, 1f);
					starRadiusItem.transform.GetChild(0).transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
				}
				else
				{
					starRadiusItem.transform.GetChild(0).transform.GetChild(0).localScale = new Vector3(star.radius, star.radius, 1f);
					sunRadiusItem.transform.GetChild(0).transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
				}
				starRadiusItem.transform.GetChild(1).GetComponent<Text>().text = star.starName;
			}
		}
		catch (System.NullReferenceException nre)
		{
			Debug.Log("No Internet Connection");
		}

	}


    /// swipe functions
    private void OnFingerDown(LeanFinger finger)
    {
		// With the small info panel open, touching down outside the GUI switches the panel view to
		// state 2.
		if (!finger.IsOverGui && smallInfoPanelVisible)
		{
			guiScript.panelViewScript.Transition(2);
		}
	}

	/// <summary>
	/// A swipe that starts on a selected UI object named "Bar" clicks every Button beneath it,
	/// inactive ones included, in hierarchy order.
	/// </summary>
	public void OnFingerSwipe(LeanFinger finger)
	{
		if (finger.StartedOverGui
			&& EventSystem.current.currentSelectedGameObject != null
			&& EventSystem.current.currentSelectedGameObject.name == "Bar")
		{
			Button[] buttons = EventSystem.current.currentSelectedGameObject.GetComponentsInChildren<Button>(true);
			foreach (Button b in buttons.Where(ob => ob != this.transform))
			{
				b.onClick.Invoke();
			}
		}
	}
	
	/// <summary>
	/// Resets the selected object's label (the TextMeshPro on its first grandchild) to white and
	/// clears the selection; the object must have that grandchild.
	/// </summary>
	private void Deselect()
    {
		if (SelectedGameObject != null)
		{
			if (SelectedGameObject.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshPro>())
			{
				SelectedGameObject.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshPro>().color = Color.white;
			}
			SelectedGameObject = null;
		}
	}

	/// <summary>
	/// Selecting the object that is already selected does nothing; otherwise the old label turns
	/// white and the new one turns green.
	/// </summary>
	public void Select(GameObject newGameObject)
	{
		if (newGameObject != SelectedGameObject)
		{
			Deselect();
			SelectedGameObject = newGameObject;
			if (SelectedGameObject.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshPro>())
			{
				SelectedGameObject.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshPro>().color = Color.green;
			}
		}
	}
}

}
