/*
 * Payload for RocketDestroyed: the position, the rocket, and flags for player destruction, ignored
 * score and tutorial rockets.
 */
using System;
using UnityEngine;

public class RocketDestroyedEventArgs : EventArgs
{

	public RocketDestroyedEventArgs()
	{

	}

	public Vector3 Position { get; set; }
	public RocketController Rocket { get; set; }
	public bool DestroyedByPlayer { get; set; }
	public bool IgnoreScore { get; set; }
	public bool IsTutorialRocket { get; set; }
}
