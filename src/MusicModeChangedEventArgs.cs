/*
 * Payload for EventManager.MusicModeChanged, carrying the MusicMode value.
 */
using System;
using UnityEngine;

public class MusicModeChangedEventArgs : EventArgs
{

	public MusicModeChangedEventArgs()
	{

	}

	public MusicMode MusicMode { get; set; }
}
