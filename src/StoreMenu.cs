/*
 * Runs the player shop. Awake builds one tile per unlockable player into the paged scroll list and
 * subscribes to the list's selection events and to player unlocks. On show, the menu finds the
 * active player's index, fills the title, comment and buy-button texts for that player, clears all
 * tile highlights and scrolls to that player; PostMenuShow then highlights that tile. Selecting a
 * tile changes selectedPlayer and refreshes the texts. ChooseItem either buys a locked player
 * through PurchaseManager or activates an unlocked one, dispatches a restart and hides the store.
 * The remove-ads label is destroyed when ads are off, whether that comes from the stored setting
 * or from the event.
 */
using UnityEngine;
using System.Collections.Generic;
using Cydalor.Core.UI;
using Cydalor.Core.Event;
using Cydalor.Core;

public class StoreMenu : UIMenu {
    public PagedScrollArea playerScrollList;

    public GameObject playerStoreItemPrefab;

    public tk2dTextMesh buyButtonText;
    public tk2dTextMesh unlockTitleText;
    public tk2dTextMesh unlockPlayerComment;

    public GameObject removeAdsText;

    private EventHandle<ScrollPageSelectedItemEvent> selectedHandle;
    private EventHandle<ScrollPageDeselectedItemEvent> deselectedHandle;
    private EventHandle<UnlockedPlayerEvent> unlockPlayerHandle;
    /// <summary>
    /// Follows the last selected tile; it starts each show as the active player.
    /// </summary>
    private UnlockablePlayer selectedPlayer;
    /// <summary>
    /// Set only in OnMenuShow and read by PostMenuShow to highlight the same tile.
    /// </summary>
    private int selectedPlayerIndex;

    private UnlockablesService unlockablesService;

    private EventHandle<AdsDisabledEvent> adsDisabledHandle;

    void OnEnable() {
        // Listens only while enabled; OnMenuShow reads the stored setting separately.
        adsDisabledHandle = GetContext().GetEventDispatcher().Subscribe<AdsDisabledEvent>(OnAdsDisabled);
    }

    void OnDisable() {
        GetContext().GetEventDispatcher().Unsubscribe<AdsDisabledEvent>(adsDisabledHandle);
    }

    protected override void Awake() {
        base.Awake();

        unlockablesService = GetContext().GetService<UnlockablesService>();

        // Tiles are added in this list's order, which OnMenuShow relies on when it turns the
        // active player into a scroll index.
        List<UnlockablePlayer> players = unlockablesService.GetUnlockablePlayers();

        foreach (UnlockablePlayer player in players) {
            playerScrollList.AddItem(CreatePlayerStoreTile(player));
        }

        selectedHandle = playerScrollList.GetEventDispatcher().Subscribe<ScrollPageSelectedItemEvent>(OnSelected);
        deselectedHandle = playerScrollList.GetEventDispatcher().Subscribe<ScrollPageDeselectedItemEvent>(OnDeselected);
        // The unlock subscription lasts until OnDestroy, unlike the ads subscription.
        unlockPlayerHandle = GetContext().GetEventDispatcher().Subscribe<UnlockedPlayerEvent>(OnUnlockedPlayer);
    }

    protected override void Start () {
        base.Start();
    }

    protected override void OnDestroy () {
        base.OnDestroy();
        playerScrollList.GetEventDispatcher().Unsubscribe<ScrollPageSelectedItemEvent>(selectedHandle);
        playerScrollList.GetEventDispatcher().Unsubscribe<ScrollPageDeselectedItemEvent>(deselectedHandle);

        GetContext().GetEventDispatcher().Unsubscribe<UnlockedPlayerEvent>(unlockPlayerHandle);
    }

    public void OnMenuShow () {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("MenuShow");

        // The null check skips the label once it has been destroyed; the setting defaults to true,
        // meaning ads stay on.
        if (!PlayerConfig.Get<bool>("AdsEnabled", true) && removeAdsText != null) {
            Destroy(removeAdsText);
        }
        List<UnlockablePlayer> players = unlockablesService.GetUnlockablePlayers();

        string activatedPlayerId = unlockablesService.ActivePlayer().Id;

        // Counts players until the active id matches; for example, if the active player is the
        // third in the list, the index becomes 2.
        selectedPlayerIndex = 0;
        foreach(UnlockablePlayer player in players) {
            if (player.Id.Equals(activatedPlayerId)) {
                break;
            }

            selectedPlayerIndex ++;
        }

        SetTileData(players[selectedPlayerIndex]);
        selectedPlayer = players[selectedPlayerIndex];

        // Clears every highlight before scrolling; PostMenuShow then highlights the active
        // player's tile.
        foreach (tk2dUILayout child in playerScrollList.Items) {
            child.GetComponent<PlayerStoreTile>().OnDeselected();
        }

        playerScrollList.ScrollToItem(selectedPlayerIndex, 1.0f);
    }

    public void PostMenuShow () {
       playerScrollList.Items[selectedPlayerIndex].GetComponent<PlayerStoreTile>().OnSelected();
    }

    public void OnMenuHide () {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("MenuHide");
    }

    public void OnAdsDisabled (AdsDisabledEvent evt) {
        if (removeAdsText != null) {
            Destroy(removeAdsText);
        }
    }

    private void OnUnlockedPlayer (UnlockedPlayerEvent evt) {
        // Refreshes the texts only when the unlocked player is the one currently shown, so the
        // button changes from a price to "Use".
        if (selectedPlayer.Id.Equals(evt.PlayerId)) {
            SetTileData(selectedPlayer);
        }
    }

    private void OnSelected (ScrollPageSelectedItemEvent evt) {
        PlayerStoreTile storeTile = evt.item.GetComponent<PlayerStoreTile>();
        selectedPlayer = storeTile.playerData;

        SetTileData(selectedPlayer);
    }

    private void SetTileData (UnlockablePlayer player) {

        unlockPlayerComment.text = player.Comment;

        if (player.IsLocked) {
            string titleFormat = "Buy the {0}";
            // Example: a locked player named Jet that can also be won shows "Buy the Jet" followed
            // by a line about collecting Oil; one that cannot be won shows "Buy the Jet!".
            if (player.CanWin) {
                titleFormat += "\nor get it by collecting Oil!";

            } else {
                titleFormat += "!";
            }

            unlockTitleText.text = string.Format(titleFormat, player.Name);

            PurchaseItem productDetails = PurchaseManager.Main.GetProduct(player.ProductId);

            // Shows the store's price string, or "--" when PurchaseManager returns no product for
            // this id.
            if (productDetails != null) {
                buyButtonText.text = productDetails.price;
            } else {
                buyButtonText.text = "--";
            }
        } else {
            unlockTitleText.text = string.Format("Use the {0}", player.Name);
            buyButtonText.text = "Use";
        }
    }

    private void ChooseItem () {
        if (selectedPlayer.IsLocked) {
            // A locked player without a product id gives no response to the press.
            if (selectedPlayer.ProductId != null) {
                Platform.Main.ShowActivitySpinner();
                PurchaseManager.Main.Purchase(
                    selectedPlayer.ProductId,
                    purchaseId => {
                        // After a successful purchase the texts are refreshed and the spinner is
                        // hidden; the second callback only hides the spinner.
                        SetTileData(selectedPlayer);
                        Platform.Main.HideActivitySpinner();
                    }, purchaseId => {
                        Platform.Main.HideActivitySpinner();
                    }, (item, message) => {
                        Platform.Main.ShowSystemMessage("Purchase Error", message, "Ok");
                        Platform.Main.HideActivitySpinner();
                    });
            }
        } else {
            unlockablesService.ActivatePlayer(selectedPlayer.Id);

            // Restarts with the main menu; GameUIMenu's restart handler drops its store-closed
            // hook, so hiding the store below does not reshow the game overlay.
            GetContext().GetEventDispatcher().DispatchEvent(new RestartGameEvent() {
                showMainMenu = true
            });

            UIManager.Main.HideMenu<StoreMenu>();
        }
    }

    private void OnDeselected (ScrollPageDeselectedItemEvent evt) {

    }

    public tk2dUILayout CreatePlayerStoreTile (UnlockablePlayer player) {
        // The prefab must carry both PlayerStoreTile and tk2dUILayout, because both are read from
        // it.
        GameObject gameObj = Instantiate(playerStoreItemPrefab);
        PlayerStoreTile storeTile = gameObj.GetComponent<PlayerStoreTile>();
        storeTile.Init(player);
        storeTile.transform.position = Vector3.zero;
        return storeTile.GetComponent<tk2dUILayout>();
    }

    public void CloseStore () {
        UIManager.Main.HideMenu<StoreMenu>();
    }

    protected override void Update () {
        // The back key closes the store.
        if( Input.GetKeyDown(KeyCode.Escape) ) {
            CloseStore();
        }
    }
}
