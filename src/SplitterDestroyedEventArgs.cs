/*
 * Payload shared by SplitterPartDestroyed and SplitterDestroyed: the position, the split explosion
 * controller and a player flag.
 */
using System;
using UnityEngine;

public class SplitterDestroyedEventArgs : EventArgs
{

	public SplitterDestroyedEventArgs()
	{

	}

	public Vector3 Position { get; set; }
	public SplitExplosionController SplitExplosion { get; set; }
	public bool WasDestroyedByPlayer { get; set; }
}
