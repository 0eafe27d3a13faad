/*
 * Global registry of typed event channels, with one static EventWrapper for each game event, all
 * created in the static constructor so every property is non-null before first use. Publishers
 * call Raise on a property, and subscribers call AttachHandler or DetachHandler. Each Raise
 * invokes the early handlers, then the normal ones, then the late ones. It iterates copies of the
 * lists, so handlers may attach or detach during dispatch. The setters are private, so outside
 * code can subscribe to a channel but cannot replace it with another wrapper, which would drop the
 * existing subscribers.
 */
using System;

public static class EventManager
{

    /// <summary>
    /// initializes the event details
    /// </summary>
	static EventManager()
	{
        // The runtime runs this constructor once, before any static property is first read, so no
        // caller sees a null wrapper. A new property that is not initialized here would stay null,
        // and its first Raise would throw a NullReferenceException.
        GameStateChanged = new EventWrapper<ValueChangedEventArgs<GameState>>();
        BeforeGameStateChanged = new EventWrapper<ValueChangedEventArgs<GameState>>();
        RocketDestroyed = new EventWrapper<RocketDestroyedEventArgs>();
        SplitterPartDestroyed = new EventWrapper<SplitterDestroyedEventArgs>();
        SplitterDestroyed = new EventWrapper<SplitterDestroyedEventArgs>();
        DifficultyChanged = new EventWrapper<ValueChangedEventArgs<Difficulty>>();
        ScoreChanged = new EventWrapper<ScoreChangedEventArgs>();
        BonusBalloonDestroyed = new EventWrapper<BonusBalloonDestroyedEventArgs>();
		BoosterAdded = new EventWrapper<BoosterAddedEventArgs>();
		BoosterDeactivated = new EventWrapper<BoosterDeactivatedEventArgs>();
		Touch = new EventWrapper<TouchEventArgs>();
		CoinCollected = new EventWrapper<EventArgs>();
		CoinCountChanged = new EventWrapper<CoinCountChangedEventArgs>();
		ComboMultiplierChanged = new EventWrapper<ComboMultiplierChangedEventArgs>();
		AchievementUnlocked = new EventWrapper<AchievementUnlockedEventArgs>();
		ItemPurchased = new EventWrapper<StoreItemEventArgs>();
		SelectedFireworksTypeChanged = new EventWrapper<StoreItemEventArgs>();
		BonusBalloonLaunched = new EventWrapper<BonusBalloonEventArgs>();
		StoreItemsInitialized = new EventWrapper<StoreItemsInitializedEventArgs>();
		MusicModeChanged = new EventWrapper<MusicModeChangedEventArgs>();
        FirstGameStart = new EventWrapper<EventArgs>();
        GiftBallOpened = new EventWrapper<EventArgs>();
		MultiplierChanged = new EventWrapper<ValueChangedEventArgs<int>>();
		TutorialFinished = new EventWrapper<TutorialFinishedEventArgs>();
	}

    /// <summary>
    /// Raised when the game state is changed
    /// </summary>
    public static EventWrapper<ValueChangedEventArgs<GameState>> GameStateChanged { get; private set; }
    /// <summary>
    /// This is a separate wrapper from GameStateChanged despite the same Old/New GameState payload,
    /// so handlers on one never receive the other's raises.
    /// </summary>
    public static EventWrapper<ValueChangedEventArgs<GameState>> BeforeGameStateChanged { get; private set; }

    public static EventWrapper<RocketDestroyedEventArgs> RocketDestroyed { get; private set; }
    /// <summary>
    /// Shares SplitterDestroyedEventArgs with SplitterDestroyed but keeps its own handler lists.
    /// </summary>
    public static EventWrapper<SplitterDestroyedEventArgs> SplitterPartDestroyed { get; private set; }
    public static EventWrapper<SplitterDestroyedEventArgs> SplitterDestroyed { get; private set; }

    public static EventWrapper<ValueChangedEventArgs<Difficulty>> DifficultyChanged {get; private set;}

    public static EventWrapper<ScoreChangedEventArgs> ScoreChanged { get; private set; }

    public static EventWrapper<BonusBalloonDestroyedEventArgs> BonusBalloonDestroyed { get; private set; }
    public static EventWrapper<BoosterAddedEventArgs> BoosterAdded { get; private set; }
    public static EventWrapper<BoosterDeactivatedEventArgs> BoosterDeactivated { get; private set; }
    public static EventWrapper<TouchEventArgs> Touch { get; private set; }
    /// <summary>
    /// Uses plain EventArgs, so handlers get no data beyond the sender; FirstGameStart and
    /// GiftBallOpened work the same way.
    /// </summary>
    public static EventWrapper<EventArgs> CoinCollected { get; private set; }
    public static EventWrapper<CoinCountChangedEventArgs> CoinCountChanged { get; private set; }
	public static EventWrapper<ComboMultiplierChangedEventArgs> ComboMultiplierChanged { get; private set; }
	public static EventWrapper<AchievementUnlockedEventArgs> AchievementUnlocked { get; private set; }
	/// <summary>
	/// ItemPurchased and SelectedFireworksTypeChanged both carry StoreItemEventArgs but are
	/// independent channels.
	/// </summary>
	public static EventWrapper<StoreItemEventArgs> ItemPurchased { get; private set; }
	public static EventWrapper<StoreItemEventArgs> SelectedFireworksTypeChanged { get; private set; }
	public static EventWrapper<BonusBalloonEventArgs> BonusBalloonLaunched { get; private set; }
	public static EventWrapper<StoreItemsInitializedEventArgs> StoreItemsInitialized { get; private set; }
	public static EventWrapper<MusicModeChangedEventArgs> MusicModeChanged { get; private set; }
	public static EventWrapper<EventArgs> FirstGameStart { get; private set; }
	public static EventWrapper<EventArgs> GiftBallOpened { get; private set; }
	public static EventWrapper<ValueChangedEventArgs<int>> MultiplierChanged {get; private set;}
	public static EventWrapper<TutorialFinishedEventArgs> TutorialFinished {get; private set;}
}
