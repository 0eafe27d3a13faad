/*
 * Payload for EventManager.CoinCountChanged, carrying a single integer coin count.
 */
using System;
using UnityEngine;

public class CoinCountChangedEventArgs : EventArgs
{

	public CoinCountChangedEventArgs()
	{

	}

	public int Coins { get; set; }
}
