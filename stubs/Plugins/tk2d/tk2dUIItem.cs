// Stands in for 2D Toolkit's tk2dUIItem: a button whose click sends its message to its target.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName;

    // A tap on the button: the target's method gets this item if it takes one.
    public void SimulateClick() {
        sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
    }
}
