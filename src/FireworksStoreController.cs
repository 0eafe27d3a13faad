/*
 * Builds a horizontally scrolling row of store buttons the first time the game enters the store
 * state. It keeps a buy panel and an activate button in step with whichever button the scroll snap
 * controller has centered. The row holds the random item, then the default item, then the
 * configured store items, padded by half the view width on each side. The snap controller calls
 * back when the centered button changes or snapping stops, which refreshes labels and the buy
 * panel or plays a sample explosion. Purchase, selection and store-initialization handlers are
 * attached only after the first build, because they read the button list and the centered button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class FireworksStoreController : MonoBehaviour
{
    /// <summary>
    /// Read with a running index that starts at 0 for the default button and moves on by one per
    /// shown store item; the loop resets it to 0 once it reaches the list's count.
    /// </summary>
    public List<Sprite> ButtonImages;

    public Sprite DisabledButtonImage;

    public Sprite RandomButtonImage;

    /// <summary>
    /// Comparing the centered item against this reference is how ActivateSelectedItem decides to
    /// pick a random type.
    /// </summary>
    public FireworksStoreItem RandomStoreItem;

    /// <summary>
    /// Gets its own button, second in the row, and is always added to the random pool.
    /// </summary>
    public FireworksStoreItem DefaultStoreItem;

    /// <summary>
    /// Seconds after a sample explosion starts during which further sample requests are dropped.
    /// </summary>
    public float SampleExplosionDelay = 1f;

    public Vector3 SampleExplosionPosition;

    /// <summary>
    /// Gap between neighbouring buttons in the container's local units; it is also counted in the
    /// container width.
    /// </summary>
    public float Spacing = 20f;

    /// <summary>
    /// Shown instead of the price text when the centered item was not found in the store or cannot
    /// be purchased.
    /// </summary>
    public Sprite LockedBuySprite;

    /// <summary>
    /// Awake looks up its children tagged "Button" and "Icon". It is shown only while the centered
    /// item is not available.
    /// </summary>
    public GameObject BuyButtonContainer;

    public GameObject ActivateButton;

    public StoreButtonController StoreItemButton;

    public RectTransform ItemContainer;

    public ScrollRect ScrollRect;

    public StoreScrollController ScrollRectSnapController;

    public static FireworksStoreController Instance { get; private set; }

    /// <summary>
    /// One-shot request: if set when the store opens, this item is centered instead of the active
    /// fireworks type, and then it is cleared.
    /// </summary>
    public FireworksStoreItem SelectOnLoad { get; set; }

    /// <summary>
    /// Null while no button is centered. UpdateBuyAndActivateButton dereferences it without a
    /// check, so it relies on a centered button existing.
    /// </summary>
    public FireworksStoreItem SelectedItem
    {
        get
        {
            if (ScrollRectSnapController.CurrentCenterButton == null)
            {
                return null;
            }

            return ScrollRectSnapController.CurrentCenterButton.StoreItem;
        }
    }

    private Text _BuyButtonText;
    private Button _BuyButton;
    private Image _BuyButtonImage;
    private Sprite _defaultBuySprite;
    /// <summary>
    /// The same list is handed to the snap controller's Init, so CurrentCenterButtonIndex indexes
    /// straight into it. It stays null until the first InitStoreItems.
    /// </summary>
    private List<StoreButtonController> _activeItemButtons;
    private bool _isSampleExplosionInProgress;
    /// <summary>
    /// Makes InitStoreItems build the row only once, however often the store is entered.
    /// </summary>
    private bool _isInitialized;
    public AudioClip[] ExplosionSounds;

    void Awake()
    {
        // StoreButtonController reads DisabledButtonImage through this static reference.
        Instance = this;
        // Only this handler is attached here, because entering the store is what triggers the
        // build; the others wait for AttachToEvents.
        EventManager.GameStateChanged.AttachHandler(this.GameStateChanged_Event);

        // If several children share a tag, the last one wins. An "Icon" child is required, because
        // its sprite is read right after the loop.
        foreach (Transform child in BuyButtonContainer.transform)
        {
            if (child.tag == "Button")
            {
                _BuyButton = child.GetComponent<Button>();
            }
            else if (child.tag == "Icon")
            {
                _BuyButtonImage = child.GetComponent<Image>();
            }
        }

        _BuyButtonText = BuyButtonContainer.GetComponentInChildren<Text>();
        _defaultBuySprite = _BuyButtonImage.sprite;
    }

    private void AttachToEvents()
    {
        EventManager.ItemPurchased.AttachHandler(this.ItemPurchased_Event);
        EventManager.SelectedFireworksTypeChanged.AttachHandler(this.SelectedFireworksTypeChanged_Event);
        EventManager.StoreItemsInitialized.AttachHandler(this.StoreItemsInitialized_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.ItemPurchased.DetachHandler(this.ItemPurchased_Event);
        EventManager.SelectedFireworksTypeChanged.DetachHandler(this.SelectedFireworksTypeChanged_Event);
        // Also removes the GameStateChanged handler attached in Awake, so OnDestroy detaches all
        // four handlers.
        EventManager.GameStateChanged.DetachHandler(this.GameStateChanged_Event);
        EventManager.StoreItemsInitialized.DetachHandler(this.StoreItemsInitialized_Event);
    }

    void OnDestroy()
    {
        this.DetachFromEvents();
    }

    private void StoreItemsInitialized_Event(object sender, StoreItemsInitializedEventArgs e)
    {
        // Before the row is built there is nothing to refresh; buttons created later read fresh
        // item data in Init.
        if (_activeItemButtons == null)
        {
            return;
        }

        UpdateBuyAndActivateButton();
        foreach (StoreButtonController cur in _activeItemButtons)
        {
            cur.UpdateData();
        }
    }

    private void GameStateChanged_Event(object sender, ValueChangedEventArgs<GameState> e)
    {
        // Every entry into the Store state re-centers the row, even though InitStoreItems returns
        // early after the first build.
        if (e.New == GameState.Store)
        {
            InitStoreItems();
            if (this.SelectOnLoad != null)
            {
                ScrollRectSnapController.CenterItem(this.SelectOnLoad);
                this.SelectOnLoad = null;
            }
            else
            {
                ScrollRectSnapController.CenterItem(GameLevel.Instance.ActiveFireworksType);
            }
        }
    }

    private void SelectedFireworksTypeChanged_Event(object sender, StoreItemEventArgs e)
    {
        // Only the centered item drives the buy panel, so changes to other items are ignored here.
        if (e.StoreItem == this.SelectedItem)
        {
            UpdateBuyAndActivateButton();
        }
    }

    private void ItemPurchased_Event(object sender, StoreItemEventArgs e)
    {
        if (e.StoreItem == this.SelectedItem)
        {
            UpdateBuyAndActivateButton();
        }
        else
        {
            // Only this button is refreshed, so its label and disabled look follow the purchase.
            // FirstOrDefault yields null when the item has no button because it was hidden as not
            // found in the store.
            StoreButtonController button = _activeItemButtons.FirstOrDefault(cur => cur.StoreItem == e.StoreItem);
            if (button != null)
            {
                button.UpdateData();
            }
        }
    }

    internal void ActivateSelectedItem()
    {
        // The pool is every available store item plus the default item, so it is never empty.
        // Random.Range with ints excludes the max; for example, 3 available items give a count of
        // 4 and an index of 0 to 3.
        if (this.SelectedItem == RandomStoreItem)
        {
            List<FireworksStoreItem> list = new List<FireworksStoreItem>(IAPController.Instance.StoreItems.Where(cur => cur.IsAvailable));
            list.Add(DefaultStoreItem);
            FireworksStoreItem item = list.ElementAt(UnityEngine.Random.Range(0, list.Count));
            GameLevel.Instance.SetActiveFireworksType(item);
        }
        else
        {
            GameLevel.Instance.SetActiveFireworksType(this.SelectedItem);
        }
    }

    /// <summary>
    /// The centered button is refreshed first. The buy container shows only for unavailable items:
    /// either a locked, non-interactive icon or an interactive price.
    /// </summary>
    private void UpdateBuyAndActivateButton()
    {
        ScrollRectSnapController.CurrentCenterButton.UpdateData();
        BuyButtonContainer.SetActive(!this.SelectedItem.IsAvailable);
        if (!this.SelectedItem.FoundInStore || !this.SelectedItem.IsAvailableToPurchase)
        {
            _BuyButtonText.gameObject.SetActive(false);
            _BuyButtonImage.gameObject.SetActive(true);
            _BuyButtonImage.sprite = LockedBuySprite;
            _BuyButton.interactable = false;
        }
        else
        {
            _BuyButtonImage.gameObject.SetActive(false);
            _BuyButtonText.gameObject.SetActive(true);
            _BuyButtonText.text = this.SelectedItem.PriceText;
            _BuyButton.interactable = true;
        }

        // The activate button is shown exactly when the buy container is hidden.
        ActivateButton.SetActive(this.SelectedItem.IsAvailable);
    }

    private void InitStoreItems()
    {
        if (_isInitialized)
        {
            return;
        }
        _isInitialized = true;

        _activeItemButtons = new List<StoreButtonController>();

        // +2: default item + random item
        int availableItemButtonsCount = 0;

        // Counts every configured store item, including any that the loop below later skips.
        int btnCount = IAPController.Instance.StoreItems.Count + 2;

        int halfWidth = (int)(((RectTransform)ScrollRect.transform).rect.width * 0.5f);
        float btnWidth = StoreItemButton.GetComponent<RectTransform>().sizeDelta.x;
        float btnHeight = StoreItemButton.GetComponent<RectTransform>().sizeDelta.y;

        // Example: 4 store items give btnCount 6; with btnWidth 100, Spacing 20 and a 500-wide
        // view (halfWidth 250), the width is 600 + 100 + 500 = 1200.
        float itemWidth = btnCount * btnWidth + (btnCount - 1) * Spacing + halfWidth * 2.0f;
        this.ItemContainer.sizeDelta = new Vector2(itemWidth, btnHeight);

        // Starts half a view width in from the container's left edge (rect.x), so the first button
        // can scroll to the middle of the view.
        float startPosX = this.ItemContainer.rect.x + halfWidth;

        StoreButtonController button = InitStoreButton(startPosX, RandomButtonImage, this.RandomStoreItem);
        // Clearing CanDisable stops later UpdateData calls from changing this button's disabled
        // state.
        button.CanDisable = false;
        this._activeItemButtons.Add(button);

        startPosX += this.Spacing + btnWidth;

        button = InitStoreButton(startPosX, ButtonImages[availableItemButtonsCount], this.DefaultStoreItem);
        this._activeItemButtons.Add(button);
        button.CanDisable = false;

        startPosX += this.Spacing + btnWidth;
        availableItemButtonsCount++;

        // If IAP initialization failed or no item was found in the store, every configured item
        // gets a button; otherwise only items found in the store do. IAPController resets
        // FoundInStore in its Awake, so a build made before store data arrives shows everything.
        var showAllItems = IAPController.Instance.InitializationFailed || IAPController.Instance.StoreItems.All(cur => !cur.FoundInStore);

        for (int i = 0; i < IAPController.Instance.StoreItems.Count; i++)
        {
            var item = IAPController.Instance.StoreItems[i];
            if (!showAllItems && !item.FoundInStore)
            {
                continue;
            }

            button = InitStoreButton(startPosX, ButtonImages[availableItemButtonsCount], item);
            this._activeItemButtons.Add(button);

            availableItemButtonsCount++;

            // Wraps the sprite index so the images repeat in turn.
            if (availableItemButtonsCount >= ButtonImages.Count)
            {
                availableItemButtonsCount = 0;
            }

            startPosX += this.Spacing + btnWidth;
        }

        // Both callbacks are assigned before the snap controller's Init.
        this.ScrollRectSnapController.SelectedItemChangedAction = (buttonController) => { this.UpdateSelectedButton(buttonController); };
        this.ScrollRectSnapController.SnappingFinishedAction = (buttonController) => { this.LaunchSampleExplosion(buttonController); };
        this.ScrollRectSnapController.Init(this._activeItemButtons);

        // Centers the random button during the build; GameStateChanged_Event centers SelectOnLoad
        // or the active type right afterwards.
        this.ScrollRectSnapController.CenterItem(this.RandomStoreItem);
        // Runs after CenterItem so that SelectedItem refers to a centered button.
        this.UpdateBuyAndActivateButton();

        AttachToEvents();
    }

    private StoreButtonController InitStoreButton(float posX, Sprite sprite, FireworksStoreItem item)
    {
        StoreButtonController button = Instantiate(StoreItemButton);
        button.Init(ItemContainer, item, sprite, StoreButton_Click);
        // Init has already reparented the button under ItemContainer while keeping its local
        // values; only x is replaced here, and the prefab's y is kept.
        button.transform.localPosition = new Vector3(posX, button.transform.localPosition.y);
        return button;
    }

    private void UpdateSelectedButton(StoreButtonController button)
    {
        // Takes the index from the snap controller, not from the button argument.
        int index = this.ScrollRectSnapController.CurrentCenterButtonIndex;

        // Labels are shown only on the centered button and its immediate neighbours; the bounds
        // checks below skip neighbours past either end.
        foreach (StoreButtonController cur in _activeItemButtons)
        {
            cur.HideLabel();
        }

        _activeItemButtons[index].ShowLabel();

        if (index > 0)
        {
            _activeItemButtons[index - 1].ShowLabel();
        }

        if (index < _activeItemButtons.Count - 1)
        {
            _activeItemButtons[index + 1].ShowLabel();
        }

        this.UpdateBuyAndActivateButton();
    }

    private void StoreButton_Click(StoreButtonController button)
    {
        // Clicks on buttons that are not centered do nothing here.
        if (this.ScrollRectSnapController.CurrentCenterButton == button)
        {
            this.LaunchSampleExplosion(button);
        }
    }

    private void LaunchSampleExplosion(StoreButtonController button)
    {
        // Requests are dropped while the flag set by SampleExplosionRoutine is still true.
        if (_isSampleExplosionInProgress)
        {
            return;
        }

        StartCoroutine(this.SampleExplosionRoutine(button.StoreItem));
    }

    private IEnumerator SampleExplosionRoutine(FireworksStoreItem firework)
    {
        // For a null item or one without an effect, the coroutine ends at once and the flag is
        // never set.
        if (firework != null && firework.FireworksEffect != null)
        {
            _isSampleExplosionInProgress = true;
            SoundManager.Instance.RandomizeSfx(ExplosionSounds);
            GameObject explosionEffect = Instantiate(firework.FireworksEffect, this.SampleExplosionPosition, Quaternion.identity);
            // The effect prefab must contain an ExplosionScript in its hierarchy, because its
            // color is set without a null check.
            ExplosionScript explosionScript = explosionEffect.GetComponentInChildren<ExplosionScript>();
            explosionScript.ExplosionColor = Constants.GetRandomExplosionColor();
            // The flag is cleared after the delay; the spawned effect object is not destroyed
            // here.
            yield return new WaitForSeconds(this.SampleExplosionDelay);
            _isSampleExplosionInProgress = false;
        }
    }
}
