using UnityEngine;

namespace Cydalor.Core
{
// Marks a place in a level block where the player stops between caves.
public class Checkpoint : MonoBehaviour
{
}
}
