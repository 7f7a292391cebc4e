/*
 * Drives the sector scene's menus, settings, localization, ads and the remove-ads purchase. Start
 * copies the English string lists and restores the banner and volume. One frame later LoadSettings
 * restores purchases and calls loadInfo, which either reapplies stored settings and cached
 * translations or, on a first run, hands over to createNewOptions to detect the device language
 * and fetch the language list. WWW_PostGoogleTranslation sends every English label and message to
 * the server in one batch, writes the answers into the UI, toastMessages and miscStrings, and
 * caches the pairs in savedTranslations. Every network action first runs DoInternetCheck, whose
 * callback fires on a later frame. Settings persist through ES2 under keys sharing one file
 * prefix, and the key saved by the remove-ads purchase suppresses banner and interstitial display.
 */
using System;
using System.Collections.Generic;
using RestSharp.Contrib;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using Random = UnityEngine.Random;
using MaterialUI;
using System.Collections;
using TMPro;
using EasyMobile;

namespace SectorScene
{
    public class SectorGUI2 : MonoBehaviour
    {
        /// <summary>
        /// English text paired with its translation for the current language; filled from the
        /// server response, saved to storage and reused by loadInfo, so a restart needs no request
        /// while every string finds a match.
        /// </summary>
        private List<SaveTranslations> savedTranslations= new List<SaveTranslations>();
        /// <summary>
        /// Languages from the server list, kept in the same order as the dropdown entries;
        /// changeLanguage maps the dropdown's selected index straight into this list.
        /// </summary>
        private List<GoogleLanguages> languageDDList;
        public String currentWikiPage;
        public String link;

        /// <summary>
        /// Current language code; en means no translation is applied and the English-page button is
        /// hidden.
        /// </summary>
        public string language = "en";
        public MaterialDropdown languageDD;
        /// <summary>
        /// True while the info panel is expanded to full screen; swipePanel flips it, and Update
        /// reads it to collapse the panel on Escape.
        /// </summary>
        public bool panelDirection = false;

        public bool ads = true;
        public int bannerID = 0;
        /// <summary>
        /// Counts connected restorePurchase runs; the first, made at startup by LoadSettings, stays
        /// silent, and later runs show a toast.
        /// </summary>
        private int restorePurchaseOnce=0;
        public MaterialNavDrawer navDrawer;

        [SerializeField]
        private RectTransform infoPanel;
        [SerializeField]
        private RectTransform miniPanelHeight;
        [SerializeField]
        private RectTransform miniPanelContent;
        [SerializeField]
        private RectTransform panelScrollContent;
        [SerializeField]
        private GameObject infoPanelArrow;
        [SerializeField]
        private GameObject miniPanelScrollbar;
        [SerializeField]
        private GameObject starNamesSwitch;
        [SerializeField]
        private GameObject gridSwitch;
        [SerializeField]
        private GameObject grid;
        [SerializeField]
        private GameObject catalogDDText;
        [SerializeField]
        private GameObject constellationDDText;

        [SerializeField]
        private GameObject starContent;
        [SerializeField]
        private GameObject blackHoleContent;
        [SerializeField]
        private GameObject starNameContent;
        [SerializeField]
        private GameObject catalogContent;
        [SerializeField]
        private GameObject constellationContent;
        [SerializeField]
        private GameObject starTypeContent;
        [SerializeField]
        private GameObject blackHoleNameContent;

        [SerializeField]
        private GameObject soundButton;
        [SerializeField]
        private GameObject sectorTransitionsSwitch;
        public GameObject starSystemSwitch;
        public GameObject blackHoleSwitch;
        public GameObject blackHoleNameCheckbox;
        public GameObject starNameCheckbox;
        public GameObject catalogCheckbox;
        public GameObject constellationCheckbox;
        public GameObject starTypeCheckbox;
        public GameObject progressBar;
        public GameObject refreshButton;
        public GameObject englishPageButtonSingle;
        public GameObject navDrawerBackground;

        /// <summary>
        /// UI elements to localize, each with its English text and a GO_TYPE of Switch, Checkbox or
        /// Text that decides which components receive the translated string.
        /// </summary>
        public List<AllTranslations> allTranslations;

        /// <summary>
        /// Labels whose current text saveInfo persists, each under a key built from the
        /// GameObject's name.
        /// </summary>
        private List<GameObject> menuLabels = new List<GameObject>();

        [SerializeField]
        public List<String> miscStrings = new List<String>();
        [SerializeField]
        public List<String> toastMessages = new List<String>();
        // The scene's English strings, from which each language change starts.
        private List<String> englishMiscStrings, englishToastMessages;
        /// <summary>
        /// Mirrors the sector-transitions switch; toggleSectorTransitions keeps it in step and
        /// persists the value.
        /// </summary>
        public bool sectorTransitions=true;

        public ScreenView singleScreenViewScript;
        public ScreenView panelViewScript;
        public ScreenView screenViewScript;

        [SerializeField]
        private TouchCamera_Sector touchCameraScript;

        [SerializeField]
        private searchSystem searchScript;
        [SerializeField]
        private selectSector ssec;

        [SerializeField]
        private Sprite soundOffImage;
        [SerializeField]
        private MaterialSlider volumeSlider;
        [SerializeField]
        private AudioSource audioSource;

        void Awake()
        {
            InitLandscapeSupport();
        }

        void OnApplicationPause(bool pause)
        {
            // Re-reading on resume lets a rotation-lock change made while the app was in the
            // background take effect.
            if (!pause)
            {
                InitLandscapeSupport();
            }
        }

        /// <summary>
        /// Portrait is always allowed; upside-down and both landscape orientations follow whether
        /// AndroidRotationLockUtil reports that autorotation is allowed.
        /// </summary>
        private void InitLandscapeSupport()
        {
            bool autoLandscape = AndroidRotationLockUtil.AllowAutorotation();
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = autoLandscape;
            Screen.autorotateToLandscapeLeft = autoLandscape;
            Screen.autorotateToLandscapeRight = autoLandscape;
        }

        void OnEnable()
        {
            // The purchase, restore and interstitial handlers are removed again in OnDisable, so
            // enabling the component twice does not double them.
            Advertising.InterstitialAdCompleted += InterstitialAdCompletedHandler;
            Advertising.AdsRemoved += AdsRemovedHandler;
            InAppPurchasing.RestoreCompleted += RestoreCompletedHandler;
            InAppPurchasing.RestoreFailed += RestoreFailedHandler;
            EasyMobile.InAppPurchasing.PurchaseCompleted += PurchaseCompletedHandler;
            EasyMobile.InAppPurchasing.PurchaseFailed += PurchaseFailedHandler;
        }

        void OnDisable()
        {
            EasyMobile.InAppPurchasing.PurchaseCompleted -= PurchaseCompletedHandler;
            EasyMobile.InAppPurchasing.PurchaseFailed -= PurchaseFailedHandler;
            Advertising.InterstitialAdCompleted -= InterstitialAdCompletedHandler;
            InAppPurchasing.RestoreCompleted -= RestoreCompletedHandler;
            InAppPurchasing.RestoreFailed -= RestoreFailedHandler;
        }

        /// <summary>
        /// clickExitButton shows the interstitial instead of quitting, so the quit happens here
        /// once the ad is closed.
        /// </summary>
        void InterstitialAdCompletedHandler(InterstitialAdNetwork network, AdLocation location)
        {
            Debug.Log("Interstitial ad has been closed.");
            Application.Quit();
        }

        void AdsRemovedHandler()
        {
            Debug.Log("Ads were removed.");
            // The handler removes itself after the first event, so it runs at most once per
            // subscription.
            Advertising.AdsRemoved -= AdsRemovedHandler;
        }

        /// <summary>
        /// Only the Remove ads product is handled: toast 0 is shown, the marker key is saved so
        /// Start skips the banner on later runs, and ads are removed for this session.
        /// </summary>
        private void PurchaseCompletedHandler(IAPProduct product)
        {
            switch (product.Name)
            {
                case "Remove ads":
                    ToastMessage(toastMessages[0]);
                    ES2.Save("t", "s2settings.gal?tag=adf");
                    Advertising.RemoveAds();
                    Debug.Log("Remove ads was purchased");
                    break;
            }
        }

        private void PurchaseFailedHandler(IAPProduct product)
        {
            Debug.Log("Remove ads has failed.");
        }

        void RestoreFailedHandler()
        {
            Debug.Log("The purchase restoration has failed.");
        }

        void RestoreCompletedHandler()
        {
            Debug.Log("All purchases have been restored successfully.");
        }

        /// <summary>
        /// The store purchase starts only after the connectivity check succeeds; offline the user
        /// gets toast 1 and no store request is made.
        /// </summary>
        public void purchaseItem()
        {
            StartCoroutine(DoInternetCheck(isConnected =>
            {
                if (isConnected)
                {
                    InAppPurchasing.Purchase("Remove ads");
                }
                else
                {
                    ToastMessage(toastMessages[1]);
                }
            }));
        }

        /// <summary>
        /// Ownership is read from the store and the marker key rewritten, so an owner whose marker
        /// key is missing regains the ad-free state; toasts 2 and 3 report owned or not owned,
        /// except on the first connected run.
        /// </summary>
        public void restorePurchase()
        {
            StartCoroutine(DoInternetCheck(isConnected =>
            {
                if (isConnected)
                {
                    bool isProductOwned = InAppPurchasing.IsProductOwned("Remove ads");
                    if (isProductOwned)
                    {
                        if (restorePurchaseOnce != 0)
                        {
                            ToastMessage(toastMessages[2]);
                        }
                        ES2.Save("t", "s2settings.gal?tag=adf");
                        Advertising.RemoveAds();
                    }
                    else
                    {
                        if (restorePurchaseOnce != 0)
                        {
                            ToastMessage(toastMessages[3]);
                        }
                    }

                    // Counted only when connected, so an offline startup leaves the next connected
                    // run silent as well.
                    restorePurchaseOnce++;
                }
            }));
        }

        void Start()
        {
            // The English lists are copied before loadInfo can overwrite miscStrings and
            // toastMessages, so changeLanguage can restart from English at any time.
            englishMiscStrings = new List<String>(miscStrings);
            englishToastMessages = new List<String>(toastMessages);
            // Without the marker key saved by a purchase or restore, a top banner is shown from
            // the start.
            if (!ES2.Exists("s2settings.gal?tag=adf"))
            {
                Advertising.ShowBannerAd(BannerAdPosition.Top);
            }
            Application.targetFrameRate = 30;
            // A saved volume is restored on both the audio source and the slider, which differ by
            // a factor of 30: a stored 0.5 puts the slider at 15; the sound button is then hidden
            // at once instead of after five seconds.
            if (ES2.Exists("s2settings.gal?tag=volume"))
            {
                audioSource.volume = ES2.Load<float>("s2settings.gal?tag=volume");
                volumeSlider.slider.value = audioSource.volume * 30;
                volumeSlider.OnSliderValueChanged(1);
                soundButton.SetActive(false);
            }
            StartCoroutine(LoadSettings());
        }

        IEnumerator LoadSettings()
        {
            // Waiting one frame lets the Start methods of other components in the scene run before
            // purchases are restored and the saved UI state is applied.
            yield return null;
            restorePurchase();
            // languageDDList must exist before loadInfo or createNewOptions, since both may fill
            // or read it.
            languageDDList = new List<GoogleLanguages>();
            StartCoroutine(mute5Sec());
            loadInfo();
            
        }

        /// <summary>
        /// The saved language list marks a completed first run: with it, stored settings and cached
        /// translations are reapplied; without it, createNewOptions starts the first-run path. A
        /// rating request is scheduled in both cases.
        /// </summary>
        private void loadInfo()
        {
            if (ES2.Exists("s2settings.gal?tag=languageList"))
            {
                language = ES2.Load<string>("s2settings.gal?tag=language");
                languageDDList = ES2.LoadList<GoogleLanguages>("s2settings.gal?tag=languageList");
                miscStrings = ES2.LoadList<string>("s2settings.gal?tag=miscStrings");
                // For any language but English, the cache is matched case-insensitively against
                // the English texts; the first UI element, toast or misc string without a match
                // calls getLanguages to re-translate everything and stops that loop.
                if (language != "en")
                {
                    englishPageButtonSingle.SetActive(true);
                    if (ES2.Exists("s2settings.gal?tag=savedTranslations"))
                    {
                        savedTranslations = ES2.LoadList<SaveTranslations>("s2settings.gal?tag=savedTranslations");
                        foreach (AllTranslations translation in allTranslations)
                        {
                            bool foundTranslation = false;
                            foreach (SaveTranslations savedTranslation in savedTranslations)
                            {
                                // When several cached pairs share the same English text, the last
                                // one wins, because the inner loop does not stop at a match.
                                if (savedTranslation.ENGLISH.ToLower() == translation.ENGLISH_TEXT.ToLower())
                                {
                                    foundTranslation = true;
                                    // Switches and checkboxes carry their text in both toggle
                                    // labels and in a child Text, so all three are set and the
                                    // label reads the same in either toggle state.
                                    if (translation.GO_TYPE == "Switch")
                                    {
                                        translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOnLabel =
                                            savedTranslation.TRANSLATION;
                                        translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOffLabel =
                                            savedTranslation.TRANSLATION;
                                        translation.GO.GetComponentInChildren<Text>().text =
                                            savedTranslation.TRANSLATION;
                                    }
                                    else if (translation.GO_TYPE == "Checkbox")
                                    {
                                        translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOnLabel =
                                            savedTranslation.TRANSLATION;
                                        translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOffLabel =
                                            savedTranslation.TRANSLATION;
                                        translation.GO.GetComponentInChildren<Text>().text =
                                            savedTranslation.TRANSLATION;
                                    }
                                    else if (translation.GO_TYPE == "Text")
                                    {
                                        translation.GO.GetComponent<Text>().text = savedTranslation.TRANSLATION;
                                    }
                                }
                            }
                            if (!foundTranslation)
                            {
                                getLanguages();
                                break;
                            }
                        }
                        // toastMessages still holds the scene's English values here, so each entry
                        // is looked up by its own text.
                        for (int i = 0; i < toastMessages.Count; i++)
                        {
                            bool foundTranslation1 = false;
                            foreach (SaveTranslations savedTranslation in savedTranslations)
                            {
                                if (savedTranslation.ENGLISH.ToLower() == toastMessages[i].ToLower())
                                {
                                    foundTranslation1 = true;
                                    toastMessages[i] = savedTranslation.TRANSLATION;
                                }
                            }
                            if (!foundTranslation1)
                            {
                                getLanguages();
                                break;
                            }
                        }
                        // miscStrings comes from storage here, not from the scene, so it is
                        // compared as saved.
                        for (int i = 0; i < miscStrings.Count; i++)
                        {
                            bool foundTranslation1 = false;
                            foreach (SaveTranslations savedTranslation in savedTranslations)
                            {
                                if (savedTranslation.ENGLISH.ToLower() == miscStrings[i].ToLower())
                                {
                                    foundTranslation1 = true;
                                    miscStrings[i] = savedTranslation.TRANSLATION;
                                }
                            }
                            if (!foundTranslation1)
                            {
                                getLanguages();
                                break;
                            }
                        }
                    }

                    else
                    {
                        // A non-English language with no cache at all needs every translation
                        // fetched.
                        getLanguages();
                    }
                }
                else
                {
                    // English needs no cache, so any stored translations are dropped.
                    englishPageButtonSingle.SetActive(false);
                    ES2.Delete("s2settings.gal?tag=savedTranslations");
                }

                // The dropdown is rebuilt from the stored list, one option per language, in list
                // order.
                foreach (GoogleLanguages lang in languageDDList)
                {
                    OptionData data = new OptionData();
                    data.text = lang.CODE;
                    languageDD.AddData(data);
                }
                // A failure skips the remaining switches in this block, which keep their scene
                // values, and loadInfo carries on.
                try
                {
                    if (ES2.Exists("s2settings.gal?tag=starNames"))
                    {
                        starNamesSwitch.GetComponentInChildren<Toggle>().isOn =
                            ES2.Load<bool>("s2settings.gal?tag=starNames");
                    }
                    if (ES2.Exists("s2settings.gal?tag=grid"))
                    {
                        gridSwitch.GetComponentInChildren<Toggle>().isOn =
                            ES2.Load<bool>("s2settings.gal?tag=grid");
                    }
                    if (ES2.Exists("s2settings.gal?tag=secTrans"))
                    {
                        sectorTransitionsSwitch.GetComponentInChildren<Toggle>().isOn =
                            ES2.Load<bool>("s2settings.gal?tag=secTrans");
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("UI Switches not loaded properly:" + e);
                }
                
                // The dropdown captions follow the current strings: miscStrings entry 11
                // capitalized, and the text of the catalog checkbox's second child.
                constellationDDText.GetComponent<Text>().text = FirstLetterToUpper(miscStrings[11]);
                catalogDDText.GetComponent<Text>().text = catalogCheckbox.transform.GetChild(1).GetComponent<Text>().text;
            }
            else
            {
                // No saved language list means a first run, or a list request that never
                // succeeded, so first-run setup runs again.
                createNewOptions();
            }
            StartCoroutine(requestRating());
        }

        /// <summary>
        /// Each label is saved from the first component found, checked in this order: Text on the
        /// object, a MaterialSwitch in its children, then a MaterialCheckbox on the object;
        /// switches and checkboxes store their on label. The current miscStrings, translated or
        /// not, are saved last.
        /// </summary>
        private void saveInfo()
        {
            for (int i = 0; i < menuLabels.Count; i++)
            {
                if (menuLabels[i].GetComponent<Text>() != null)
                {
                    ES2.Save(menuLabels[i].GetComponent<Text>().text, "s2settings.gal?tag=" + menuLabels[i].name);
                }
                else if (menuLabels[i].GetComponentInChildren<MaterialSwitch>() != null)
                {
                    ES2.Save(menuLabels[i].GetComponentInChildren<MaterialSwitch>().toggleOnLabel,
                        "s2settings.gal?tag=" + menuLabels[i].name);
                }
                else if (menuLabels[i].GetComponent<MaterialCheckbox>() != null)
                {
                    ES2.Save(menuLabels[i].GetComponent<MaterialCheckbox>().toggleOnLabel,
                        "s2settings.gal?tag=" + menuLabels[i].name);
                }
            }
            ES2.Save(miscStrings, "s2settings.gal?tag=miscStrings");
        }

        /// <summary>
        /// Re-translates for the current language, but only after a successful connectivity check;
        /// offline it shows toast 5 and leaves the current text.
        /// </summary>
        private void getLanguages()
        {
            StartCoroutine(DoInternetCheck(isConnected =>
            {
                if (isConnected)
                {
                    StartCoroutine(WWW_PostGoogleTranslation(language));
                }
                else
                {

                    ToastMessage(toastMessages[5]);
                }
            }));
        }

        /// <summary>
        /// First-run setup: the device language becomes the current language, the switches' scene
        /// values become the saved defaults, and the language list is requested.
        /// </summary>
        private void createNewOptions()
        {
            language = PreciseLocale.GetLanguage();
            ES2.Save(language, "s2settings.gal?tag=language");
            ES2.Save(starNamesSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=starNames");
            ES2.Save(gridSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=grid");
            ES2.Save(sectorTransitionsSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=secTrans");
            // The check completes on a later frame, so the saves and getLanguages below run before
            // the language list arrives.
            StartCoroutine(DoInternetCheck(isConnected =>
            {
                if (isConnected)
                {
                    StartCoroutine(WWW_GetGoogleLanguages(language));
                }
                else
                {
                    ToastMessage(toastMessages[6]);
                }
            }));
            if (language == "en")
            {
                saveInfo();
            }
            else
            {
                // The strings are saved too, as loadInfo reads them back at the next start.
                saveInfo();
                getLanguages();
            }
        }

        /// <summary>
        /// Every toast also hides the progress bar and shows the refresh button. A line break goes
        /// after each period and the text is cut after the last one: 'No link. Try later.' becomes
        /// 'No link.', a line break, then ' Try later.', with the break after the final period
        /// dropped; text with no period is shown unchanged.
        /// </summary>
        public void ToastMessage(String errorMessage)
        {
            progressBar.SetActive(false);
            refreshButton.SetActive(true);
            errorMessage = errorMessage.Replace(".", ".\n");
            errorMessage = errorMessage.Contains(".") ? errorMessage.Substring(0, errorMessage.LastIndexOf(".") + 1) : errorMessage;
            ToastManager.Show(errorMessage, null);
        }

        /// <summary>
        /// Sends one batch for the target language and applies the answer everywhere. The text
        /// field is a run of &amp;q= items, all lowercased: first every UI element's English text,
        /// then the toast and misc strings.
        /// </summary>
        private IEnumerator WWW_PostGoogleTranslation(string target)
        {
            WWW hs_post = null;
            WWWForm form = new WWWForm();
            string url = "http://www.sector-viewer.example/GoogleTranslation";
            string textToTranslate = string.Empty;
           foreach (AllTranslations translation in allTranslations)
           {
               textToTranslate += "&q=" + translation.ENGLISH_TEXT.ToLower();
           }

           // With a cache, toastMessages and miscStrings may already hold translations, so each
           // entry is mapped back to its English text by a reverse lookup, and an entry with no
           // cached translation adds nothing. Without a cache, as after changeLanguage clears it
           // and resets the lists to English, the entries are sent as they are.
           if (savedTranslations.Count > 0)
           {
               for (int i = 0; i < toastMessages.Count; i++)
               {
                   foreach (SaveTranslations translation in savedTranslations)
                   {
                       if (translation.TRANSLATION.ToLower() == toastMessages[i].ToLower())
                       {
                           textToTranslate += "&q=" + translation.ENGLISH.ToLower();
                       }
                   }
               }
               for (int i = 0; i < miscStrings.Count; i++)
               {
                   foreach (SaveTranslations translation in savedTranslations)
                   {
                       if (translation.TRANSLATION.ToLower() == miscStrings[i].ToLower())
                       {
                           textToTranslate += "&q=" + translation.ENGLISH.ToLower();
                       }
                   }
               }
           }
           else
           {
               for (int i = 0; i < toastMessages.Count; i++)
               {
                   textToTranslate += "&q=" + toastMessages[i].ToLower();
               }
               for (int i = 0; i < miscStrings.Count; i++)
               {
                   textToTranslate += "&q=" + miscStrings[i].ToLower();
               }
           }

            form.AddField("target", target);
            form.AddField("text", textToTranslate);
            // Only a NullReferenceException from creating the request is caught, and hs_post stays
            // null in that case.
            try
            {
                hs_post = new WWW(url, form);
            }
            catch (NullReferenceException)
            {
                Debug.Log("Cannot access Google Translation API");
            }

            yield return hs_post; // Wait until the download is done

            try
            {
                // The response is read as an array of objects with english and translatedText
                // fields; a NullReferenceException while parsing or applying it is logged and ends
                // the coroutine, keeping whatever was already updated.
                var N = JSON.Parse(hs_post.text);
                foreach (AllTranslations translation in allTranslations)
                {
                    for (int j = 0; j < N.Count; j++)
                    {
                        // The english field is HTML-decoded before the case-insensitive
                        // comparison; every response entry is checked, so a later duplicate
                        // overwrites an earlier one.
                        if (translation.ENGLISH_TEXT.ToLower() == HttpUtility.HtmlDecode(N[j]["english"].Value).ToLower())
                        {
                            if (translation.GO_TYPE == "Switch")
                            {
                                translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOnLabel = 
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                                translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOffLabel =
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                                translation.GO.GetComponentInChildren<Text>().text = 
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                            }
                            else if (translation.GO_TYPE == "Checkbox")
                            {
                                translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOnLabel =
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                                translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOffLabel =
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                                translation.GO.GetComponentInChildren<Text>().text =
                                    FirstLetterToUpper(N[j]["translatedText"].Value);
                            }
                            else if (translation.GO_TYPE == "Text")
                            {
                                // The element named RateText gets a line break before and after
                                // its translated text.
                                if (translation.GO.name == "RateText")
                                {
                                    translation.GO.GetComponent<Text>().text = "\n" +
                                        FirstLetterToUpper(N[j]["translatedText"].Value) + "\n";
                                }
                                else
                                {
                                    translation.GO.GetComponent<Text>().text =
                                        FirstLetterToUpper(N[j]["translatedText"].Value);
                                }
                            }
                        }
                    }
                }
                // The cache is rebuilt from the whole response, keeping the english field as the
                // server sent it, without HTML decoding, and capitalizing each translation.
                savedTranslations.Clear();
                for (int i = 0; i < N.Count; i++)
                {
                    savedTranslations.Add(new SaveTranslations(N[i]["english"].Value,
                        FirstLetterToUpper(N[i]["translatedText"].Value)));
                }
                // Each entry is replaced by matching its current value against the English side of
                // the cache; an entry with no match keeps its value.
                for (int i = 0; i < toastMessages.Count; i++)
                {
                    foreach (SaveTranslations translation in savedTranslations)
                    {
                        if (translation.ENGLISH.ToLower() == toastMessages[i].ToLower())
                        {
                            toastMessages[i] = translation.TRANSLATION;
                        }
                    }
                }
                for (int i = 0; i < miscStrings.Count; i++)
                {
                    foreach (SaveTranslations translation in savedTranslations)
                    {
                        if (translation.ENGLISH.ToLower() == miscStrings[i].ToLower())
                        {
                            miscStrings[i] = translation.TRANSLATION;
                        }
                    }
                }

                ES2.Save(savedTranslations, "s2settings.gal?tag=savedTranslations");
                // The sector label is rebuilt with the new words: for sector (1, 2, 3) holding 250
                // stars it reads entry 0, then ' (1, 2, 3) - 250 ', then entry 1, both entries
                // capitalized.
                ssec.uiLabel.text = FirstLetterToUpper(miscStrings[0]) + " (" + ssec.xSector + ", " +
                                    ssec.ySector + ", " + ssec.zSector + ") - " +
                                    ssec.secGen.starCounter + " " +
                                    FirstLetterToUpper(miscStrings[1]);
                // A new rating countdown starts here, so its dialog uses the translated toast
                // entries.
                StartCoroutine(requestRating());
            }

            catch (NullReferenceException)
            {
                Debug.Log("Cannot parse JSON");
            }
        }

        /// <summary>
        /// Waits 70 seconds, then asks only if StoreReview allows it; entries 9 and 10 get the
        /// product-name token appended, and entries 11 to 17 fill the remaining dialog texts in
        /// order.
        /// </summary>
        IEnumerator requestRating()
        {
            // Request store review after the user finished viewing the app for the key moment
            yield return new WaitForSeconds(70);
            if (StoreReview.CanRequestRating())
            {
                RatingDialogContent myCustomContent = new RatingDialogContent(toastMessages[9] + " $PRODUCT_NAME",
                    toastMessages[10] + " $PRODUCT_NAME?", toastMessages[11], toastMessages[12],
                    toastMessages[13], toastMessages[14], toastMessages[15], toastMessages[16], toastMessages[17]);
                StoreReview.RequestRating(myCustomContent);
            }
        }

        /// <summary>
        /// Fetches the languages the server offers and rebuilds languageDDList and the dropdown in
        /// the same order, so their indexes line up for changeLanguage.
        /// </summary>
        private IEnumerator WWW_GetGoogleLanguages(string code)
        {
            WWW hs_post = null;
            try
            {
                hs_post = new WWW("http://www.sector-viewer.example/getGoogleLanguages/" + language);
            }
            catch (NullReferenceException)
            {
                Debug.Log("Cannot access Google Translation API");
            }

            yield return hs_post; // Wait until the download is done

            try
            {
                var N = JSON.Parse(hs_post.text);

                languageDDList.Clear();
                languageDD.ClearData();
                for (int i = 0; i < N["data"]["languages"].Count; i++)
                {
                    languageDDList.Add(new GoogleLanguages(
                        N["data"]["languages"][i]["name"].Value,
                        N["data"]["languages"][i]["language"].Value));
                    // When a language name equals the current language code, the dropdown's
                    // GameObject is renamed to that name.
                    if (language == N["data"]["languages"][i]["name"].Value)
                    {
                        languageDD.name = N["data"]["languages"][i]["name"].Value;
                    }
                    OptionData data = new OptionData();
                    data.text = N["data"]["languages"][i]["name"].Value;
                    languageDD.AddData(data);
                }
                // Once this list is saved, loadInfo treats the next start as already set up.
                ES2.Save(languageDDList, "s2settings.gal?tag=languageList");
            }

            catch (NullReferenceException)
            {
                Debug.Log("Cannot parse JSON");
            }
        }

        /// <summary>
        /// Requests the server's check endpoint, then calls action with true if the request
        /// finished without an error and false otherwise; the callback runs after StartCoroutine
        /// has returned.
        /// </summary>
        public IEnumerator DoInternetCheck(Action<bool> action)
        {
            WWW www = new WWW("http://www.sector-viewer.example/checkConnection");
            yield return www;

            if (www.error != null)
            {
                action(false);
            }
            else
            {
                action(true);
            }
        }

        /// <summary>
        /// Switches to the language picked in the dropdown, after a connectivity check; if the
        /// selected index is outside languageDDList, nothing changes.
        /// </summary>
        public void changeLanguage()
        {
            StartCoroutine(DoInternetCheck(isConnected =>
            {
                if (isConnected)
                {
                    for (int i = 0; i < languageDDList.Count; i++)
                    {
                        if (i == languageDD.currentlySelected)
                        {
                            language = languageDDList[i].LANGUAGE;
                            ES2.Save(language, "s2settings.gal?tag=language");
                            // The language list is fetched again for the new language, and the
                            // cache and both string lists are reset to the English copies, so the
                            // translation request that follows sends English text.
                            StartCoroutine(WWW_GetGoogleLanguages(language));
                            savedTranslations.Clear();
                            miscStrings = new List<String>(englishMiscStrings);
                            toastMessages = new List<String>(englishToastMessages);
                            // English is restored locally with no translation request: each
                            // element gets its English text back, the cache is deleted, and the
                            // labels and strings are saved.
                            if (language == "en")
                            {
                                ES2.Delete("s2settings.gal?tag=savedTranslations");
                                englishPageButtonSingle.SetActive(false);
                                foreach (AllTranslations translation in allTranslations)
                                {
                                    if (translation.GO_TYPE == "Switch")
                                    {
                                        translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOnLabel =
                                            translation.ENGLISH_TEXT;
                                        translation.GO.GetComponentInChildren<MaterialSwitch>().toggleOffLabel =
                                            translation.ENGLISH_TEXT;
                                        translation.GO.GetComponentInChildren<Text>().text =
                                            translation.ENGLISH_TEXT;
                                    }
                                    else if (translation.GO_TYPE == "Checkbox")
                                    {
                                        translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOnLabel =
                                            translation.ENGLISH_TEXT;
                                        translation.GO.GetComponentInChildren<MaterialCheckbox>().toggleOffLabel =
                                            translation.ENGLISH_TEXT;
                                        translation.GO.GetComponentInChildren<Text>().text =
                                            translation.ENGLISH_TEXT;
                                    }
                                    else if (translation.GO_TYPE == "Text")
                                    {
                                        if (translation.GO.name == "RateText")
                                        {
                                            translation.GO.GetComponent<Text>().text = "\n" + translation.ENGLISH_TEXT + "\n";

                                        }
                                        else
                                        {
                                            translation.GO.GetComponent<Text>().text = translation.ENGLISH_TEXT;
                                        }
                                    }
                                }

                                saveInfo();
                                ssec.uiLabel.text = FirstLetterToUpper(miscStrings[0]) + " (" + ssec.xSector + ", " +
                                    ssec.ySector + ", " + ssec.zSector + ") - " +
                                    ssec.secGen.starCounter + " " +
                                    FirstLetterToUpper(miscStrings[1]);
                            }
                            else
                            {
                                englishPageButtonSingle.SetActive(true);
                                // The cache was just cleared, so this request sends the English
                                // lists as they are.
                                StartCoroutine(WWW_PostGoogleTranslation(language));
                            }
                            break;
                        }
                    }
                }
                else
                {
                    ToastMessage(toastMessages[5]);
                }
            }));            
        }

        /// <summary>
        /// Capitalizes only the first character: 'hello' becomes 'Hello', 'a' becomes 'A', an empty
        /// string stays empty and null stays null.
        /// </summary>
        public string FirstLetterToUpper(string str)
        {
            if (str == null)
                return null;

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        /// <summary>
        /// Destroys each object at once, then yields one frame; the list keeps its entries, which
        /// now compare equal to null.
        /// </summary>
        public IEnumerator DoDestroyObjects(List<GameObject> gameObjects)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                DestroyImmediate(gameObjects[i]);
            }
            yield return null;
        }

        /// <summary>
        /// Scrolls the info content back to the top and starts the wiki fetch; the page comes from
        /// the link field, not from starName.
        /// </summary>
        public void getStarInfo(String starName)
        {
            panelScrollContent.offsetMax = new Vector2(panelScrollContent.offsetMax.x, 0);
            StartCoroutine( touchCameraScript.WWW_GetWikiPageLanguages(link, true));
        }

        /// <summary>
        /// Toggles the info panel between full screen and a collapsed strip at the bottom.
        /// Expanded: the anchors span the parent, the offsets are zero, the arrow turns to 90
        /// degrees, the scrollbar shows and the banner hides. Collapsed: the anchors pin to the
        /// bottom edge with the top 85 units up, the arrow turns to 270 degrees and the banner
        /// returns.
        /// </summary>
        public void swipePanel()
        {
            if (!panelDirection)
            {
                infoPanel.anchorMin = new Vector2(0f, 0f);
                infoPanel.anchorMax = new Vector2(1.0f, 1.0f);
                infoPanel.pivot = new Vector2(1.0f, 1.0f);
                infoPanel.offsetMax = new Vector2(0, 0);
                infoPanel.offsetMin = new Vector2(0, 0);
                infoPanelArrow.GetComponent<RectTransform>().transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                miniPanelHeight.offsetMax = new Vector2(miniPanelHeight.offsetMax.x, 2.41f);
                miniPanelHeight.offsetMin = new Vector2(miniPanelHeight.offsetMin.x, -55.0f);
                miniPanelContent.offsetMax = new Vector2(miniPanelContent.offsetMax.x, 0);
                miniPanelScrollbar.SetActive(true);
                panelDirection = true;
                // Expanding resets the constellation photo's scale to 1 and its z position to 0;
                // collapsing resets only z.
                touchCameraScript.constellationPhoto.transform.localScale = new Vector3(1f, 1f, 1f);
                touchCameraScript.constellationPhoto.transform.localPosition = new Vector3(touchCameraScript.constellationPhoto.transform.localPosition.x,
                    touchCameraScript.constellationPhoto.transform.localPosition.y, 0.0f);
                hideAdmob();
            }
            else
            {
                infoPanel.anchorMin = new Vector2(0f, 0f);
                infoPanel.anchorMax = new Vector2(1.0f, 0f);
                infoPanel.pivot = new Vector2(1.0f, 1.0f);
                infoPanel.offsetMax = new Vector2(infoPanel.offsetMax.x, 85);
                infoPanelArrow.GetComponent<RectTransform>().transform.localEulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
                miniPanelContent.offsetMax = new Vector2(miniPanelContent.offsetMax.x, 0);
                miniPanelHeight.offsetMax = new Vector2(miniPanelHeight.offsetMax.x, -14.2f);
                miniPanelHeight.offsetMin = new Vector2(miniPanelHeight.offsetMin.x, -55.0f);
                touchCameraScript.constellationPhoto.transform.localPosition = new Vector3(touchCameraScript.constellationPhoto.transform.localPosition.x,
                    touchCameraScript.constellationPhoto.transform.localPosition.y, 0.0f);
                panelDirection = false;
                miniPanelScrollbar.SetActive(false);
                showAdmob();
            }
        }

        /// <summary>
        /// Flips each star name's active state instead of reading the switch, so the names stay in
        /// step with the switch only if they matched it before; the switch value is then saved.
        /// </summary>
        public void toggleStarNames()
        {
            foreach (TextMeshPro starName in ssec.starNames)
            {
                starName.gameObject.SetActive(!starName.gameObject.activeSelf);
            }
            ES2.Save(starNamesSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=starNames");
        }

        /// <summary>
        /// Grid visibility follows the switch, and the value is saved for loadInfo.
        /// </summary>
        public void toggleGrid()
        {
            if (gridSwitch.GetComponentInChildren<Toggle>().isOn)
            {
                grid.SetActive(true);
            }
            else
            {
                grid.SetActive(false);
            }
            ES2.Save(gridSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=grid");
        }

        /// <summary>
        /// The flag follows the switch, and the value is saved for loadInfo.
        /// </summary>
        public void toggleSectorTransitions()
        {
            if (sectorTransitionsSwitch.GetComponentInChildren<Toggle>().isOn)
            {
                sectorTransitions = true;
            }
            else
            {
                sectorTransitions = false;
            }
            ES2.Save(sectorTransitionsSwitch.GetComponentInChildren<Toggle>().isOn, "s2settings.gal?tag=secTrans");
        }

        /// <summary>
        /// Type 0 is the star-system switch and type 1 the black-hole switch. Turning one off turns
        /// the other on, so one category stays selected. Turning one on shows its content, hides
        /// the other's content, and clears the other's checkboxes along with their content.
        /// </summary>
        public void toggleCategories(int type)
        {
            if (type == 0)
            {
                if (!starSystemSwitch.GetComponent<Toggle>().isOn)
                {
                    blackHoleSwitch.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    starContent.SetActive(true);
                    blackHoleContent.SetActive(false);
                    blackHoleNameCheckbox.GetComponent<Toggle>().isOn = false;
                    blackHoleNameContent.SetActive(false);
                }
            }
            else if (type == 1)
            {
                if (!blackHoleSwitch.GetComponent<Toggle>().isOn)
                {
                    starSystemSwitch.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    starContent.SetActive(false);
                    blackHoleContent.SetActive(true);
                    starNameCheckbox.GetComponent<Toggle>().isOn = false;
                    catalogCheckbox.GetComponent<Toggle>().isOn = false;
                    constellationCheckbox.GetComponent<Toggle>().isOn = false;
                    starTypeCheckbox.GetComponent<Toggle>().isOn = false;
                    starNameContent.SetActive(false);
                    catalogContent.SetActive(false);
                    constellationContent.SetActive(false);
                    starTypeContent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The star-name filter content is visible exactly while its checkbox is on; the four
        /// methods after it do the same for their own checkbox and content.
        /// </summary>
        public void toggleStarName()
        {
            if (!starNameCheckbox.GetComponent<Toggle>().isOn)
            {
                starNameContent.SetActive(false);
            }
            else
            {
                starNameContent.SetActive(true);
            }
        }

        public void toggleCatalog()
        {
            if (!catalogCheckbox.GetComponent<Toggle>().isOn)
            {
                catalogContent.SetActive(false);
            }
            else
            {
                catalogContent.SetActive(true);
            }
        }

        public void toggleConstellation()
        {
            if (!constellationCheckbox.GetComponent<Toggle>().isOn)
            {
                constellationContent.SetActive(false);
            }
            else
            {
                constellationContent.SetActive(true);
            }
        }

        public void toggleStarType()
        {
            if (!starTypeCheckbox.GetComponent<Toggle>().isOn)
            {
                starTypeContent.SetActive(false);
            }
            else
            {
                starTypeContent.SetActive(true);
            }
        }

        public void toggleBlackHoleName()
        {
            if (!blackHoleNameCheckbox.GetComponent<Toggle>().isOn)
            {
                blackHoleNameContent.SetActive(false);
            }
            else
            {
                blackHoleNameContent.SetActive(true);
            }
        }

        /// <summary>
        /// ads records the intended banner state even when the marker key keeps the banner from
        /// showing.
        /// </summary>
        public void hideAdmob()
        {
            if (!ES2.Exists("s2settings.gal?tag=adf"))
            {
                Advertising.HideBannerAd();
            }
            ads = false;
        }

        /// <summary>
        /// Shows the top banner unless the marker key has been saved.
        /// </summary>
        public void showAdmob()
        {
            if (!ES2.Exists("s2settings.gal?tag=adf"))
            {
                Advertising.ShowBannerAd(BannerAdPosition.Top);
            }
            ads = true;
        }

        /// <summary>
        /// Opens the app link first and falls back to the web page only if that call throws.
        /// </summary>
        public void clickFacebookButton()
        {
            try
            {
                Application.OpenURL("fb://page/000000000000000");
            }
            catch (Exception e)
            {
                Debug.Log(e);
                Application.OpenURL("https://facebook.com/sectorviewerapp");
            }
        }

        /// <summary>
        /// Uses the same app-link-then-web fallback as clickFacebookButton.
        /// </summary>
        public void clickTwitterButton()
        {
            try
            {
                Application.OpenURL("twitter://user?screen_name=sectorviewerapp");
            }
            catch (Exception e)
            {
                Debug.Log(e);
                Application.OpenURL("https://twitter.com/sectorviewerapp");
            }
        }

        public void clickHelpButton()
        {
            Application.OpenURL("http://www.sector-viewer.example");
        }

        public void clickPrivacyButton()
        {
            Application.OpenURL("http://www.sector-viewer.example/#!/privacy");
        }

        public void clickExternalWiki()
        {
            Application.OpenURL(currentWikiPage);
        }

        /// <summary>
        /// Settings are saved before leaving; with ads still enabled and an interstitial loaded,
        /// the ad is shown, and InterstitialAdCompletedHandler quits once it closes.
        /// </summary>
        public void clickExitButton()
        {
            saveInfo();
            if (!ES2.Exists("s2settings.gal?tag=adf") && Advertising.IsInterstitialAdReady())
            {
                Advertising.ShowInterstitialAd();
            }
            else
            {
                Application.Quit();
            }
            
        }

        /// <summary>
        /// Opens the store page; a failure is only logged.
        /// </summary>
        public void clickGalaxyMapButton()
        {
            try
            {
                Application.OpenURL("market://details?id=com.example.sectorviewer");
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void clickStarMapButton()
        {
            try
            {
                Application.OpenURL("market://details?id=com.example.skychart");
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void clickGalaxyMapPROButton()
        {
            try
            {
                Application.OpenURL("market://details?id=com.example.sectorviewerpro");
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void clickNebulaPackButton()
        {
            try
            {
                Application.OpenURL("market://details?id=com.example.nebulapack");
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// The slider runs on a scale 30 times the audio volume: a slider value of 15 gives volume
        /// 0.5, which is saved and restored by Start.
        /// </summary>
        public void syncVolume()
        {
            audioSource.volume = volumeSlider.slider.value / 30f;
            ES2.Save(audioSource.volume, "s2settings.gal?tag=volume");
        }

        /// <summary>
        /// Silences the audio, zeroes the slider, shows the muted icon and saves 0, so the next
        /// start restores silence.
        /// </summary>
        public void muteSound()
        {
            audioSource.volume = 0;
            volumeSlider.slider.value = 0;
            soundButton.GetComponent<Image>().sprite = soundOffImage;
            ES2.Save(audioSource.volume, "s2settings.gal?tag=volume");
        }

        /// <summary>
        /// Hides the sound button five seconds after settings start loading.
        /// </summary>
        IEnumerator mute5Sec()
        {
            yield return new WaitForSeconds(5);
            soundButton.SetActive(false);
        }

        /// <summary>
        /// Opens a mail draft with an escaped subject and a body that carries the device model and
        /// operating system.
        /// </summary>
        public void EmailUs()
        {
            var email = "feedback@sector-viewer.example";
            var subject = MyEscapeURL("Star Map Feedback/Suggestion");
            var body = MyEscapeURL("Please Enter your message here\n\n\n\n________\n\nPlease Do Not Modify This\n\nModel: "
                + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        /// <summary>
        /// On Android only, the Menu key toggles the navigation drawer when all three screen views
        /// are at screen 0, and Escape steps back one level.
        /// </summary>
        void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Menu))
                {
                    // The drawer counts as open while its background is active: it is closed then,
                    // otherwise opened; the banner is shown in both cases.
                    if (singleScreenViewScript.currentScreen == 0 && screenViewScript.currentScreen == 0
                        && panelViewScript.currentScreen == 0 && navDrawerBackground.activeSelf)
                    {
                        navDrawer.Close();
                        showAdmob();
                    }
                    else if (singleScreenViewScript.currentScreen == 0 && screenViewScript.currentScreen == 0
                        && panelViewScript.currentScreen == 0)
                    {
                        navDrawer.Open();
                        showAdmob();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape backs out in priority order: first the single screen, then the main
                    // screen view, which reopens the drawer, then the panel view, which first
                    // collapses an expanded panel, and finally the drawer itself.
                    searchScript.resetSkip();
                    if (singleScreenViewScript.currentScreen != 0)
                    {
                        singleScreenViewScript.Transition(0);
                        hideAdmob();
                    }
                    else if (screenViewScript.currentScreen != 0)
                    {
                        screenViewScript.Transition(0);
                        navDrawer.Open();
                    }
                    else if (panelViewScript.currentScreen != 0)
                    {
                        if (panelDirection)
                        {
                            swipePanel();
                        }
                        else if (panelViewScript.currentScreen == 1)
                        {
                            panelViewScript.Transition(0);
                        }
                        showAdmob();
                    }
                    else
                    {
                        navDrawer.Close();
                        showAdmob();
                    }
                }
            }
        }
    }
}
