/*
 * Adds a ByPlayer flag to the BoosterKind payload inherited from BonusBalloonEventArgs.
 */
using UnityEngine;

public class BonusBalloonDestroyedEventArgs : BonusBalloonEventArgs
{

	public BonusBalloonDestroyedEventArgs()
	{

	}

	public bool ByPlayer { get; set; }
}
