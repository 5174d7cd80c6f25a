/*
 * Drives the in-game overlay: score labels for current, best-today and best-ever scores, an oil
 * bottle showing progress toward the next level, a floating perfect-hit popup, and a store button
 * that slides out of view during play and back in afterwards. Score, new-best and oil events are
 * handled only while the component is enabled, whereas the restart subscription lasts from Start
 * to OnDestroy. Opening the store hides this menu, shows StoreMenu and hooks its OnClosed event,
 * which reshows this menu and starts the inactive transition. enteringGameInactiveState and
 * gameInactiveTweenHandle are shared by the two store-button transitions, so whichever is called
 * later decides where the button ends up.
 */
using UnityEngine;
using System.Collections;
using Cydalor.Core.UI;
using Cydalor.Core.Utility;
using Cydalor.Core.Event;
using Cydalor.Core;

public class GameUIMenu : UIMenu {
    public tk2dTextMesh scoreText;
    public tk2dTextMesh bestTodayText;
    public tk2dTextMesh bestEverText;

    public tk2dTextMesh perfectHitText;
    public GameObject storeButton;
    public GameObject perfectParticleEffect;
    public string perfectHitAudio;
    
    public OilBottle oilBottle;
    
    private EventHandle<ScoreChangedEvent> scoreChangedHandle;
    private EventHandle<NewBestEvent> newBestHandle;
    
    private EventHandle<OilConsumedEvent> oilConsumedEvtHandle;
    private EventHandle<RestartGameEvent> restartedEvtHandle;
    
    /// <summary>
    /// Set by EnterGameInactiveState and cleared by EnterGameActiveState; the delayed coroutine
    /// reads it, so an active-state call during the one-second wait keeps the button from sliding
    /// back in.
    /// </summary>
    private bool enteringGameInactiveState;
    private TweenHandle gameInactiveTweenHandle;

    protected override void Start() {
        base.Start();
        // Subscribed in Start rather than OnEnable, so the restart handler still runs while this
        // menu is disabled.
        restartedEvtHandle = GetContext().GetEventDispatcher().Subscribe<RestartGameEvent>(OnGameRestarted);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        GetContext().GetEventDispatcher().Unsubscribe<RestartGameEvent>(restartedEvtHandle);
    }
    
    void OnEnable() {
        // These three handles exist only between OnEnable and OnDisable, so score and oil labels
        // do not update while the menu is disabled.
        scoreChangedHandle = GetContext().GetEventDispatcher().Subscribe<ScoreChangedEvent>(OnScoreIncremented);
        newBestHandle = GetContext().GetEventDispatcher().Subscribe<NewBestEvent>(OnNewBest);
        oilConsumedEvtHandle = GetContext().GetEventDispatcher().Subscribe<OilConsumedEvent>(OnOilConsumed);
    }

    void OnDisable() {
        GetContext().GetEventDispatcher().Unsubscribe<ScoreChangedEvent>(scoreChangedHandle);
        GetContext().GetEventDispatcher().Unsubscribe<NewBestEvent>(newBestHandle);
        GetContext().GetEventDispatcher().Unsubscribe<OilConsumedEvent>(oilConsumedEvtHandle);
    }

    private void OnMenuShow () {
        scoreText.text = Score.Current.ToString();
        bestTodayText.text = Score.BestToday.ToString();
        bestEverText.text = Score.BestEver.ToString();
        
        PlayerLevelService playerLevelService = GetContext().GetService<PlayerLevelService>();
        oilBottle.SetOilRequirements(playerLevelService.GetNextLevelRequirements().OilRequired, playerLevelService.GetCurrentOilAmount());
        
        if (CurrentState.Equals("GameInactiveState")) {
            EnterState("GameInactiveState");
        }
    }

    private void OnMenuHide () {
        EnterGameActiveState();
    }
    
    private void OnScoreIncremented(ScoreChangedEvent evt) {
        scoreText.text = Score.Current.ToString();
        
        // The sound plays only for a positive score, so a reset to 0 updates the label silently.
        if (Score.Current > 0) {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("ScoreMain");
        }
        bestTodayText.text = Score.BestToday.ToString();
        bestEverText.text = Score.BestEver.ToString();
    }

    private void OnNewBest(NewBestEvent evt) {
        EnterState("NewBestState");
    }
    
    public void OnPerfectHit(Straw straw) {
        Bounds bounds = straw.GetBounds();
        // Places the popup at the horizontal centre and bottom edge of the straw's bounds; the
        // particle effect spawns at that same point.
        perfectHitText.transform.position = new Vector3(bounds.center.x, bounds.min.y);

        Instantiate(perfectParticleEffect, 
            perfectHitText.transform.position, Quaternion.identity);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(perfectHitAudio);

        Color c = perfectHitText.color;

        // Alpha goes back to 1 because a previous fade ends with alpha near zero before the object
        // is deactivated.
        c.a = 1f;
        perfectHitText.color = c;
        perfectHitText.gameObject.SetActive(true);

        // Rises 0.5 units over 1.5 seconds, and only then starts the fade.
        Tween.MoveBy(perfectHitText.gameObject, Vector3.up * 0.5f, 1.5f, EaseType.QuadraticOut)
        .OnComplete(() => {
            StartCoroutine(FadePerfectHitOut());
        });
    }

    IEnumerator FadePerfectHitOut () {
        float duration = 0.5f;
        // t runs from 1 down to 0 over duration seconds; at 60 fps each frame subtracts about
        // 0.033, so the fade takes about 30 frames before the popup is hidden.
        float t = 1;

        while (t > 0) {
            Color c = perfectHitText.color;
            c.a = t;
            perfectHitText.color = c;
            t -= Time.deltaTime / duration;
            yield return null;   
        }

        perfectHitText.gameObject.SetActive(false);
    }
    
    public void OnOilConsumed (OilConsumedEvent evt) {
        
        // Tutorial runs leave the bottle unchanged.
        if (GetContext().GetService<GameplayService>().IsTutorial)
            return;
        
        PlayerLevelService playerLevelService = GetContext().GetService<PlayerLevelService>();
        oilBottle.SetOilRequirements(playerLevelService.GetNextLevelRequirements().OilRequired, playerLevelService.GetCurrentOilAmount());
    }

    public void OpenStore () {
        // StoreMenu is shown and hooked only from the hide callback, after this menu has finished
        // hiding.
        UIManager.Main.HideMenu<GameUIMenu>(() => {
            UIManager.Main.ShowMenu<StoreMenu>();

            UIManager.Main.GetMenu<StoreMenu>().OnClosed += OnStoreClosed;
        });
    }

    private void OnStoreClosed () {
        // Detaching first keeps handlers from piling up across repeated store visits, so each
        // close reshows this menu once.
        UIManager.Main.GetMenu<StoreMenu>().OnClosed -= OnStoreClosed;

        UIManager.Main.ShowMenu<GameUIMenu>();
        EnterGameInactiveState();
    }

    private void OnGameRestarted (RestartGameEvent evt) {
        // StoreMenu dispatches a restart when a player is chosen and then hides itself; dropping
        // the hook here stops that close from reshowing this menu and starting the inactive
        // transition.
        UIManager.Main.GetMenu<StoreMenu>().OnClosed -= OnStoreClosed;
    }
    
    public void EnterGameActiveState () {
        // Cancelling the pending tween keeps two MoveTo tweens from driving storeButton at once.
        if (gameInactiveTweenHandle != null) {
            gameInactiveTweenHandle.Cancel();
        }

        enteringGameInactiveState = false;
        // Slides the button to y = 10 with a BackIn ease over 0.5 seconds.
        gameInactiveTweenHandle = Tween.MoveTo(storeButton, new Vector3(0, 10, 0), 0.5f, EaseType.BackIn, true);

    }

    public void EnterGameInactiveState () {
         // The flag is raised before the coroutine starts so its later check sees this request.
         enteringGameInactiveState = true;

         if (gameInactiveTweenHandle != null) {
            gameInactiveTweenHandle.Cancel();
         }

        StartCoroutine(_EnterGameInactiveState());
    }

    private IEnumerator _EnterGameInactiveState() {
        // Example: EnterGameInactiveState is called at 0 s and EnterGameActiveState at 0.5 s; at 1
        // s the flag is false and the button stays away.
        yield return new WaitForSeconds(1f);

        if (enteringGameInactiveState) {
            gameInactiveTweenHandle = Tween.MoveTo(storeButton, new Vector3(0, 0, 0), 1f, EaseType.BackOut, true);
        }
        
        // Clearing the flag means that of two inactive calls made within one second, only the
        // first coroutine to finish tweens the button back.
        enteringGameInactiveState = false;
    }

}
