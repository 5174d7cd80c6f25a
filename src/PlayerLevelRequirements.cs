/*
 * Holds how much oil a player level requires.
 */
using UnityEngine;

public class PlayerLevelRequirements
{
	public float OilRequired;
}
