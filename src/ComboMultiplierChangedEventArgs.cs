/*
 * Payload for EventManager.ComboMultiplierChanged, carrying a single integer multiplier.
 */
using System;
using UnityEngine;

public class ComboMultiplierChangedEventArgs : EventArgs
{

	public ComboMultiplierChangedEventArgs()
	{

	}

	public int Multiplier { get; set; }
}
