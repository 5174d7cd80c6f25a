using Cydalor.Core.Event;

namespace Cydalor.Core.UI {
    /// <summary>
    /// Promotes the UnlockablePlayer given to ShowMenu; its button opens the store on it.
    /// </summary>
    public class StorePromoMenu: UIMenu {
        public tk2dTextMesh playerName;

        UnlockablePlayer player;
        EventHandle<RestartGameEvent> restartedEvtHandle;

        protected override void Start() {
            base.Start();
            restartedEvtHandle = GetContext().GetEventDispatcher().Subscribe<RestartGameEvent>(OnGameRestarted);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            GetContext().GetEventDispatcher().Unsubscribe<RestartGameEvent>(restartedEvtHandle);
        }

        void OnMenuShow() {
            player = (UnlockablePlayer)data;
            playerName.text = player.Name;
        }

        // Hiding the game over menu hides this promo too; the game over menu comes back when the store closes,
        // unless the store restarted the game.
        public void OpenStore() {
            int index = GetContext().GetService<UnlockablesService>().GetUnlockablePlayers().IndexOf(player);
            UIManager.Main.HideMenu<GameOverMenu>(() => {
                UIManager.Main.ShowMenu<StoreMenu>(() => {
                    UIManager.Main.GetMenu<StoreMenu>().playerScrollList.ScrollToItem(index, 0.3f);
                });
                UIManager.Main.GetMenu<StoreMenu>().OnClosed += OnStoreClosed;
            });
        }

        void OnStoreClosed() {
            UIManager.Main.GetMenu<StoreMenu>().OnClosed -= OnStoreClosed;
            UIManager.Main.ShowMenu<GameOverMenu>();
        }

        void OnGameRestarted(RestartGameEvent evt) {
            UIManager.Main.GetMenu<StoreMenu>().OnClosed -= OnStoreClosed;
        }
    }
}
