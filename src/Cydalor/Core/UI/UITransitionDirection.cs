/*
 * The direction a UIState plays in; Reverse swaps what it switches on and off.
 */
namespace Cydalor.Core.UI {
    public enum UITransitionDirection {
        Forward,
        Reverse
    }
}
