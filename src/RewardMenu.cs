/*
 * Runs the reward-box screen. On show it allows one pick and preloads a reward video unless one
 * was already watched. Picking a box animates the other boxes away, plays the select tween and
 * unwrap on the chosen one, then fetches the level reward and applies it in SetRewardState, either
 * unlocking a player with a preview model or adding oil. Closing goes through an ad-offer state
 * until WatchedRewardAd is true, and the spawned preview is destroyed on hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core.UI;
using Cydalor.Core.Event;
using Cydalor.Core.Utility;
using Cydalor.Core.Ads;
using Cydalor.Core;

public class RewardMenu : UIMenu {

    private const float kIconBuffer = 0.0f;

    public List<RewardBox> rewardBoxes = new List<RewardBox>();
    /// <summary>
    /// Played on the chosen box before its unwrap animation.
    /// </summary>
    public Tween selectedBoxTween = new Tween();

    public tk2dTextMesh rewardName;
    public tk2dTextMesh startPlayingWithText;
    public tk2dSprite rewardTextIcon;
    public tk2dSprite rewardSprite; 
    /// <summary>
    /// Set only by the ad's reward callback; once true, OnMenuShow stops preloading and
    /// CloseRewardMenu closes directly. Nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool WatchedRewardAd;

    public Transform rewardContainer;
    public tk2dTextMesh nextRewardPrice;
    
    private GameObject spawnedRewardObject;

    private PlayerLevelService playerLevelService;
    private UnlockablesService unlockablesService;

    public float unwrapAnimDuration = 1f;

    private Reward unlockedReward;

    /// <summary>
    /// Starts true, so ChooseReward ignores taps until OnMenuShow clears it; the first pick sets it
    /// again, allowing one pick per show.
    /// </summary>
    private bool rewardChosen = true;

    // Use this for initialization
    protected override void Start() {
        base.Start();
        playerLevelService = GetContext().GetService<PlayerLevelService>();
        unlockablesService = GetContext().GetService<UnlockablesService>();
    }

    public void OnMenuShow () {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("RewardComing");
        rewardChosen = false;
        if (!WatchedRewardAd) {
            AdManager.Main.PreloadAd("RewardVideo");
        }
    }

    public void OnMenuHide () {
        if (spawnedRewardObject != null) {
            Destroy(spawnedRewardObject);
        }
    }

    public void ChooseReward (tk2dUIItem selectedItem) {
        if (rewardChosen)
            return;

        rewardChosen = true;
        
        StartCoroutine(_ChooseReward(selectedItem));
    }

    private IEnumerator _ChooseReward (tk2dUIItem selectedItem) {
        EnterState("SelectedBox");

        foreach(RewardBox box in rewardBoxes) {
            if (box.gameObject == selectedItem.gameObject) {
                continue;
            }

            box.PlayUnselectedAnim();
        }

        // Each wait completes before the next step: the select tween, then the unwrap for
        // unwrapAnimDuration, and only then is the reward read.
        yield return StartCoroutine(selectedBoxTween.Play(selectedItem.gameObject).Wait());
        yield return StartCoroutine(selectedItem.GetComponent<RewardBox>().PlayUnwrapAnimation(unwrapAnimDuration));

        Reward reward = playerLevelService.GetRewardForCurrentLevel();

        EnterState("RewardedState");

        SetRewardState(reward);
    }

    //================================================================
    // Close Methods
    //----

    public void CloseRewardMenu() {
        // The first close moves to the ad-offer state, where SkipRewardAd or the ad callbacks call
        // Close.
        if (!WatchedRewardAd) {
            EnterState("RewardAdState");
        } else {
            Close();
        }
    }

    public void CloseRewardMenuAndUseReward() {
        // Only player rewards are activated; oil rewards go straight to closing.
        if (unlockedReward.player != null) {
            unlockablesService.ActivatePlayer(unlockedReward.player.Id);
        }
        
        CloseRewardMenu();
    }

    public void SkipRewardAd() {
        Close();
    }

    public void WatchRewardAd () {
        // The second callback closes the menu, the third shows an unavailable message whose Ok
        // closes both the menu and the message, and the fourth records that the ad was watched.
        AdManager.Main.ShowAd("RewardVideo", delegate() {

        }, delegate (bool rewardReceived, Dictionary<string, object> rewardParams) {
            Close();
        }, delegate () {
            MessageMenu.Main.ShowMessage("Ads Unavailable", "There currently are no reward ads\navailable to watch.\nPlease check back later.", "Ok", null, () => {
                Close();
                MessageMenu.Main.HideMessage();
            });
        }, delegate (Dictionary<string, object> rewardParams) {
            WatchedRewardAd = true;
        }, new Dictionary<string, object>());
    }

    private void Close() {
        UIManager.Main.HideMenu<RewardMenu>();
    }

    private void SetRewardState(Reward reward) {
        unlockedReward = reward;

        float nextLevelRequirement = playerLevelService.GetNextLevelRequirements().OilRequired;

        // Example: a requirement of 149.6 shows as "150".
        nextRewardPrice.text = Mathf.RoundToInt(nextLevelRequirement).ToString();

        string processedText = AppConfig.Get<string>("Gameplay.OilRewardLabel", "{amount} ");
        // Example: amount 25 gives "25 " with the default template; for a player reward this text
        // is replaced below.
        processedText = processedText.Replace("{amount}", reward.amount.ToString());

        if (reward.type != Reward.RewardType.Oil) {
            processedText = AppConfig.Get<string>("Gameplay.PlayerRewardLabel", "{name}");
            processedText = processedText.Replace("{name}", reward.player.Name);

            startPlayingWithText.text = string.Format("Start playing with {0}?", reward.player.Name);
            rewardSprite.gameObject.SetActive(false);
            // The preview is parented under rewardContainer and destroyed in OnMenuHide.
            spawnedRewardObject = GameObject.Instantiate(reward.player.Prefab, rewardContainer.position, rewardContainer.rotation) as GameObject;
            spawnedRewardObject.transform.parent = rewardContainer;

            Renderer[] renderers = spawnedRewardObject.GetComponentsInChildren<Renderer>();
            foreach(Renderer renderer in renderers) {
                // Every renderer in the preview model is moved onto the Controls sorting layer.
                renderer.sortingLayerName = "Controls";
            }

            // Unlocking happens at reveal; making the player active happens only in
            // CloseRewardMenuAndUseReward.
            unlockablesService.UnlockPlayer(reward.player.Id);

            EnterState("UnlockedPlayer");
        } else {
            rewardSprite.gameObject.SetActive(true);
            // Oil is credited as soon as the reward is revealed.
            playerLevelService.AddOil(reward.amount);

            EnterState("UnlockedOil");
        }

        rewardName.text = processedText;
      
        if (reward.type == Reward.RewardType.Oil) {
            rewardTextIcon.gameObject.SetActive(true);

            Bounds estMeshBounds = rewardName.GetEstimatedMeshBoundsForString(processedText);

            Vector3 pos = rewardTextIcon.transform.position;
            // The icon centre goes at the text's right edge plus half the icon width; for example,
            // text centre 1 and extent 2 with icon extent 0.25 give x = 3.25, so the icon's left
            // edge meets the text's end.
            pos.x = estMeshBounds.center.x + estMeshBounds.extents.x + rewardTextIcon.GetBounds().extents.x;
            rewardTextIcon.transform.position = pos;
        } else {
            rewardTextIcon.gameObject.SetActive(false);
        }
    }
}
