/*
 * One button in the store's scrolling row. Init parents it under the container, binds it to a
 * store item and sprite, and forwards clicks to the handler with the button itself. UpdateData
 * re-reads the item to set the label and a disabled look, which uses the shared disabled sprite at
 * 0.6 alpha, unless CanDisable has been cleared. IsSelected switches the font size, the label
 * offset and an animator trigger. Awake caches the child components that Init and UpdateData use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreButtonController : MonoBehaviour
{
    public FireworksStoreItem StoreItem { get; private set; }

    public float SelectedButtonSizeFactor = 1.5f;

    public int SelectedButtonFontSize = 25;

    public float DefaultButtonSizeFactor = 0.8f;

    public int DefaultButtonFontSize = 20;

    /// <summary>
    /// Added to the label's original position while the button is selected.
    /// </summary>
    public Vector3 SelectedFontOffset = new Vector3(0, -20);

    private bool _IsSelected;

    public bool IsSelected
    {
        get
        {
            return _IsSelected;
        }
        set
        {
            // Assigning the current value does nothing, so the animator trigger is not fired
            // again.
            if (_IsSelected != value)
            {
                _IsSelected = value;
                UpdateScale();
            }
        }
    }

    private bool _IsDisabled;

    public bool IsDisabled
    {
        get
        {
            return _IsDisabled;
        }
        private set
        {
            // When CanDisable is false, any assignment is ignored, so the button keeps its current
            // state.
            if (!this.CanDisable)
            {
                return;
            }

            if (_IsDisabled != value)
            {
                _IsDisabled = value;
                UpdateImage();
            }
        }
    }

    public bool CanDisable { get; set; }

    private Sprite _buttonSprite;
    private Button _button;
    private Image _image;
    private Animator _animator;
    private Text _text;

    private Vector3 _defaultTextPosition;

    private void Awake()
    {
        this.CanDisable = true;
        this._text = GetComponentInChildren<Text>(false);
        this._image = GetComponentInChildren<Image>(false);
        this._button = GetComponentInChildren<Button>(false);
        this._animator = GetComponentInChildren<Animator>(false);
        // The original position is captured once, so the selected offset never accumulates.
        this._defaultTextPosition = this._text.transform.localPosition;
        // IsSelected starts false, so this fires the "IsUnselected" trigger and applies the
        // default font size.
        this.UpdateScale();
    }

    private void UpdateScale()
    {        
        if (this.IsSelected)
        {
            this._text.fontSize = this.SelectedButtonFontSize;
            this._text.transform.localPosition = this._defaultTextPosition + this.SelectedFontOffset;

            this._animator.SetTrigger("IsSelected");
        }
        else
        {
            this._text.fontSize = this.DefaultButtonFontSize;
            this._text.transform.localPosition = this._defaultTextPosition;

            this._animator.SetTrigger("IsUnselected");
        }
    }

    private void UpdateImage()
    {
        if (this.IsDisabled)
        {
            _image.sprite = FireworksStoreController.Instance.DisabledButtonImage;
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0.6f);
        }
        else
        {
            _image.sprite = this._buttonSprite;
            // The three-component Color constructor sets alpha to 1, which undoes the 0.6 set for
            // the disabled look.
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b);
        }
    }

    internal void Init(Transform parent, FireworksStoreItem item, Sprite sprite, Action<StoreButtonController> onClickHandler)
    {
        // Passing false keeps the prefab's local position, rotation and scale under the new
        // parent.
        this.transform.SetParent(parent, false);

        this.StoreItem = item;
        this._buttonSprite = sprite;

        this.UpdateData();

        this._button.onClick.AddListener(() =>
        {
            onClickHandler(this);
        });
    }

    internal void HideLabel()
    {
        this._text.enabled = false;
    }

    internal void ShowLabel()
    {
        this._text.enabled = true;
    }

    internal void UpdateData()
    {
        this.IsDisabled = !this.StoreItem.IsAvailable;
        this._text.text = this.StoreItem.ItemName;
        // Called explicitly because the IsDisabled setter updates the image only when the value
        // changes. Without this call, an available item on first Init would never get its sprite
        // applied.
        this.UpdateImage();
    }
}
