/*
 * Payload for ScoreChanged carrying both the new score and the change.
 */
using System;
using UnityEngine;

public class ScoreChangedEventArgs : EventArgs
{

	public ScoreChangedEventArgs()
	{

	}

	public int NewScore { get; set; }
	public int Change { get; set; }
}
