/*
 * Boot object that survives scene loads and holds startup until storage permission and terms
 * acceptance are both settled. Start sets the Photon host, then routes through the permission
 * panels, the settings round trip polled by Update, or a runtime request; every route that ends in
 * Granted reaches CheckTermsOfUse. Acceptance leads to ContinueLoading, whose resources manager
 * loads the Start scene, after which the splash canvas is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DrataVia;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;

public sealed class Bootstrapper : MonoBehaviour, ICoroutine
{
	/// <summary>
	/// Coroutines started through this property run on the persistent Bootstrapper, via the
	/// explicit ICoroutine members that forward to MonoBehaviour.
	/// </summary>
	public static ICoroutine Coroutine => Instance;

	/// <summary>
	/// Null until ContinueLoading has run.
	/// </summary>
	public static IResourcesManager ResourcesManager => Instance._resourcesManager;

    public static Bootstrapper Instance;

    [SerializeField]
    private UIBootstrapper _splash;

    [SerializeField]
    private GameObject PanelPermissions;

    [SerializeField]
    private GameObject PanelNotGranted;

    [SerializeField]
    private UIRequestGDPR requestGDPR;

    [SerializeField]
    public Localization loc;

    [SerializeField]
    private TextAsset localizationText;

    [SerializeField]
    private Text exitFromGame;

    private IResourcesManager _resourcesManager;

    public ServerType serverType;

    public bool photonServerFromBack;

    void Awake()
    {
        Instance = this;
        // Keeps this object and its child splash canvas alive across the Start scene load.
        DontDestroyOnLoad(this);

        loc.Load(localizationText.text);
    }

	public void SetupPhotonSettings(ServerType serverType, string bestServer = "")
	{
		switch (serverType)
		{
		case ServerType.Production:
			// Production changes only the host type and keeps whatever address the settings
			// already hold.
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
			break;
		case ServerType.Stage:
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
			PhotonNetwork.PhotonServerSettings.ServerAddress = "192.168.88.134";
			break;
		case ServerType.Local:
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
			PhotonNetwork.PhotonServerSettings.ServerAddress = "127.0.0.1";
			break;
		case ServerType.BetaTest:
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
			PhotonNetwork.PhotonServerSettings.ServerAddress = "game-beta.example";
			break;
		default:
			throw new InvalidOperationException(string.Format("Unknown server type - {0}", serverType));
		}

		// A non-empty bestServer overrides the address chosen above for any server type.
		if (!bestServer.Equals(""))
		{
			Debug.LogError("BestPhotonServer " + bestServer);
			PhotonNetwork.PhotonServerSettings.ServerAddress = bestServer;
		}
	}

	private void Start()
	{
		SetupPhotonSettings(this.serverType, "");

        var rights = AndroidRuntimePermissions.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        // Any state other than Granted shows the panel and waits for Granted or NotGranted to be
        // called.
        if (rights != AndroidRuntimePermissions.Permission.Granted)
        {
            PanelPermissions.SetActive(true);
        }
        else
        {
            CheckTermsOfUse();
        }
    }

    public void Granted()
    {
        PanelPermissions.SetActive(false);
        CheckPermissions();
    }

    public void NotGranted()
    {
        PanelPermissions.SetActive(false);
        PanelNotGranted.SetActive(true);
    }

    public void NotGrantedPanelToSettings()
    {
        PanelNotGranted.SetActive(false);
        needCheckPermissions = true;
		
        AndroidRuntimePermissions.OpenSettings();
    }

    public void NotGrantedPanelToExit()
    {
        PanelNotGranted.SetActive(false);
        Application.Quit();
    }

    const float TIME_INTERVAL = 1f;
    float curTime;
    bool needCheckPermissions;

	private void Update()
	{
        if (!needCheckPermissions)
            return;

		// Time accumulates only while a re-check is pending, so each trip to settings leads to one
		// check after one second.
		curTime += Time.deltaTime;
		
		if (curTime >= TIME_INTERVAL)
		{
            curTime = 0;
		    CheckPermissions();
		    needCheckPermissions = false;
        }
    }

    private void CheckPermissions()
    {
        var rights = AndroidRuntimePermissions.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        // Denied reopens the not-granted panel, Granted hides both panels and moves to terms, and
        // ShouldAsk starts a delayed request. Any other value does nothing.
        switch (rights)
        {
            case AndroidRuntimePermissions.Permission.Denied:
                NotGranted();
                break;
            case AndroidRuntimePermissions.Permission.Granted:
                PanelPermissions.SetActive(false);
                PanelNotGranted.SetActive(false);
                CheckTermsOfUse();
                break;
            case AndroidRuntimePermissions.Permission.ShouldAsk:
                Debug.LogError("SHOULD ASK  Debug.LogError");
				PanelPermissions.SetActive(false);
                PanelNotGranted.SetActive(false);
                StartCoroutine(RequestPermission());
                break;
        }
    }

    private void CheckTermsOfUse()
    {
        // Only the stored string "true" counts as accepted.
        if (PlayerPrefs.HasKey("terms_of_use_accepted")
           && (PlayerPrefs.GetString("terms_of_use_accepted") == "true"))
                ContinueLoading();
        else
        {
            requestGDPR.gameObject.SetActive(true);

            requestGDPR.TermsAccepted += (sender, e) =>
            {
                requestGDPR.gameObject.SetActive(false);
                PlayerPrefs.SetString("terms_of_use_accepted", "true");
                AnalyticsData.BareAppMetricaEvent("gdpr_accept", null);
                ContinueLoading();
            };
        }
    }

    private IEnumerator RequestPermission()
    {
        // The state is checked again right after the request, so a result that is still ShouldAsk
        // starts another request.
        yield return new WaitForSeconds(0.1f);
        AndroidRuntimePermissions.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        CheckPermissions();
    }

    private void ContinueLoading()
    {
        _resourcesManager = new ResourcesManagerBundles(this);        
        _resourcesManager.Initialize(LoadNextScene);
    }

    void LoadNextScene()
    {
        SceneManager.LoadScene("Start", LoadSceneMode.Single);
        // This subscription still catches the load, because a Single-mode LoadScene completes in a
        // later frame.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribed at once, so only the first load runs this.
        SceneManager.sceneLoaded -= OnSceneLoaded;

        var canvas = GetComponentInChildren<Canvas>();

        // Only the splash canvas is removed; the Bootstrapper itself stays.
        if (canvas) Destroy(canvas.gameObject);

        _splash = null;
    }

    private void OnApplicationQuit()
    {
        _resourcesManager?.Release();
    }

    Coroutine ICoroutine.StartCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    Coroutine ICoroutine.StartCoroutine(string name)
    {
        return StartCoroutine(name);
    }

    void ICoroutine.StopCoroutine(string name)
    {
        StopCoroutine(name);
    }

    void ICoroutine.StopCoroutine(IEnumerator routine)
    {
        StopCoroutine(routine);
    }

    void ICoroutine.StopCoroutine(Coroutine routine)
    {
        StopCoroutine(routine);
    }
}
