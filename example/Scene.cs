// What the engine does when it loads the scene: builds the objects that the scripts' fields name,
// fills those fields, wires the switches and buttons, and turns typed commands into the input events
// the scripts listen to. Art is left blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EasyMobile;
using Lean.Touch;
using MaterialUI;
using SectorScene;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The constructor only builds and wires objects: no Awake, Start or Update runs until the first
/// EngineLoop.Frame, which Settle drives. So every field the scripts read at start, such as ssec's
/// label and secGen or gui's miscStrings and progressBar, must be set before Settle is first
/// called.
/// </summary>
public class Scene : IDisposable
{
	public readonly selectSector ssec;
	public readonly SectorGUI2 gui;
	public readonly TouchCamera_Sector touchCamera;
	public readonly searchSystem search;
	/// <summary>
	/// Taken from gui's volumeSlider after Fill has created it; the slide command writes its inner
	/// Slider and then calls syncVolume.
	/// </summary>
	private readonly MaterialSlider volumeSlider;
	/// <summary>
	/// The same list object becomes gui.allTranslations, so it ends up holding one entry per switch
	/// and checkbox made through Switch, plus the Rate and Settings texts.
	/// </summary>
	private readonly List<AllTranslations> translations = new List<AllTranslations>();

	public Scene()
	{
		ssec = new GameObject("SectorSelector").AddComponent<selectSector>();
		// generateSector sits on the same object as selectSector and the two are linked both ways
		// below: selectSector calls generateStars, and generateStars reads back selectSector's
		// star list and sector.
		generateSector secGen = ssec.gameObject.AddComponent<generateSector>();
		gui = new GameObject("GUI").AddComponent<SectorGUI2>();
		touchCamera = new GameObject("Main Camera").AddComponent<TouchCamera_Sector>();
		search = new GameObject("Search").AddComponent<searchSystem>();
		new GameObject("DeviceChange").AddComponent<DeviceChange>();
		// This is set before any swipe command, which writes currentSelectedGameObject on it.
		EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();

		ssec.sector = new GameObject("Sector");
		ssec.uiLabel = UI("SectorLabel").GetComponent<Text>();
		ssec.secGen = secGen;
		// Private serialized fields are written by name through reflection. A misspelt name makes
		// Field return null, so SetValue throws a NullReferenceException here rather than failing
		// later.
		Set(ssec, "guiScript", gui);
		Set(secGen, "ssec", ssec);
		Set(secGen, "guiScript", gui);

		// Makes one marker per face of the sector cube, whose local space runs from 0 to 10; i / 2
		// picks the axis and i % 2 the sign. For example i = 3 ("-Y") gives step (0, -1, 0),
		// position (5, 0, 5) and text "-Y (0, -1, 0)".
		string[] markers = { "+X", "-X", "+Y", "-Y", "+Z", "-Z" };
		touchCamera.directions = new List<TextMeshPro>();
		for (int i = 0; i < markers.Length; i++)
		{
			float[] step = new float[3];
			step[i / 2] = i % 2 == 0 ? 1 : -1;
			GameObject marker = new GameObject(markers[i]);
			// The tag and the sphere collider let a tap ray hit the marker, and as children of the
			// sector the markers' positions follow the sector object.
			marker.tag = "ChangeSector";
			marker.transform.parent = ssec.sector.transform;
			marker.transform.localPosition = new Vector3(5 + 5 * step[0], 5 + 5 * step[1], 5 + 5 * step[2]);
			marker.AddComponent<SphereCollider>();
			GameObject label = new GameObject("Direction");
			label.transform.parent = marker.transform;
			TextMeshPro direction = label.AddComponent<TextMeshPro>();
			direction.text = markers[i] + " (" + step[0] + ", " + step[1] + ", " + step[2] + ")";
			touchCamera.directions.Add(direction);
		}

		Set(gui, "starNamesSwitch", Switch("StarNamesSwitch", "Star names", "Switch", true, gui.toggleStarNames));
		// generateSector gets the same switch object, since generateStars reads its Toggle to
		// decide whether new star labels show.
		Set(secGen, "starNamesSwitch", Get(gui, "starNamesSwitch"));
		Set(gui, "gridSwitch", Switch("GridSwitch", "Grid", "Switch", true, gui.toggleGrid));
		Set(gui, "sectorTransitionsSwitch", Switch("SectorTransitionsSwitch", "Sector transitions", "Switch", true, gui.toggleSectorTransitions));
		// The lambdas pass the category index: 0 for star systems and 1 for black holes.
		gui.starSystemSwitch = Switch("StarSystemSwitch", "Star systems", "Switch", true, () => gui.toggleCategories(0));
		gui.blackHoleSwitch = Switch("BlackHoleSwitch", "Black holes", "Switch", false, () => gui.toggleCategories(1));
		gui.starNameCheckbox = Switch("StarNameCheckbox", "Star name", "Checkbox", false, gui.toggleStarName);
		gui.catalogCheckbox = Switch("CatalogCheckbox", "Catalog", "Checkbox", false, gui.toggleCatalog);
		gui.constellationCheckbox = Switch("ConstellationCheckbox", "Constellation", "Checkbox", false, gui.toggleConstellation);
		gui.starTypeCheckbox = Switch("StarTypeCheckbox", "Star type", "Checkbox", false, gui.toggleStarType);
		gui.blackHoleNameCheckbox = Switch("BlackHoleNameCheckbox", "Black hole name", "Checkbox", false, gui.toggleBlackHoleName);
		foreach (string text in new[] { "RateText", "SettingsText" })
		{
			// Only these two texts go in with GO_TYPE "Text"; each switch and checkbox adds its
			// own entry inside Switch.
			translations.Add(new AllTranslations { ENGLISH_TEXT = text == "RateText" ? "Rate this app" : "Settings", GO_TYPE = "Text", GO = UI(text) });
		}
		gui.allTranslations = translations;
		// These content panels, like the progress bar and drawer background below, are created
		// inactive, so Find prefers an active object of the same name over them.
		foreach (string content in new[] { "starNameContent", "catalogContent", "constellationContent", "starTypeContent", "blackHoleContent", "blackHoleNameContent" })
		{
			Set(gui, content, UI(content, false));
		}
		gui.progressBar = UI("ProgressBar", false);
		gui.navDrawerBackground = UI("NavDrawerBackground", false);
		// selectSector reads entries 0 and 1 ("sector" and "stars") around the coordinates and
		// star count of its label, so the order of this list matters.
		gui.miscStrings = new List<string> { "sector", "stars", "catalogues", "system type", "type", "Yerkes class",
			"distance", "light years", "radius", "unknown", "Sun radii", "constellation", "spectral type",
			"temperature", "kelvin", "absolute magnitude", "radial velocity", "spectral info", "circumference", "km",
			"period", "days", "type", "mass", "Sun masses", "semi-major axis" };
		gui.toastMessages = new List<string> { "Thank you for your purchase. Ads were removed.",
			"No internet connection. Please try again.", "Your purchase was restored.",
			"There is no purchase to restore.", "Please wait.",
			"No internet connection. The translation could not be loaded.",
			"No internet connection. The languages could not be loaded.",
			"The encyclopedia could not be reached.",
			"There is no article in your language. The English one is shown.",
			"Rate", "Do you like", "We are sorry. Please tell us what went wrong.",
			"Thank you. Please rate us on the store.", "Later.", "No, thanks.", "Rate now.", "Cancel.", "Send feedback." };
		// These references are set before Fill, which only fills fields that are still null, so
		// Fill keeps them instead of replacing them with blank objects.
		Set(gui, "touchCameraScript", touchCamera);
		Set(gui, "searchScript", search);
		Set(gui, "ssec", ssec);
		Fill(gui);
		// navDrawer and volumeSlider exist only once Fill has created them, so these lines must
		// come after it.
		gui.navDrawer.backgroundGameObject = gui.navDrawerBackground;
		volumeSlider = (MaterialSlider)Get(gui, "volumeSlider");
		volumeSlider.slider = volumeSlider.gameObject.AddComponent<Slider>();
		Button arrow = UI("Arrow").AddComponent<Button>();
		arrow.onClick.AddListener(gui.swipePanel);
		arrow.transform.parent = new GameObject("Bar").transform;

		GameObject starObject = Model("Star3D");
		// The atmosphere is parented before the prominences, so GetChild(0) below is the
		// Atmosphere and the prominences become children 1 and 2.
		new GameObject("Atmosphere").transform.parent = starObject.transform;
		starObject.transform.GetChild(0).gameObject.AddComponent<SgtAtmosphereDepth>();
		starObject.transform.GetChild(0).gameObject.AddComponent<SgtAtmosphere>();
		for (int i = 1; i <= 2; i++)
		{
			GameObject prominence = new GameObject("Prominence" + i);
			prominence.AddComponent<SgtProminence>();
			prominence.transform.parent = starObject.transform;
		}
		// The models and radius items are built here rather than by Fill, which would give them
		// only a bare UI object without these children, tags and colliders.
		Set(touchCamera, "starObject", starObject);
		Set(touchCamera, "bhObject", Model("BlackHole3D"));
		Set(touchCamera, "sunRadiusItem", RadiusItem("SunRadius"));
		Set(touchCamera, "starRadiusItem", RadiusItem("StarRadius"));
		Set(touchCamera, "refreshButton", gui.refreshButton);
		Set(touchCamera, "uiLabel", ssec.uiLabel.gameObject);
		Set(touchCamera, "guiScript", gui);
		Set(touchCamera, "ssec", ssec);
		Set(touchCamera, "starRadiusImage", new[] { "FF0000", "FF6600", "990000", "660033", "660066", "FFFF00",
			"F1F1F1", "F0F0F0", "4F96DB", "3366FF", "00FF00" }.Select(name => new Sprite { name = name }).ToList());
		Set(touchCamera, "constellationImages", new[] { "Centaurus", "Ophiuchus", "Ursa Major", "Leo", "Virgo" }
			.Select(name => new Sprite { name = name }).ToList());
		// SelectedGameObject is the one empty camera field that Fill leaves null.
		Fill(touchCamera, "SelectedGameObject");
	}

	/// <summary>A UI object with a text and an image, as most of the scene's panels and labels are.</summary>
	private static GameObject UI(string name, bool active = true)
	{
		GameObject ui = new GameObject(name, typeof(RectTransform));
		ui.AddComponent<Text>();
		ui.AddComponent<Image>();
		ui.SetActive(active);
		return ui;
	}

	/// <summary>A switch or checkbox: its Toggle, and its label as child 1, wired to the method it calls.</summary>
	private GameObject Switch(string name, string english, string type, bool isOn, Action changed)
	{
		GameObject toggle = new GameObject(name, typeof(RectTransform));
		if (type == "Switch")
		{
			MaterialSwitch materialSwitch = toggle.AddComponent<MaterialSwitch>();
			materialSwitch.toggleOnLabel = materialSwitch.toggleOffLabel = english;
		}
		else
		{
			MaterialCheckbox checkbox = toggle.AddComponent<MaterialCheckbox>();
			checkbox.toggleOnLabel = checkbox.toggleOffLabel = english;
		}
		Toggle uiToggle = toggle.AddComponent<Toggle>();
		// isOn is set before the listener is added, so the starting state does not call the gui
		// method; only later changes do.
		uiToggle.isOn = isOn;
		uiToggle.onValueChanged.AddListener(value => changed());
		// Icon is parented first so that Label becomes child 1.
		new GameObject("Icon", typeof(RectTransform)).transform.parent = toggle.transform;
		GameObject label = new GameObject("Label", typeof(RectTransform));
		label.AddComponent<Text>().text = english;
		label.transform.parent = toggle.transform;
		// GO_TYPE records "Switch" or "Checkbox", matching the component added above.
		translations.Add(new AllTranslations { ENGLISH_TEXT = english, GO_TYPE = type, GO = toggle });
		return toggle;
	}

	/// <summary>A close-up model, hidden until the 3D view, far from the sector.</summary>
	private static GameObject Model(string name)
	{
		GameObject model = new GameObject(name);
		model.tag = "3DObject";
		model.transform.localPosition = new Vector3(1000, 0, 0);
		// The radius-1 collider lets a tap ray hit the model once it is active.
		model.AddComponent<SphereCollider>().radius = 1;
		model.SetActive(false);
		return model;
	}

	/// <summary>A radius comparison item: its scaled circle as child 0 of child 0, its name as child 1.</summary>
	private static GameObject RadiusItem(string name)
	{
		GameObject item = new GameObject(name, typeof(RectTransform));
		GameObject frame = new GameObject("Frame", typeof(RectTransform));
		frame.transform.parent = item.transform;
		new GameObject("Circle", typeof(RectTransform)).transform.parent = frame.transform;
		UI("Name").transform.parent = item.transform;
		return item;
	}

	private static FieldInfo Field(object script, string name)
	{
		// Looks up instance fields of any visibility on the runtime type; a private field declared
		// only on a base class is not found. An unknown name gives null, so Set and Get then throw
		// a NullReferenceException.
		return script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	public static void Set(object script, string name, object value)
	{
		Field(script, name).SetValue(script, value);
	}

	public static object Get(object script, string name)
	{
		return Field(script, name).GetValue(script);
	}

	/// <summary>Gives each serialized object field still empty a blank object of its type, named after it.</summary>
	private static void Fill(MonoBehaviour script, params string[] leftEmpty)
	{
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			// Skips private fields without [SerializeField], fields already set (so references
			// wired earlier survive), and names in leftEmpty.
			if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.GetValue(script) != null || leftEmpty.Contains(field.Name))
			{
				continue;
			}
			Type type = field.FieldType;
			// RectTransform is tested before the Component case because it is itself a Component;
			// this way the new object's own transform is returned rather than a second one being
			// attached. A GameObject field gets a UI object, so TextOf can read its Text, and
			// other types such as lists, strings or numbers are left as they are.
			object value = type == typeof(GameObject) ? UI(field.Name)
				: type == typeof(RectTransform) ? new GameObject(field.Name, typeof(RectTransform)).transform
				: typeof(Component).IsAssignableFrom(type) ? new GameObject(field.Name, typeof(RectTransform)).AddComponent(type)
				: type == typeof(Material) ? new Material()
				: type == typeof(Sprite) ? new Sprite { name = field.Name }
				: null;
			if (value != null)
			{
				field.SetValue(script, value);
			}
		}
	}

	private static GameObject Find(string name)
	{
		// Among objects with the same name, the first active one in creation order wins, then the
		// first inactive one; for example, of two star labels named "Name" the one made first is
		// returned. No match throws, and Program prints the message.
		return GameObject.all.FirstOrDefault(o => o.name == name && o.activeInHierarchy)
			?? GameObject.all.FirstOrDefault(o => o.name == name)
			?? throw new ArgumentException("No object is named " + name);
	}

	/// <summary>Runs the frames until the downloads that the scripts wait for are in.</summary>
	public void Settle()
	{
		EngineLoop.Settle();
	}

	/// <summary>One typed command, turned into the input the scripts listen to.</summary>
	public void Run(string line)
	{
		// The line splits into at most two parts, so an argument may hold spaces: "click method 3"
		// gives the command "click" and the argument "method 3". A command without an argument
		// gets null, which makes the commands that need one throw.
		string[] words = line.Trim().Split(' ', 2);
		string argument = words.Length > 1 ? words[1] : null;
		switch (words[0])
		{
			case "tap":
				// A bare tap starts at (0, 0, -1000) and points further away along -z, so it meets
				// nothing. A named tap starts 2 units in front of the object and points at it: for
				// a star of radius 0.3 the hit lies 1.7 units along, unless another collider is
				// nearer on that line.
				Vector3 target = argument == null ? new Vector3(0, 0, -1000) : Find(argument).transform.position;
				Ray ray = argument == null ? new Ray(target, new Vector3(0, 0, -1)) : new Ray(target - new Vector3(0, 0, 2), new Vector3(0, 0, 1));
				LeanTouch.OnFingerUp?.Invoke(new LeanFinger { Age = 0.1f, ray = ray });
				break;
			case "down":
				LeanTouch.OnFingerDown?.Invoke(new LeanFinger());
				break;
			case "small":
				touchCamera.smallInfoPanelVisible = argument == "on";
				break;
			case "swipe":
				EventSystem.current.currentSelectedGameObject = Find(argument);
				LeanTouch.OnFingerSwipe?.Invoke(new LeanFinger { StartedOverGui = true, Swipe = true });
				break;
			case "key":
				// The key stays in keysDown only until the end of the next frame, which the Settle
				// call below always runs, so GetKeyDown sees it for that one frame.
				Input.keysDown.Add(Enum.Parse<KeyCode>(argument));
				break;
			case "pause":
				EngineLoop.Pause(argument == "on");
				break;
			case "rotate":
				// DeviceChange notices the new orientation in its Update on the next frame and
				// raises its event.
				Input.deviceOrientation = Enum.Parse<DeviceOrientation>(argument);
				break;
			case "click":
				Click(argument.Split(' ', 2));
				break;
			case "flip":
				Toggle toggle = Find(argument).GetComponent<Toggle>();
				// Flipping raises onValueChanged, which calls the gui method that Switch wired to
				// this toggle.
				toggle.isOn = !toggle.isOn;
				break;
			case "pick":
				gui.languageDD.currentlySelected = int.Parse(argument);
				gui.changeLanguage();
				break;
			case "slide":
				volumeSlider.slider.value = float.Parse(argument);
				gui.syncVolume();
				break;
			case "wait":
				// Each frame advances Time.time by 1/30 s, so "wait 2" runs 60 frames and lets a
				// WaitForSeconds(2) elapse.
				for (int i = 0; i < float.Parse(argument) * 30; i++)
				{
					EngineLoop.Frame();
				}
				break;
			default:
				throw new ArgumentException("Unknown command: " + words[0]);
		}
		// Every command ends with at least one frame, since Settle's loop runs Frame before it
		// checks for pending downloads.
		Settle();
	}

	/// <summary>A button's onClick: the public method of that name, with its argument where it takes one.</summary>
	private void Click(string[] call)
	{
		// gui is searched before touchCamera, so a public method name found on both calls gui's.
		// GetMethod finds public methods only and throws on overloaded names.
		foreach (MonoBehaviour script in new MonoBehaviour[] { gui, touchCamera })
		{
			MethodInfo method = script.GetType().GetMethod(call[0]);
			if (method != null)
			{
				ParameterInfo[] parameters = method.GetParameters();
				// The argument text is converted to the first parameter's type, so "3" becomes int
				// 3. A method with more than one parameter makes Invoke throw, and a method with
				// one parameter but no argument text makes call[1] throw.
				method.Invoke(script, parameters.Length == 0 ? null : new[] { Convert.ChangeType(call[1], parameters[0].ParameterType) });
				return;
			}
		}
		throw new ArgumentException("No button calls " + call[0]);
	}

	private static string TextOf(object gameObject)
	{
		// These objects come from Fill, which gives each GameObject field a Text through UI.
		return ((GameObject)gameObject).GetComponent<Text>().text;
	}

	/// <summary>What the screen shows.</summary>
	public string Screen()
	{
		return "Sector label: " + ssec.uiLabel.text
			+ "\nDirections: " + string.Join(", ", touchCamera.directions.Select(direction => direction.text))
			+ "\nPanel: " + gui.panelViewScript.currentScreen + (gui.panelDirection ? " (expanded)" : string.Empty)
			+ " | " + TextOf(Get(touchCamera, "infoPanelHeaderText")) + " |" + TextOf(Get(touchCamera, "infoPanelText"))
			+ "\nDatabase: " + TextOf(Get(touchCamera, "infoPanelDBText"))
			+ "\nBanner: " + (Advertising.bannerShowing == null ? "none" : Advertising.bannerShowing == true ? "shown" : "hidden");
	}

	public void Dispose()
	{
		// GameObject.all and the coroutine list are static, so without Unload a later Scene would
		// share the old objects and coroutines.
		EngineLoop.Unload();
	}
}
