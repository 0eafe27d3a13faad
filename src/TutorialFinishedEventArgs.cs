/*
 * Payload for TutorialFinished that identifies the tutorial by its runtime Type.
 */
using System;
using UnityEngine;

public class TutorialFinishedEventArgs : EventArgs
{

	public TutorialFinishedEventArgs()
	{

	}

	public Type TutorialType { get; set; }
}
