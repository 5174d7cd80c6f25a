namespace Cydalor.Core.UI {
    /// <summary>
    /// Promotes the UnlockablePlayer given to ShowMenu; its button opens the store on it.
    /// </summary>
    public class StorePromoMenu: UIMenu {
        public tk2dTextMesh playerName;

        UnlockablePlayer player;

        void OnMenuShow() {
            player = (UnlockablePlayer)data;
            playerName.text = player.Name;
        }

        public void OpenStore() {
            int index = GetContext().GetService<UnlockablesService>().GetUnlockablePlayers().IndexOf(player);
            UIManager.Main.HideMenu<StorePromoMenu>();
            UIManager.Main.ShowMenu<StoreMenu>(() => {
                UIManager.Main.GetMenu<StoreMenu>().playerScrollList.ScrollToItem(index, 0.3f);
            });
        }
    }
}
