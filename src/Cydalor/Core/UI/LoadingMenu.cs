/*
 * Empty UIMenu subtype, so UIManager can show or hide it by type.
 */
namespace Cydalor.Core.UI {
    public class LoadingMenu: UIMenu {
    }
}
