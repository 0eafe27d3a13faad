/*
 * Event payload carrying the Achievement reported through EventManager.AchievementUnlocked.
 */
using System;
using UnityEngine;

public class AchievementUnlockedEventArgs : EventArgs
{

	public AchievementUnlockedEventArgs()
	{

	}

	public Achievement Achievement { get; set; }
}
