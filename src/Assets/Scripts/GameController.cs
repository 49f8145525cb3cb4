/*
 * Runs one level of the game. Awake publishes the controller as Instance and sizes the tower from
 * the saved level. Start builds and spins the tower and sets up ads, Update fires balls from mouse
 * or touch, and Ball hits come back through DestroyLayers and GameOver. The level, the sound
 * setting and the ad-removal flag live in PlayerPrefs, so they survive the scene reloads used by
 * restart, next level and home. Rewarded-video events drive revive and are detached before each
 * reload, and Purchaser reaches the controller through Instance to switch ads off or on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using GoogleMobileAds.Api;

public class GameController : MonoBehaviour
{
	public Transform ballPrefab;
	public Transform layerPrefab;
	public ParticleSystem explosionPrefab;

	public Material[] materials;

    /// <summary>
    /// One step of the tower spin: Rotation is a speed in degrees per second, applied each frame
    /// and held for Duration seconds.
    /// </summary>
    public class RotationElement
    {
        public float Rotation;
        public float Duration;
    }

    /// <summary>
    /// Set in Awake so Ball, GameUI and Purchaser can reach the live controller; each scene load
    /// replaces it with the new instance.
    /// </summary>
    public static GameController Instance { get; private set; }
    public GameUI GameUI { get; private set; }

	/// <summary>
	/// Holds the tower layers from bottom to top. Entries of destroyed layers stay in the list, so
	/// indexes keep matching bottomLayerIndex.
	/// </summary>
	private List<Transform> layers;
	/// <summary>
	/// Index of the lowest layer still standing, which also equals the number of layers destroyed
	/// so far.
	/// </summary>
	private int bottomLayerIndex;
	private int layerCount;
	/// <summary>
	/// Balls fired in this life. Fire stops once this reaches layerCount, and Revive lowers it.
	/// </summary>
	private int ballShoots;
	private bool allowFire = true;
    private float fireDelay = 0.15f;

    private bool isSecondLife;
    private bool isRewarded;

    private float currentRotation;
    private bool isGameActive;

    private RotationElement[] rotationPattern;

    private GoogleMobileAds.Api.BannerView adMobBannerView;
    private GoogleMobileAds.Api.InterstitialAd adMobInterstitial;
    private GoogleMobileAds.Api.RewardBasedVideoAd adMobRewardBasedVideo;

    // cannonballs3d
    private const string adMobAppId = "YOUR_ADMOB_APP_ID";
    private string adMobAdUnitId_Banner;
    private string adMobAdUnitId_Interstitial;
    private string adMobAdUnitId_Rewarded;

    void Awake()
    {
        Instance = this;

        GameUI = GetComponent<GameUI>();

		// Initializer
		layers = new List<Transform>();
		isGameActive = false;
		// Level 1 gives 10 layers and level 5 gives 14, one more for each level cleared.
		layerCount = CurrentLevel + 9;
	}

    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep; // Screen sleep

        // Set new background plane color
        GameObject background = GameObject.Find("PlaneBackground");
        Renderer renderer = background.GetComponent<Renderer>();
        renderer.material.color = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);

        // Int Range excludes its maximum, so the pattern has 8 to 15 steps. Each step spins at 20
        // to 160 degrees per second for 0.5 to 2 seconds.
        rotationPattern = new RotationElement[UnityEngine.Random.Range(8, 16)];
        for (int i = 0; i < rotationPattern.Length; i++)
        {
            rotationPattern[i] = new RotationElement()
            {
                Rotation = UnityEngine.Random.Range(20f, 160f),
                Duration = UnityEngine.Random.Range(0.5f, 2f)
            };
        }

        StartCoroutine(PlayRotationPattern());

        PopulateLayers(layerCount);

        GameUI.UpdateCurrentLevelText(CurrentLevel);

        // IsGamePlaying stays true across the reload done by restart or next level. In that case
        // the home panel is skipped and play resumes without pressing Play.
        if (!GlobalVariables.IsGamePlaying)
        {
            GameUI.ShowHomePanel();
        }
        else
        {
            isGameActive = true; // Native load issue, force enable again
            GameUI.HideHomePanel();
            GameUI.HideGameOverPanel();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            adMobAdUnitId_Banner = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
            adMobAdUnitId_Interstitial = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
            adMobAdUnitId_Rewarded = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";

            MobileAds.Initialize(adMobAppId);

            adMobRewardBasedVideo = RewardBasedVideoAd.Instance;
            adMobRewardBasedVideo.OnAdRewarded += AdMobRewardBasedVideo_OnAdRewarded;
            adMobRewardBasedVideo.OnAdClosed += AdMobRewardBasedVideo_OnAdClosed;
            adMobRewardBasedVideo.OnAdLoaded += AdMobRewardBasedVideo_OnAdLoaded;

            RequestRewardBasedVideoAd();

            // The rewarded video is requested in every case because it drives revive; the banner
            // and interstitial are requested only while ads are not removed.
            if(!IsAdRemovedPaid)
            {
                RequestBannerAd();
                RequestInterstitialAd();
            }
        }
    }

    private void RequestBannerAd()
    {
        if (Application.platform == RuntimePlatform.Android && adMobBannerView == null) // one banner, also when the launch restore asks again
        {
            adMobBannerView = new BannerView(adMobAdUnitId_Banner, AdSize.Banner, AdPosition.Bottom);

            AdRequest request = new AdRequest.Builder().Build();
            adMobBannerView.LoadAd(request);

            adMobBannerView.Show();
        }
    }

    private void RequestInterstitialAd()
    {
		// the interstitial is requested only half of the time
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			return;
		}

		if (Application.platform == RuntimePlatform.Android)
        {
            adMobInterstitial = new InterstitialAd(adMobAdUnitId_Interstitial);

            AdRequest request = new AdRequest.Builder().Build();
            adMobInterstitial.LoadAd(request);

            Debug.Log("adMobInterstitial: requested");
        }
    }

    private void RequestRewardBasedVideoAd()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The revive button stays grey until OnAdLoaded brightens it again.
            GameUI.UpdateReviveButtonColor(false);

            // A failing load request is swallowed, which leaves the button grey.
            try
            {
                AdRequest request = new AdRequest.Builder().Build();
                adMobRewardBasedVideo.LoadAd(request, adMobAdUnitId_Rewarded);
            }
            catch (System.Exception)
            {
            }
        }
    }

    private void AdMobRewardBasedVideo_OnAdRewarded(object sender, Reward e)
    {
        isRewarded = true;
    }

    /// <summary>
    /// Requests the next video for a later revive, then revives only if OnAdRewarded set isRewarded
    /// while this video played. Clearing the flag stops a later close without a reward from
    /// reviving.
    /// </summary>
    private void AdMobRewardBasedVideo_OnAdClosed(object sender, System.EventArgs e)
    {
        RequestRewardBasedVideoAd();

        if(isRewarded)
        {
            Revive();
            isRewarded = false;
        }
    }

    private void AdMobRewardBasedVideo_OnAdLoaded(object sender, System.EventArgs e)
    {
        GameUI.UpdateReviveButtonColor(true);
    }

    void Update()
	{
        if (isGameActive)
        {
            // Firing is read only in the Windows editor (mouse held) and on Android (any touch),
            // so other platforms cannot fire.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Input.GetMouseButton(0) && allowFire)
                {
                    StartCoroutine(Fire());
                }
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.touchCount > 0 && allowFire)
                {
                    StartCoroutine(Fire());
                }
            }
        }
        
		// The tower spins every frame, also behind the home and game-over panels, at the speed
		// PlayRotationPattern last set.
		GameObject tower = GameObject.Find("Tower");
		tower.transform.Rotate(0, currentRotation * Time.deltaTime, 0);
	}

	public IEnumerator Fire() // public because restart it wont work if only co-routine is in private
	{
		// With 10 layers, at most 10 balls are fired in one life, one per layer.
		if (ballShoots < layerCount) // restrict the balls to not exceed the layer count
		{
			// allowFire blocks Update from starting another Fire during fireDelay, so a held
			// button or touch fires about once every 0.15 seconds.
			allowFire = false;

			Transform ball = Instantiate(ballPrefab, new Vector3(0, 1.15f, -3), Quaternion.identity);
			ball.name = "Ball";

			ballShoots += 1;

			yield return new WaitForSeconds(fireDelay);

			allowFire = true;
		}
	}

    private IEnumerator PlayRotationPattern()
    {
        int rotationIndex = 0;

        while(true)
        {
            yield return new WaitForFixedUpdate();

            currentRotation = rotationPattern[rotationIndex].Rotation;

            yield return new WaitForSeconds(rotationPattern[rotationIndex].Duration);

            // Advances to the next step and wraps around: with 8 steps, index 7 goes back to 0.
            rotationIndex = ++rotationIndex < rotationPattern.Length ? rotationIndex : 0;
        }
    }

	/// <summary>
	/// Instantiate more tower layers
	/// </summary>
	/// <param name="count"></param>
	public void PopulateLayers(int count)
	{
		float rot = 0;
		// This is an int Range, so each layer is turned 5 to 15 degrees further than the one below
		// it.
		float layerRotation = UnityEngine.Random.Range(5, 16); // 5 - 15 to prevent iteration index not reaching the amount called for

        bool first = true;

        Color primary = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);
        Color secondary = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.0f, 0.5f);

        List<int> candidates = new List<int>();
        candidates.Add(0);
        candidates.Add(1);
        candidates.Add(2);
        candidates.Add(3);
        candidates.Add(4);
        candidates.Add(5);
        candidates.Add(6);
        candidates.Add(7);
        candidates.Add(8);
        candidates.Add(9);
        candidates.Add(10);
        candidates.Add(11);
        candidates.Add(12);
        candidates.Add(13);

        // Picks an index from 0 to 13. Because candidates start as 0 to 13 in order, RemoveAt(n1)
        // removes that same value, so n2 always differs from n1. materials needs at least 14
        // entries.
        int n1 = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        candidates.RemoveAt(n1);

        int n2 = candidates[UnityEngine.Random.Range(0, candidates.Count)];

        Material material1 = materials[n1];
        Material material2 = materials[n2];

        Color warnColor = Color.red;

        // Layer i sits at height i + 0.25, so Layer1 is the lowest and first in layers. Odd layers
        // get material1 and even layers get material2.
        for (float i = 1; i <= count; i++) 
		{
			Transform layer = Instantiate(layerPrefab, new Vector3(0, i + 0.25f, 15), Quaternion.Euler(new Vector3(0, rot, 0)));
			layer.name = "Layer" + i;

			rot = rot + layerRotation;

			Transform sideFront = layer.Find("SideFront");
			Transform sideBack = layer.Find("SideBack");

			sideFront.GetComponent<Renderer>().material.color = warnColor;
			sideBack.GetComponent<Renderer>().material.color = warnColor;

            if(first)
            {
                layer.GetComponent<Renderer>().material = material1;
            }
            else
            {
                layer.GetComponent<Renderer>().material = material2;
            }
			first = !first;
			
			// Prepare for layer destroy 
			layer.parent = GameObject.Find("Tower").transform;
			// The layer is parented to Tower above, so it spins with it. Adding layers in order
			// keeps index 0 at the bottom.
			layers.Add(layer);
		}
	}

	/// <summary>
	/// Destroy n-layer 
	/// </summary>
	/// <param name="count"></param>
	public void DestroyLayers(int count)
	{
		// bottomLayerIndex must be below layers.Count. The bottom entry may already be destroyed,
		// and the index still advances below.
		if (layers[bottomLayerIndex] != null)
		{
            // The explosion spawns at a fixed spot near the tower base, not at the destroyed
            // layer's position.
            var inst = Instantiate(explosionPrefab, new Vector3(0, 1.5f, 15), Quaternion.Euler(new Vector3(-90, 0, 0)));
            inst.Play();
            
            Destroy(layers[bottomLayerIndex].gameObject);
		}

		bottomLayerIndex++;

		// Every remaining layer drops one unit, so the new bottom layer takes the height the old
		// one had.
		foreach (Transform t in layers)
		{
			if (t != null)
			{
				t.position = t.position - new Vector3(0, 1, 0);
			}
		}
	}

    public void OnRate()
    {
        Debug.Log("Rate button Clicked.");
        Application.OpenURL("market://details?id=com.examplestudio.cannonballs3d");
    }

    public void OnPlay()
    {
        Debug.Log("Play button Clicked.");
        GameUI.HideHomePanel();
        // LateStart enables input 0.3 seconds later, so the tap on Play does not fire a ball.
        StartCoroutine(LateStart());

        // Persists across the reloads below, so later rounds skip the home panel.
        GlobalVariables.IsGamePlaying = true;
    }

    IEnumerator LateStart()
    {
        // Safe delay early player touch firing the ball
        yield return new WaitForSeconds(0.3f);

        isGameActive = true;
    }

    public void OnRevive()
    {
        Debug.Log("Revive button Clicked.");

        // On Android the revive waits for the video: OnAdClosed calls Revive once the reward was
        // granted. If no video is loaded, nothing happens.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (adMobRewardBasedVideo.IsLoaded())
            {
                adMobRewardBasedVideo.Show();
            }
            else
            {
                Debug.Log("Revive: ad not loaded.");
            }
        }

        // Editor can only try it but it will not show in-game
        if (Application.isEditor)
        {
            Revive();
        }
    }

    void Revive()
    {
        if(!IsAdRemovedPaid)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (adMobInterstitial != null)
                {
                    // The old interstitial is released before a fresh one is requested, and the
                    // new request again happens only half the time.
                    adMobInterstitial.Destroy();
                }

                RequestInterstitialAd();
            }
        }

        // Marks the revive as used, so the next loss hides the revive button.
        isSecondLife = true;

        GameUI.HideGameOverPanel();

        // Resets the ball count to the number of layers already destroyed. With 10 layers and 4
        // gone, 6 balls remain, one per standing layer.
        ballShoots = bottomLayerIndex; // Continue after the current layer

        StartCoroutine(LateStart());
    }

    public void OnRestart()
    {
        Debug.Log("Restart button Clicked.");

        // Detaches ad events and releases the banner and interstitial before the reload builds a
        // new controller, which subscribes again in its Start.
        ResetAdEvents();

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void OnNextlevel()
    {
        Debug.Log("Next button Clicked.");

        ResetAdEvents(); 

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


	// call on when ball hit the gameover layer
	public void GameOver(bool win)
	{
        Debug.Log("GameOver: " + win);

        isGameActive = false;

        // The panel is shown before the revive button is set below, because
        // ShowGameOverPanel(false) turns that button on.
        GameUI.ShowGameOverPanel(win);

		if (win)
		{
			// Saved at once, so the next reload builds one more layer.
			CurrentLevel += 1;

            if (GameController.Instance.Sfx)
            {
                FindObjectOfType<AudioManager>().Play("Win"); 
            }
        }
		else
		{
            // An interstitial is shown only on a loss, on Android, with ads not removed and a
            // loaded one present. Half the time none was requested.
            if (Application.platform == RuntimePlatform.Android)
            {
                if(!IsAdRemovedPaid)
                {
                    if (adMobInterstitial != null)
                    {
                        if (adMobInterstitial.IsLoaded())
                        {
                            adMobInterstitial.Show();
                        }
                    }
                }
            }

            if (GameController.Instance.Sfx)
            {
                FindObjectOfType<AudioManager>().Play("Lose");
            }

            // Only one revive is allowed per run: once Revive has set isSecondLife, the button is
            // hidden instead.
            if (!isSecondLife)
            {
                GameUI.ShowReviveButton();

                // Check revive video ad if already cached
                if (Application.platform == RuntimePlatform.Android)
                {
                    // Bright if a rewarded video is already loaded; otherwise grey until
                    // OnAdLoaded fires.
                    GameUI.UpdateReviveButtonColor(adMobRewardBasedVideo.IsLoaded());
                }

                if (Application.isEditor)
                {
                    GameUI.UpdateReviveButtonColor(true);
                }
            }
            else // second_life consumed
            {
                GameUI.HideReviveButton();
            }
		}
	}

    public void OnHome()
    {
        Debug.Log("Home button Clicked.");

        GlobalVariables.IsGamePlaying = false;

        ResetAdEvents();

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// The banner and interstitial exist only without ad removal. The rewarded-video handlers are
    /// detached in every case because Start attaches them whatever the purchase state. The shared
    /// RewardBasedVideoAd.Instance keeps its subscribers across the reload, so leaving them would
    /// run this controller's handlers beside the new one's.
    /// </summary>
    private void ResetAdEvents()
    {
        if(!IsAdRemovedPaid)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (adMobBannerView != null)
                {
                    adMobBannerView.Destroy();
                }

                if (adMobInterstitial != null)
                {
                    adMobInterstitial.Destroy();
                }
            }
        }

        // the rewarded video is set up also when ads were removed
        if (Application.platform == RuntimePlatform.Android)
        {
            adMobRewardBasedVideo.OnAdRewarded -= AdMobRewardBasedVideo_OnAdRewarded;
            adMobRewardBasedVideo.OnAdClosed -= AdMobRewardBasedVideo_OnAdClosed;
            adMobRewardBasedVideo.OnAdLoaded -= AdMobRewardBasedVideo_OnAdLoaded;
        }
    }

    /// <summary>
    /// Opens the app link when the package is installed, otherwise the web link. On any platform
    /// other than Android it does nothing.
    /// </summary>
    private void OpenLinkWithApp(string packageID, string appLink, string webLink)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if(checkPackageAppIsPresent(packageID))
            {
                Application.OpenURL(appLink);
            }
            else
            {
                Application.OpenURL(webLink);
            }
        }
    }

    public void OnLinkFacebook()
    {
        Debug.Log("Facebook button Clicked.");
        string appLink = "fb://page/100000000000000";
        string webLink = "https://www.facebook.com/ExampleStudioDev";
        string packageID = "com.facebook.katana";

        OpenLinkWithApp(packageID, appLink, webLink);
    }

    public void OnLinkInstagram()
    {
        Debug.Log("Instagram button Clicked.");
        string appLink = "instagram://user?username=examplestudiodev";
        string webLink = "http://instagram.com/examplestudiodev";
        string packageID = "com.instagram.android";

        OpenLinkWithApp(packageID, appLink, webLink);
    }

    public void OnLinkTwitter()
    {
        Debug.Log("Twitter button Clicked.");
        string appLink = "twitter://user?user_id=100000000000000000";
        string webLink = "https://twitter.com/ExampleStudioDev";
        string packageID = "com.twitter.android";

        OpenLinkWithApp(packageID, appLink, webLink);
    }

    public void OnLinkYoutube()
    {
        Debug.Log("Youtube button Clicked.");
        string appLink = "https://www.youtube.com/channel/UCexamplestudiochannel00";
        string webLink = "https://www.youtube.com/channel/UCexamplestudiochannel00";
        string packageID = "com.google.android.youtube";

        OpenLinkWithApp(packageID, appLink, webLink);
    }

    public void OnLinkWebsite()
    {
        Debug.Log("Website button Clicked.");
        Application.OpenURL("http://examplestudio.example/");
    }

    private bool checkPackageAppIsPresent(string package)
    {
        // Goes through the Java bridge: the current activity's PackageManager lists the installed
        // packages, and each packageName is compared with package until one matches.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

        int size = appList.Call<int>("size");

        for (int i = 0; i < size; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);

            string packageNew = appInfo.Get<string>("packageName");

            if (packageNew.CompareTo(package) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public bool Sfx
    {
        get
        {
            // Sound is on when SfxSetting is 0, which is also the default on a first launch.
            if (PlayerPrefs.GetInt("SfxSetting", 0) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            if(value)
            {
                PlayerPrefs.SetInt("SfxSetting", 1);
            }
            else
            {
                PlayerPrefs.SetInt("SfxSetting", 0);
            }
        }
    }

    /// <summary>
    /// Purchaser calls this with true after a purchase or a restored receipt, and with false when
    /// restore finds the product not owned.
    /// </summary>
    public void AdRemovePurchased(bool success)
    {
        if (success)
        {
            IsAdRemovedPaid = true;
            GameUI.HideAdRemoveButton();

            // On launch, the banner is not yet created before the ui
            if (Application.platform == RuntimePlatform.Android)
            {
                if (adMobBannerView != null) // if null, it was called on app launch and it will show the ads within the ui later
                {
                    adMobBannerView.Hide();
                    adMobBannerView.Destroy();
                }
            }
        }
        else
        {
            IsAdRemovedPaid = false;

            // RequestBannerAd's null check stops a second banner from being created when one
            // already exists.
            RequestBannerAd();
            RequestInterstitialAd();
        }
    }

    public bool IsAdRemovedPaid
    {
        get
        {
            // Defaults to false when AdRemovePaid was never saved.
            if(PlayerPrefs.GetInt("AdRemovePaid", 0) == 0)
            {
                return false;
            }
            return true;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("AdRemovePaid", 1);
            }
            else
            {
                PlayerPrefs.SetInt("AdRemovePaid", 0);
            }
        }
    }

    private int CurrentLevel
    {
        get
        {
            // A first launch starts at level 1.
            return PlayerPrefs.GetInt("CurrentLevel", 1);
        }
        set
        {
            PlayerPrefs.SetInt("CurrentLevel", value);
        }
    }

	public int BottomLayerIndex
	{
		get
		{
			return bottomLayerIndex;
		}
	}

	public int LayerCount
	{
		get
		{
			return layerCount;
		}
	}
}
