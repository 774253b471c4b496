using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using Facebook.Unity;
using GoogleMobileAds.Api;
using AudienceNetwork;

public class MenuManager : MonoBehaviour {

    public enum GameType { Moto, ATV };

    public static MenuManager Instance; 
	public GameObject _LevelButtonPrefab, _LevelButtonsContainer;
	public GameObject _MainMenu, _LevelSelect, _LoadScreen, _PausedScreen, _WinScreen, _CrashedScreen, _GameScreen1, _GameScreen2, _CrashedSubScreen, _SkipLevel, _LoadingImage;
	public int _LevelNumber, _LevelMax, _NumberLevels = 3;
	public GameObject _MotorCyclePrefab, _MotoPrefab, _ATVPrefab, _MotoGhostPrefab, _ATVGhostPrefab;
    public bool _Crashed, _IsOnGround = true;
    public float _LevelTimer;
    public Text _TitleText, _SubTitleText, _TimeLabel, _DistanceLabel, _LevelLabel, _WinLabel, _SoundLabel, _CrashedLabel, _TapToStartLabel, _PauseInfoLabel;
    public Image _Overlay;
    public Text _LoadingLabel;
    public ScrollRect _ScrollRect;
    public CameraShake _CameraShake;
    public AudioSource _SFXSource, _MusicAudioSource;
    public AudioClip _CountDownClip, _CrashedClip, _WinClip, _ButtonClip, _BoostClip;
    public PlayButton _PlayButton; // test recording
    private float _RestartTimer = -1f;
    private int _DeathCount = 0, _DeathCountMax = 2;
    private Transform _FinishTransform, _PlayerTransform;
    public GameType _GameType;

    [Tooltip("This needs to be set to run AdMob ads on Android")]
    public string _AdMobIdAndroid;
    [Tooltip("This needs to be set to run AdMob ads on iOS")]
    public string _AdMobIdIOS;
    public string _FacebookIdAndroid;

    // AdMob
    private GoogleMobileAds.Api.InterstitialAd interstitial;

    // Facebook Ad Network
    private AudienceNetwork.InterstitialAd interstitialAdFacebook;
    private bool isLoaded;


    private void Awake() {
        Instance = this;

        // Facebook
        FB.Init();
        if (FB.IsInitialized) {
            FB.ActivateApp();
        }
        else {
            FB.Init(delegate ()
            {
                FB.ActivateApp();
            });
        }
    }

    public void LoadInterstitial() {        
        interstitialAdFacebook = new AudienceNetwork.InterstitialAd(_FacebookIdAndroid);
        interstitialAdFacebook.Register(this.gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        interstitialAdFacebook.InterstitialAdDidLoad = () => {
            Debug.Log("Interstitial ad loaded.");
            this.isLoaded = true;
        };
        interstitialAdFacebook.InterstitialAdDidFailWithError = (error) => {
            RequestInterstitial();
        };
        interstitialAdFacebook.InterstitialAdWillLogImpression = () => {
            Debug.Log("Interstitial ad logged impression.");
        };
        interstitialAdFacebook.InterstitialAdDidClick = () => {
            Debug.Log("Interstitial ad clicked.");
        };

        // Initiate load
        interstitialAdFacebook.LoadAd();
    }

    public void ShowInterstitial() {
        
        if (this.isLoaded) {
            interstitialAdFacebook.Show();
            isLoaded = false;
            LoadInterstitial(); // preload next
        }
    }

    void Start() {
        // set levelMax key
        if (!PlayerPrefs.HasKey("levelMax")) {
            PlayerPrefs.SetInt("levelMax", 1);
            PlayerPrefs.Save();
        }

        // fade in music
        StartCoroutine(FadeMusic(true));

        // button recording script
        _PlayButton = GetComponent<PlayButton>(); // test recording

        if (_GameType == GameType.Moto) {
            _TitleText.text = "Moto\nTrials";
            _MotorCyclePrefab = _MotoPrefab;
            // recording
            _PlayButton.playbackCharacterPrefab = _MotoGhostPrefab.GetComponent<InputVCR>(); // test recording
        }
        else {
            _TitleText.text = "ATV\nTrials";
            _MotorCyclePrefab = _ATVPrefab;
            // recording
            _PlayButton.playbackCharacterPrefab = _ATVGhostPrefab.GetComponent<InputVCR>(); // test recording
        }

        LoadInterstitial();
    }

    // AdMob
    void RequestInterstitial() {
        #if UNITY_ANDROID
        string adUnitId = _AdMobIdAndroid;
        #elif UNITY_IPHONE
        string adUnitId = _AdMobIdIOS;
        #else
        string adUnitId = "unexpected_platform";
        #endif

        interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    IEnumerator PopulateLevelButtons() {
        foreach (Transform child in _LevelButtonsContainer.transform) {
            Destroy(child.gameObject);
        }
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < _NumberLevels; i++) {
            GameObject o = Instantiate(_LevelButtonPrefab);
            o.transform.SetParent(_LevelButtonsContainer.transform, false);
            o.GetComponent<LevelButtonScript>().SetLevelNumber(i + 1);
        }
    }

	void Update () {
        if (_MainMenu.activeSelf) {
            if (Input.GetMouseButtonDown(0)) {
                LoadLevelSelect();
            }
            return;
        }
        // pause game and show pause window with escape
        if (_PausedScreen.activeSelf) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                PausePressed();
            }
        }
		else if (!_LoadScreen.activeSelf && _GameScreen2.activeSelf) {
            // increment timer
			_LevelTimer += Time.deltaTime;
			if (_TimeLabel) {
				System.TimeSpan t = System.TimeSpan.FromSeconds(_LevelTimer);
				_TimeLabel.text = string.Empty + string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
			}
			if (_FinishTransform && _PlayerTransform) {
                Vector3 finishPosXZ = _FinishTransform.position;
                finishPosXZ.y = 0;
                Vector3 playerPosXZ = _PlayerTransform.position;
                playerPosXZ.y = 0;
                _DistanceLabel.text = "Distance To Finish: " + Mathf.RoundToInt(Vector3.Distance(finishPosXZ, playerPosXZ)) + "m";
            }
            if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.W)) {
				AccelerateStop();
			}
			else if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
				AccelerateStart();
			} 
			if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.S)) {
				BrakeStop();
			}
			else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
				BrakeStart();
			}
			if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.A)) {
				LeftStop();
			}
			else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
				LeftStart();
			} 
			if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.D)) {
				RightStop();
			}
			else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
				RightStart();
			}
            if (Input.GetKeyDown(KeyCode.R)) {
                Restart();
            }
            if (Input.GetKeyDown(KeyCode.Escape)) {
                PausePressed();
            }
        }
        if (_RestartTimer >= 0) {
            _RestartTimer += Time.deltaTime;
            if (_RestartTimer > 1) {
                _RestartTimer = -1;
                RestartCourse();
            }
        }
	}

    public void LoadMainMenu() {
        // test recording
        _PlayButton.StopRecording();
        _MainMenu.SetActive(true);
        _PausedScreen.SetActive(false);
        _Overlay.gameObject.SetActive(true);
        _Overlay.canvasRenderer.SetAlpha(0.01f);
        _Overlay.CrossFadeAlpha(1f, 0, false);
        GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
        if (oldPlayer) {
            Destroy(oldPlayer);
        }
        Time.timeScale = 1;
        StartCoroutine(FadeMusic(true));
    }

    public void LoadLevelSelect() {
        StartCoroutine(PopulateLevelButtons());
        StartCoroutine(LoadLevelSelectCoroutine());
    }

    IEnumerator LoadLevelSelectCoroutine() {
        Time.timeScale = 1;
        StartCoroutine(FadeMusic(true));
        GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
        if (oldPlayer) {
            Destroy(oldPlayer);
        }
        _WinScreen.SetActive(false);
        _PausedScreen.SetActive(false);
        _GameScreen1.SetActive(false);
        _GameScreen2.SetActive(false);
        _MainMenu.SetActive(false);
        _LevelSelect.SetActive(true);

        ShowInterstitial(); // FacebookAd
        yield return null;
    }

    public void Restart() {
        LoadLevel(_LevelNumber);    //restart from checkpoint
    }

    public void RestartButtonStart() {
        _RestartTimer = 0;
    }

    public void RestartButtonEnd() {
        if (_RestartTimer >= 1) {
            RestartCourse();
        }
        else if (_RestartTimer >= 0) {
            Restart();
        }
        _RestartTimer = -1f;
    }

    public void RestartCourse() {
        DeleteCheckpoint();
        LoadLevel(_LevelNumber);    //restart at start
    }

    public void PlayAgain() {
        _WinScreen.SetActive(false);
        LoadLevel(_LevelNumber);
    }

    // skip level button
    public void SkipLevel() {
        ShowOptions options = new ShowOptions();
        options.resultCallback += WatchAdCallback;
        Advertisement.Show(options: options); //watch ad show result
    }

    private void WatchAdCallback(ShowResult result) {
        LoadNextLevel(result);
    }

    public void LoadLevel(int levelNumber) {
        StartCoroutine(LoadLevelCoroutine(levelNumber));
    }

	IEnumerator LoadLevelCoroutine(int levelNumber) {
        StopCoroutine("CrashedCoroutine");

		yield return new WaitForEndOfFrame();

        Time.timeScale = 1;
		_Overlay.gameObject.SetActive(true);
		_Overlay.canvasRenderer.SetAlpha(0.01f);
		_Overlay.CrossFadeAlpha(1f, 0, false);
		_LoadingImage.SetActive(true);
		_LoadingLabel.text = "LOADING";
		_LoadScreen.SetActive(true);
		_PausedScreen.SetActive(false);
		_LevelSelect.SetActive(false);
		_CrashedScreen.SetActive(false);
		_GameScreen1.SetActive(false);
		_GameScreen2.SetActive(false);

		if (levelNumber != _LevelNumber) {
            DeleteCheckpoint();
        }

        _LevelNumber = levelNumber;

        GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
        if (oldPlayer) {
            Destroy(oldPlayer, 0.10f);
        }

        yield return new WaitForSeconds(1f);

        GameObject[] oldLevels = GameObject.FindGameObjectsWithTag("Level");
        foreach (GameObject oldLevel in oldLevels) {
            Destroy(oldLevel, 0.1f);
        }

        GameObject level = Resources.Load("Level" + levelNumber) as GameObject;

        yield return new WaitForSeconds(1f);

        Instantiate(level, Vector3.zero, Quaternion.identity);

        GameObject startPosition = GameObject.Find("Start");

        GameObject player;
        if (PlayerPrefs.HasKey("CheckPoint" + _LevelNumber)) {
            GameObject checkpoint = GameObject.Find(PlayerPrefs.GetString("CheckPoint" + _LevelNumber));
            checkpoint.GetComponent<Collider>().enabled = false;
            player = Instantiate(_MotorCyclePrefab, checkpoint.transform.position + new Vector3(0f, 2f, 0f), Quaternion.identity);
            _LevelTimer = PlayerPrefs.GetFloat("CheckPointTime" + Instance._LevelNumber);
            PlayerPrefs.SetString("CurrentCheckpoint", PlayerPrefs.GetString("CheckPoint" + _LevelNumber));
            PlayerPrefs.Save();
        }
        else {
            player = Instantiate(_MotorCyclePrefab, startPosition.transform.position, Quaternion.identity);
            _LevelTimer = 0f;
            PlayerPrefs.DeleteKey("CurrentCheckpoint");
        }

        _FinishTransform = GameObject.FindGameObjectWithTag("Finish").transform;
        _PlayerTransform = Motorcycle_Controller.Instance.body.transform;
        if (_FinishTransform && _PlayerTransform) {
            Vector3 finishPosXZ = _FinishTransform.position;
            finishPosXZ.y = 0;
            Vector3 playerPosXZ = _PlayerTransform.position;
            playerPosXZ.y = 0;
            _DistanceLabel.text = "Distance To Finish: " + Mathf.RoundToInt(Vector3.Distance(finishPosXZ, playerPosXZ)) + "m";
        }
        _LevelLabel.text = "Level " + _LevelNumber;
        System.TimeSpan t = System.TimeSpan.FromSeconds(_LevelTimer);
        _TimeLabel.text = string.Empty + string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
        _Crashed = false;
        _Overlay.CrossFadeAlpha(0.01f, 3f, false);

        CanvasGroup cG = _GameScreen1.GetComponent<CanvasGroup>();
        cG.alpha = 1f;

        StartCoroutine(FadeMusic(false));

        _LoadingImage.SetActive(false);
		yield return new WaitForEndOfFrame();
        _LoadingLabel.text = "3";
        yield return new WaitForEndOfFrame();
        _SFXSource.PlayOneShot(_ButtonClip);
        yield return new WaitForSeconds(1f);
        _LoadingLabel.text = "2";
        _SFXSource.PlayOneShot(_ButtonClip);
        yield return new WaitForSeconds(1f);
        _LoadingLabel.text = "1";
        _SFXSource.PlayOneShot(_ButtonClip);
        _GameScreen1.SetActive(true);
        yield return new WaitForSeconds(1f);
        _SFXSource.PlayOneShot(_CountDownClip);
        _LoadingLabel.text = "GO";
		_Overlay.gameObject.SetActive(false);
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.UnFreezeWheels();
        }
		_GameScreen2.SetActive(true);
		_LoadScreen.SetActive(false);

        // test recording
        _PlayButton.StartRecording();
        _PlayButton.StartPlay();

        float alpha = 1f;
        while (alpha > 0.3f) {
            cG.alpha = alpha;
            alpha -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void Crashed() {
		if (_PausedScreen.activeSelf) {
			return;
		}
		if (!_Crashed) {
			_Crashed = true;
			StartCoroutine("CrashedCoroutine");
		}
	}

    IEnumerator CrashedCoroutine() {

        _DeathCount++;
        _CrashedSubScreen.SetActive(false);
        _SkipLevel.SetActive(false);
        _CameraShake.DoShake(0.1f);
        _CrashedLabel.gameObject.SetActive(false);
        _GameScreen1.SetActive(false);
        _GameScreen2.SetActive(false);
        _SFXSource.PlayOneShot(_CrashedClip);
        Time.timeScale = 0.8f;
        while (Time.timeScale > 0.3f) {
            Time.timeScale -= Time.deltaTime * 0.5f;
            yield return new WaitForEndOfFrame();
        }
        _CrashedScreen.SetActive(true);
        _PlayButton.StopRecording(); // test recording
        _CrashedLabel.gameObject.SetActive(true);
        _CrashedLabel.text = "Restarting from last checkpoint in 3 seconds\n";
        _CrashedLabel.text += "Tap For More";

        // skip level if unity ad is ready
        if (Advertisement.isSupported && Advertisement.IsReady()) {
            _SkipLevel.SetActive(true);
        }

        // show FB ad
        if (_DeathCount >= _DeathCountMax) {
            ShowInterstitial();
            _DeathCount = 0;
        }
        else if (Advertisement.isSupported && Advertisement.IsReady()) {
            Advertisement.Show();
            _DeathCount = 0;
        }
        float timer = 3;
        while (timer > 0f) {
            if (_SkipLevel.activeSelf || Input.anyKey) {
                timer = 0;
                _CrashedSubScreen.SetActive(true);
                _CrashedLabel.gameObject.SetActive(false);
            }
            else {
                _CrashedLabel.text = "Restarting from last checkpoint in " + Mathf.RoundToInt(timer) + " seconds\n";
                _CrashedLabel.text += "Tap For More";
                timer -= Time.unscaledDeltaTime;
                if (timer <= 0.5f) {
                    Restart();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        
        yield return null;
    }

    public void Finished() {
        ShowInterstitial(); // FacebookAd

        int levelMax = PlayerPrefs.GetInt("levelMax");
        if (_LevelNumber >= levelMax) {
            PlayerPrefs.SetInt("levelMax", _LevelNumber + 1);    // each time the player makes it to the next level
            PlayerPrefs.Save();
        }
        _GameScreen1.SetActive(false);
        _GameScreen2.SetActive(false);
        _WinScreen.SetActive(true);    
        DeleteCheckpoint();
        if (PlayerPrefs.HasKey("best" + _LevelNumber)) {
            if (_LevelTimer < PlayerPrefs.GetFloat("best" + _LevelNumber)) {
                PlayerPrefs.SetFloat("best" + _LevelNumber, _LevelTimer);
                PlayerPrefs.Save();
            }
        }
        else {
            PlayerPrefs.SetFloat("best" + _LevelNumber, _LevelTimer);
            PlayerPrefs.Save();
        }
        _WinLabel.text = "YOUR TIME: " + _TimeLabel.text;
        _SFXSource.PlayOneShot(_WinClip);
    }

    // watch ad button
    public void LoadNextLevelButtonPress() {
        LoadNextLevel(ShowResult.Skipped);
    }

    public void LoadNextLevel(ShowResult showResult) {
        if (showResult == ShowResult.Finished) {
            LoadNextLevel(true);
        }
        else {
            LoadNextLevel(false);
        }
    }

    public void LoadNextLevel(bool finished) {

        DeleteCheckpoint();

        _CrashedScreen.SetActive(false);

        _WinScreen.SetActive(false);
        int levelMax = PlayerPrefs.GetInt("levelMax");
        if (_LevelNumber >= levelMax) {
            PlayerPrefs.SetInt("levelMax", _LevelNumber + 1);    // each time the player makes it to the next level
            PlayerPrefs.Save();
        }
        _LevelNumber++;
        if (_LevelNumber < _NumberLevels + 1) {
            LoadLevel(_LevelNumber);
        }
        else {
            _Overlay.gameObject.SetActive(true);
            _Overlay.canvasRenderer.SetAlpha(0.01f);
            _Overlay.CrossFadeAlpha(1f, 0, false);
            LoadLevelSelect();
        }
        if (!finished && interstitial != null && interstitial.IsLoaded()) { //AdMob
            interstitial.Show();
        }
    }

    public void PausePressed() {
        if (Time.timeScale == 1) {
            _PausedScreen.SetActive(true);
            _GameScreen1.SetActive(false);
            _GameScreen2.SetActive(false);
            Time.timeScale = 0;
        }
        else {
            _PausedScreen.SetActive(false);
            _GameScreen2.SetActive(true);
            Time.timeScale = 1;
            _GameScreen1.SetActive(true);
        }
    }

    public void OnGround() {
        _IsOnGround = true;
    }

    public void OffGround() {
        _IsOnGround = false;
    }

    public void AccelerateStart() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.accelerate = true;
        }
    }
    public void AccelerateStop() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.accelerate = false;
        }
    }
    public void BrakeStart() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.brake = true;
        }
    }
    public void BrakeStop() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.brake = false;
        }
    }
    public void LeftStart() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.left = true;
            Motorcycle_Controller.Instance.leftORright = true;
        }
    }
    public void LeftStop() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.left = false;
            Motorcycle_Controller.Instance.leftORright = false;
        }
    }
    public void RightStart() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.right = true;
            Motorcycle_Controller.Instance.leftORright = true;
        }
    }
    public void RightStop() {
        if (Motorcycle_Controller.Instance != null) {
            Motorcycle_Controller.Instance.right = false;
            Motorcycle_Controller.Instance.leftORright = false;
        }
    }

    IEnumerator FadeMusic(bool fadeIn) {
        if (fadeIn) {
            while (_MusicAudioSource.volume < 0.5f) {
                _MusicAudioSource.volume += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
        else {
            while (_MusicAudioSource.volume > 0) {
                _MusicAudioSource.volume -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
        yield return null;
    }

    public void SoundButton() {
        if (AudioListener.volume == 1) {
            AudioListener.volume = 0;
            _SoundLabel.text = "Sound: Off";
        }
        else {
            AudioListener.volume = 1;
            _SoundLabel.text = "Sound: On";
        }
    }

    public void PlayButtonSound() {
        _SFXSource.PlayOneShot(_ButtonClip);
    }

    public void PlayBoostSound() {
        _SFXSource.PlayOneShot(_BoostClip);
    }

    // delete all player pref checkpoint info
    private void DeleteCheckpoint() {
        _DeathCount = 0;

        // recording
        PlayerPrefs.DeleteKey("recording distance");
        PlayerPrefs.DeleteKey("recording");
        PlayerPrefs.DeleteKey("currentTime");

        // default
        PlayerPrefs.DeleteKey("CheckPoint" + _LevelNumber);
        PlayerPrefs.DeleteKey("CheckPointTime" + _LevelNumber);
        PlayerPrefs.Save();
    }
    
}
