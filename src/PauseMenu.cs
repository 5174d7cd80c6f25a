/*
 * Empty menu type whose behaviour comes entirely from the UIMenu base.
 */
using UnityEngine;
using Cydalor.Core.UI;

public class PauseMenu : UIMenu
{
}
