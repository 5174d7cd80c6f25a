/*
 * Runs the play loop for a game in which the player drives a straw down into oil. RestartGame
 * rebuilds the level behind a loading menu. It then either shows the boot ad and play screen or
 * starts MoveSequence. MoveSequence runs GameLoop once per cave and moves the player to the next
 * checkpoint while strawInOil stays true, so a miss ends the run. After the run it may show reward
 * menus, and GameOver decides by elapsed time whether an interstitial plays before
 * ShowGameOverMenu chooses a promo. OnPlayerMoved passes every player move on to all LevelPanners,
 * and OnEnable and OnDisable add and remove the same subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using Ads = Cydalor.Core.Ads;
using UnityEngine;
using DarkTonic.MasterAudio;

public class GameplayService : Service<GameplayService> {

	/// <summary>
	/// Adds up every distance reported to OnPlayerMoved and is never reset here.
	/// </summary>
	float distanceTravelled = 0.0f;

	public Theme theme;

	public Player player;

	private CheckpointService checkpointService;

	public bool IsTutorial = false;

	/// <summary>
	/// Re-read from PlayerConfig on each play-button press.
	/// </summary>
	bool TutorialViewed = false;

	/// <summary>
	/// Raised once per run in MoveSequence, after the level has had a frame to appear and before
	/// the first GameLoop.
	/// </summary>
	public static event Action OnMoveSequence = null;
	/// <summary>
	/// Raised at the start of each non-tutorial GameLoop with the 1-based number of the cave
	/// reached in this run.
	/// </summary>
	public static event Action<Player,int> OnNewCave = null;

	EventHandle<PlayButtonPressedEvent> playButtonPressedHandle = null;
	EventHandle<RestartGameEvent> restartGameEventHandle = null;
	EventHandle<ScoreChangedEvent> scoreChangedHandle = null;
	EventHandle<LeveledUpEvent> levelUpEventHandle;

	/// <summary>
	/// Set by a LeveledUpEvent during a run and cleared once the run ends. While set, the run ends
	/// with reward menus instead of the game-over sound and the interstitial.
	/// </summary>
	bool didLevelUp = false;

	/// <summary>
	/// Set by the first tap that expands a straw and cleared in GameOver, so EnterGameActiveState
	/// runs once per run.
	/// </summary>
	bool gameActive = false;
	/// <summary>
	/// Baseline for CanShowAd, taken at Start and after each completed interstitial.
	/// </summary>
	float lastAdDisplayTime = 0.0f;
	/// <summary>
	/// Until an interstitial completes, CanShowAd waits the first-ad delay instead of the normal
	/// gap.
	/// </summary>
	bool displayedFirstAd = false;
	/// <summary>
	/// Outcome of the latest GameLoop; MoveSequence clears it before each loop and ends the run if
	/// it is still false.
	/// </summary>
	bool strawInOil = false;
    public static bool bootAdDisplayed = false;

	protected override void Awake()
	{
		base.Awake();
		// Runs in Awake so BestToday is cleared before any run compares scores against it.
		UpdateTodaysBestScore();
	}

	protected override void Start()
	{
		base.Start();

		// Makes the first-ad delay count from when the service starts.
		lastAdDisplayTime = Time.time;
        checkpointService = GetContext().GetService<CheckpointService>();

        AwardLegacyPlayerBonus();

		// Put this last in case we are updating things on move sequence
		RestartGame(false, true);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Each handle is kept so that OnDisable removes exactly this registration.
		playButtonPressedHandle = GetContext().GetEventDispatcher().Subscribe<PlayButtonPressedEvent>(OnPlayButtonPressed);
		restartGameEventHandle = GetContext().GetEventDispatcher().Subscribe<RestartGameEvent>(OnRestartGame);
		scoreChangedHandle = GetContext().GetEventDispatcher().Subscribe<ScoreChangedEvent>(OnScoreChanged);
		levelUpEventHandle = GetContext().GetEventDispatcher().Subscribe<LeveledUpEvent>(OnLevelUp);

		// This delegate is static, so OnDisable must remove the handler or a disabled service
		// would keep panning.
		Player.onPlayerMovedDelegate += OnPlayerMoved;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GetContext().GetEventDispatcher().Unsubscribe<PlayButtonPressedEvent>(playButtonPressedHandle);
		GetContext().GetEventDispatcher().Unsubscribe<RestartGameEvent>(restartGameEventHandle);
		GetContext().GetEventDispatcher().Unsubscribe<ScoreChangedEvent>(scoreChangedHandle);
		GetContext().GetEventDispatcher().Unsubscribe<LeveledUpEvent>(levelUpEventHandle);

		Player.onPlayerMovedDelegate -= OnPlayerMoved;
	}

	void AwardLegacyPlayerBonus()
	{
		// Any nonzero value counts as requested, but the bonus counts as awarded only at exactly
		// 1.
		bool requestedUserSignIn = PlayerPrefs.GetInt("RequestedUserSignIn", 0) == 0 ? false: true;
		bool hasAwardedLegacyBonus = PlayerPrefs.GetInt("LegacyPlayerBonus", 0) == 1 ? true : false;

		// The bonus is granted only if sign-in had already been requested before this call. Both
		// flags are written as 1 afterwards either way, so once this method has run, later runs
		// never grant the bonus.
		if(requestedUserSignIn && !hasAwardedLegacyBonus) {

			// get the unlockables service
			UnlockablesService unlockableService = GetContext().GetService<UnlockablesService>();

			// get the players config array
			Config[] playerProductArray = AppConfig.Get<Config[]>("Gameplay.Players", null);

			// unlock each player that is 
			for(int i = 0; i < 15; i++) {
				
				// Skip the first player
				int playerProductIndex = i + 1;
				// Reads entries 1 through 15, so the config array must hold at least 16 entries;
				// entry 0 is never unlocked here.
				Config playerProductConfig = playerProductArray [ playerProductIndex ];
				string playerProductPrefab = playerProductConfig.Get<string>("Prefab", null);
				if ( playerProductPrefab == null ) {
					continue;
				}
				
				if ( unlockableService.IsPlayerLocked ( playerProductPrefab ) ) {
					unlockableService.UnlockPlayer (playerProductPrefab);
				}
			}

			Logger.Log ("[Legacy Bonus] Awarded characters");
		}
		PlayerPrefs.SetInt( "LegacyPlayerBonus", 1 );
		PlayerPrefs.SetInt("RequestedUserSignIn", 1);
	}

	public void EnterTutorial()
	{
		// Uses tutorial mode without the main menu, so the run begins after the one-second delay.
		RestartGame (true, false);
	}

	void OnLevelUp(LeveledUpEvent evt)
	{
		didLevelUp = true;
	}

	void OnPlayButtonPressed(PlayButtonPressedEvent evt)
	{
		// The first press marks the tutorial as viewed and restarts into the tutorial instead of a
		// run. Later presses start MoveSequence with no delay.
		TutorialViewed = PlayerConfig.Get<bool> ("TutorialViewed", false);

		if (TutorialViewed) {
			StartCoroutine(MoveSequence(0.0f));
		} else {
			PlayerConfig.Set<bool> ("TutorialViewed", true);
			RestartGame (true, false);
		}
	}

	void OnRestartGame(RestartGameEvent evt)
	{
		RestartGame(evt.tutorialMode, evt.showMainMenu);
	}

	void RestartGame(bool tutorialMode, bool showMainMenu)
	{
		// Set before the loading callback, because MoveSequence and GameLoop read it later.
		IsTutorial = tutorialMode;

		// Stops the running MoveSequence and GameLoop so the old run cannot keep acting on a
		// player that is about to be destroyed.
		StopAllCoroutines();

		// The whole rebuild runs in the LoadingMenu callback and ends by hiding that menu.
		UIManager.Main.ShowMenu<LoadingMenu>(delegate() {

			if (player != null && player.gameObject != null) {
				Destroy (player.gameObject);
			}

			// The player must exist before CreateStraw and MoveToStartingPosition use it.
			SpawnPlayer ();

			// Reset cave respawn
			OilCave.NumCavesSpawned = 0;

			// Setup level
			SetNewTheme();
			foreach (LevelPanner panner in LevelPanner.AllPanners) {
				panner.IsTutorialMode = tutorialMode;
				panner.Reset();
			}

			// Checkpoints are reset before MoveToStartingPosition reads the next one.
			checkpointService.Reset();

			player.CreateStraw();

			MoveToStartingPosition();

			// Only a non-tutorial restart that asks for the main menu waits on the boot ad; every
			// other restart goes straight into MoveSequence with one second to view the level.
			// Whether the ad completes or fails, its callback ends on the play screen.
			if (!IsTutorial && showMainMenu) {
				if (PlayerConfig.Get<bool>("AdsEnabled", true)) {
		            Ads.AdManager.Main.ShowAd(
		                "Boot",
		                null,
		                delegate(bool adRewarded, Dictionary<string, object> rewardParams) {
                        bootAdDisplayed = true;
				        UIManager.Main.ShowMenu<PlayScreenMenu>();
					},
					delegate() {
                        bootAdDisplayed = true;
						UIManager.Main.ShowMenu<PlayScreenMenu> ();
					},
					null
				);
				} else {
					bootAdDisplayed = true;
					UIManager.Main.ShowMenu<PlayScreenMenu>();
				}
			} else {
				StartCoroutine (MoveSequence (1.0f));
			}

			// Preload the next ad we want (don't bother if it doesnt succeed)
			Ads.AdManager.Main.PreloadAd("Interstitial");


			// Hide the loading menu
			UIManager.Main.HideMenu<LoadingMenu>();
		});
	}

	// Starting point is far behind
	void MoveToStartingPosition()
	{
		// Moves by the x gap to the next checkpoint, passing 0 where MoveSequence passes a travel
		// time.
		Vector3 nextCheckpointPos = checkpointService.GetNextCheckpointPosition();
		float moveDistance = nextCheckpointPos.x - player.transform.position.x;
		StartCoroutine(player.MoveAbsoluteDistance(moveDistance, 0));
	}

	IEnumerator MoveSequence(float delay)
	{

		GetContext().GetEventDispatcher().DispatchEvent(new GameStartedEvent());

		if (!IsTutorial) {
			UIManager.Main.ShowMenu<GameUIMenu>();
			UIManager.Main.GetMenu<GameUIMenu>().EnterGameInactiveState();
		} else {
			UIManager.Main.ShowMenu<TutorialMenu>();
		}

		// Reset score
		Score.Current = 0;

		// Time for player to see level before starting
		if (delay > 0.0f) {
			yield return new WaitForSeconds(delay);
		}

		// HACK: Wait a frame for level to show up before gameplay starts (sets spawned position)
		yield return null;

		// Starts at 1, so the first OnNewCave reports cave 1.
		int numCavesVisited = 1;

		if (OnMoveSequence != null)
		{
			OnMoveSequence();
		}

		// Each pass is one cave, and the loop exits only on a miss.
		while (true)
		{
			strawInOil = false;

			yield return StartCoroutine(GameLoop(numCavesVisited));

			// Stop if missed
			if (!strawInOil)
			{
				break;
			}

			// Move
			Vector3 nextCheckpointPos = checkpointService.GetNextCheckpointPosition();
			// Only x is compared. For example, a checkpoint at x=12 with the player at x=4 gives 8
			// units.
			float moveDistance = nextCheckpointPos.x - player.transform.position.x;

			// update number of caves visited
			++numCavesVisited;

			// Allow player to skip tutorial now that'a at least one level in
			if (IsTutorial) {
				UIManager.Main.GetMenu<TutorialMenu>().ActivateQuitButton();
			}

			// Distance divided by speed: 8 units at speed 4 take 2 seconds.
			float moveTime = moveDistance / player.speed;
			yield return StartCoroutine(player.MoveAbsoluteDistance(moveDistance, moveTime));
		}

		// Log game plays
		int numGamesPlayed = PlayerConfig.Get<int>("NumGamesPlayed", 0);
		// Counted after every run, tutorial runs included; ShowGameOverMenu uses this count to
		// space out store promos.
		PlayerConfig.Set<int>("NumGamesPlayed", numGamesPlayed + 1);

		GetContext().GetEventDispatcher().DispatchEvent(new GameEndedEvent());
		MasterAudio.PlaySound("Straw_Missed2");

		if (IsTutorial)
		{
			// Loop
			RestartGame(true, false);
		}
		else
		{
			// True only when the reward menu was shown, which skips the interstitial and allows
			// the rate promo.
			bool rewarded = false;

			if (didLevelUp) {

				rewarded = true;

				// Set flag back to false
				didLevelUp = false;

				// Wait a bit for animation to play
				yield return new WaitForSeconds(1.0f);

				// Show reward menu				
				UIManager.Main.ShowMenu<RewardMenu>();

				// Wait until ad is complete
				while(UIManager.Main.GetMenu<RewardMenu>().IsVisible()) {
					yield return null;
				}

				// If we watched the reward ad, show another one!
				if (UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd) {

					// Level up
					GetContext().GetService<PlayerLevelService>().IncrementLevel();

					// Wait a bit for animation to play
					yield return new WaitForSeconds(.5f);

					// Show reward menu
					UIManager.Main.ShowMenu<RewardMenu>();

					// Wait until ad is complete
					while (UIManager.Main.GetMenu<RewardMenu>().IsVisible()) {
						yield return null;
					}
				}

				// Revert to false
				UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd = false;

				// Wait for UIs to transition
				yield return new WaitForSeconds(1.0f);
			} else {

				// Fade all music out quick
				MasterAudio.FadeAllPlaylistsToVolume(0f, 0.3f);

				// Play the "Game Over" straw sound
				MasterAudio.PlaySound("GameOver_String", 1f, null, 0.1f);
			}

			// Show game over
			GameOver(rewarded);
		}
	}

	IEnumerator GameLoop(int numCavesVisited)
	{
		// Allow player to move passed checkpoint, but undo if missed
		player.CreateStraw();

		if (IsTutorial)
		{
			UIManager.Main.GetMenu<TutorialMenu>().OnStartExpandingStraw();
			yield return StartCoroutine(ExpandStrawTutorialMode());
			UIManager.Main.GetMenu<TutorialMenu>().OnStoppedExpandingStraw();
		}
		else
		{
			if (OnNewCave != null)
			{
				OnNewCave (player, numCavesVisited);
			}
			yield return StartCoroutine (ExpandStraw ());
		}

		// Do stuff with straw
		yield return StartCoroutine(InsertStrawIntoGround());

		Straw straw = player.GetStraw();

		// Is perfect
		bool perfect = false;
		// A perfect hit counts only outside the tutorial.
		if (!IsTutorial && straw.IsPerfect())
		{
			perfect = true;
			UIManager.Main.GetMenu<GameUIMenu>().OnPerfectHit(straw);
		}

		// Did we find oil?
		strawInOil = straw.IsInOil();
		if (strawInOil)
		{
			// Add to score
			if (!IsTutorial) {
				// A perfect hit adds 2 and any other hit adds 1, so a score of 5 becomes 7 after a
				// perfect hit.
				Score.Current += perfect ? 2 : 1;

				// Update best ever
				if (Score.Current > Score.BestEver)
				{
					Score.BestEver = Score.Current; 
				}

				// Update best today
				if (Score.Current > Score.BestToday)
				{
					Score.BestToday = Score.Current;
				}

				// Save to config
				PlayerConfig.Save();
			}

			// Drink oil
			yield return StartCoroutine (player.DrinkOil ());
		}

		// Hide straw
		player.DetachStraw();
		// The detached straw goes under the main panner, so it stays in the level instead of on
		// the player.
		LevelPanner.MainPanner.AddChild(straw.transform);
	}

	void GameOver(bool rewarded)
	{
		player.EnterGameOverState();
		gameActive = false;
		UIManager.Main.HideMenu<GameUIMenu>();

		// Get unlockables service
		UnlockablesService unlockableService = GetContext().GetService<UnlockablesService>();

		// Analytics are skipped in the tutorial.
		if (!IsTutorial) {
			// Log analytics
			Cydalor.Core.Analytics.Analytics.Main.LogEvent("GameOver", Cydalor.Core.Analytics.Analytics.MakeParams(
				new string[]
				{
					"Score", Score.Current.ToString(),
					"BestEverScore", Score.BestEver.ToString(),
					"BestTodayScore", Score.BestToday.ToString(),
					"CharactersUnlocked", unlockableService.GetNumUnlockedCharacters().ToString()
				}
			));
		}


		// Show ad and then show UI
		if (PlayerConfig.Get<bool>("AdsEnabled", true) && CanShowAd() && !rewarded)
		{
			// Shown only if ads are enabled, CanShowAd allows it and no reward menu was shown.
			// Both callbacks lead to the game-over menu, but only completion restarts the ad
			// timer.
			Ads.AdManager.Main.ShowAd("Interstitial",
				null,
				delegate(bool rewardReceived, Dictionary<string, object> rewardParams) {
					lastAdDisplayTime = Time.time;
					displayedFirstAd = true;

					ShowGameOverMenu(rewarded);
				},
				delegate() {
					ShowGameOverMenu(rewarded);
				}
			);
		}
		else
		{
			ShowGameOverMenu(rewarded);
		}
	}

	bool CanShowAd()
	{
		if (IsTutorial)
		{
			return false;
		}

		// Defaults are 120 seconds between ads and 30 seconds before the first ad.
		float timeBetweenAds = AppConfig.Get<float>("Ads.TimeBetweenAdsSeconds", 2.0f * 60.0f);
		float timeUntilFirstAd = AppConfig.Get<float>("Ads.TimeUntilFirstAd", 30.0f);

		float currentTime = Time.time;
		float timeSinceLastAd = currentTime - lastAdDisplayTime;
		float adTime = timeBetweenAds;
		if (!displayedFirstAd)
		{
			adTime = timeUntilFirstAd;
		}

		// The check is strictly greater: before the first ad, 31 seconds since the baseline allows
		// an ad, but exactly 30 does not.
		if (timeSinceLastAd > adTime)
		{
			return true;
		}
		return false;
	}

	void ShowGameOverMenu(bool rewarded)
	{
		int numGamesPlayed = PlayerConfig.Get<int>("NumGamesPlayed", 0);
		int runsBetweenPromos = AppConfig.Get<int>("Gameplay.NumRunsBetweenPromos", 4);
		bool hasRated = PlayerConfig.Get<bool>("HasRatedGame", false);

		// Rate promo goes first and will not show again!
		if (rewarded && !hasRated)
		{
			UIManager.Main.ShowMenu<RatePromoMenu>();
		}
		else if (numGamesPlayed > 0 && numGamesPlayed % runsBetweenPromos == 0)
		{
			UnlockablesService unlockableService = GetContext().GetService<UnlockablesService>();
			// This local hides the player field; null means there is no new player to offer, so no
			// promo is shown.
			UnlockablePlayer player = unlockableService.GetRandomNewPlayer();
			if (player != null)
			{
				UIManager.Main.ShowMenu<StorePromoMenu>(null, player);
			}
		}

		UIManager.Main.ShowMenu<GameOverMenu>();
	}

	IEnumerator ExpandStraw()
	{
		bool startedExpanding = false;

		while (true)
		{
			// Presses that land over UI, or that come while GameUIMenu is hidden, do not start
			// expanding.
			if (Input.GetMouseButtonDown(0) && !IsMouseOverUI() && UIManager.Main.GetMenu<GameUIMenu>().isVisible)
			{
				if(!gameActive)
				{
					gameActive = true;
					UIManager.Main.GetMenu<GameUIMenu>().EnterGameActiveState();
				}
				player.StartExpandingStraw();
				startedExpanding = true;
			}
			else if (startedExpanding)
			{
				// Releasing the button stops expansion, and the loop ends once the straw stops
				// expanding for any reason.
				if (!Input.GetMouseButton(0) && player.GetStraw().IsExpanding)
				{
					player.StopExpandingStraw();
				}

				// End when straw has stopped expanding
				if (!player.GetStraw().IsExpanding)
				{
					break;
				}
			}

			yield return null;
		}
	}

	IEnumerator ExpandStrawTutorialMode()
	{
		// Wait for player to see animation
		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(player.ExpandToWin());
	}

	IEnumerator InsertStrawIntoGround()
	{
		yield return StartCoroutine(player.InsertStrawIntoGround());
	}

	void OnPlayerMoved(Player player, float distance)
	{
		distanceTravelled += distance;

		foreach (LevelPanner panner in LevelPanner.AllPanners) {
			panner.Pan(distance);
		}
	}

	void UpdateTodaysBestScore()
	{
		// Get the last time the Best Today Score was updated
		long bestTodayScoreUpdated = PlayerConfig.Get<long>("TodaysBestScoreLastUpdate", DateTime.Now.Ticks);

		DateTime lastUpdateTime = new DateTime(bestTodayScoreUpdated);

		// Resets when the last update was before today's midnight or was never stored. For
		// example, an update at 23:00 yesterday resets the score today.
		if (lastUpdateTime.CompareTo (DateTime.Today) < 0 || !PlayerConfig.IsSet ("TodaysBestScoreLastUpdate")) {
			// Reset the best score
			Score.BestToday = 0;
			PlayerConfig.Set<long>("TodaysBestScoreLastUpdate", DateTime.Now.Ticks);
		}
	}

	void OnScoreChanged(ScoreChangedEvent evt)
	{
		// Reports only when a leaderboard id is configured, the change is to BestEver and the
		// social services are available.
		string bestEverLeaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid",null);

		if( bestEverLeaderboardId != null) {
			if(evt.scoreType == ScoreType.BestEver) {
	
				if (SocialGameServices.Main.IsAvailable ()) {
					SocialGameServices.Main.ReportScore(bestEverLeaderboardId, evt.score);
				}
			}
		}
	}

	void SpawnPlayer()
	{
		SpawnPoint playerSpawnPoint = SpawnPoint.GetSpawnPoint("player");
		UnlockablesService unlockableService = GetContext().GetService<UnlockablesService>();
		GameObject playerPrefab = unlockableService.GetCurrentPlayerPrefab();
		if (playerPrefab != null)
		{
			this.player = playerSpawnPoint.Spawn<Player>(playerPrefab);
			Player.onSpawnedDelegate (this.player);
		}
		else
		{
			// A missing prefab aborts the restart with an exception.
			throw new ArgumentNullException("Player prefab not found: " + unlockableService.ActivePlayer().Id);
		}
	}

	void SetNewTheme()
	{
		Array values = Enum.GetValues(typeof(Theme));
		Theme newTheme = theme;
		while (newTheme == theme) {
			// Random.Range with integers excludes its maximum, so indices run from 1 to Length-1:
			// index 0 is never chosen, and the loop repeats until it draws a theme different from
			// the current one. The index is cast straight to Theme, so enum members are taken as
			// numbered from 0.
			newTheme = (Theme)UnityEngine.Random.Range(1, values.Length);
		}

		theme = newTheme;
	}

	bool IsMouseOverUI()
	{
	    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	    // Casts only against the UI layer, so any hit means the press is on UI.
	    return Physics.Raycast(ray, float.PositiveInfinity, 1 << LayerMask.NameToLayer("UI"));
	}
}
