/*
 * Two store payloads: a single item with a local-unlock flag, used by ItemPurchased and
 * SelectedFireworksTypeChanged, and the full item list for StoreItemsInitialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreItemEventArgs : EventArgs
{

	public StoreItemEventArgs()
	{

	}

	public bool IsLocalUnlock { get; set; }
	public FireworksStoreItem StoreItem { get; set; }
}

public class StoreItemsInitializedEventArgs : EventArgs
{

	public StoreItemsInitializedEventArgs()
	{

	}

	public List<FireworksStoreItem> Items { get; set; }
}
