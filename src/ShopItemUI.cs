using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop slot: shows an item, highlights it on a tap, and buys or equips it with its action
/// button.
/// </summary>
public class ShopItemUI : ButtonUI {

    // Item display
    [Header("Item Display")]
    public Image icon;
    public Text nameText;
    public Text priceText;
    public ButtonUI actionButton;
    public Text actionText;
    public Animator preview;

    // Shown item and its state
    private ShopItem item;
    private bool owned;
    private bool equipped;
    private int index;

    protected override void Awake() {
        base.Awake();
        // A tap on the slot highlights it
        onFinish += () => {
            ShopUI.instance.HighlightItem(index);
        };
        actionButton.onFinish += TakeAction;
    }

    // Shows an item and what can be done with it
    public void SetItemData (ShopItem item, bool owned, bool equipped) {
        this.item = item;
        this.owned = owned;
        this.equipped = equipped;

        icon.sprite = item.icon;
        nameText.text = item.GetDisplayedName();
        priceText.text = item.GetPrice().ToString();
        actionText.text = equipped ? "equipped" : (owned ? "equip" : "buy");
    }

    // Keeps the slot index and names the slot and its button after it
    public void SetItemIndex (int i) {
        index = i;
        gameObject.name = "item_" + (i + 1);
        actionButton.gameObject.name = "buy_" + (i + 1);
    }

    // Equips an owned item or buys it; an equipped item does nothing
    private void TakeAction () {
        if(equipped) { return; }
        if(owned) {
            ShopUI.instance.TryEquipItem(item.GetName());
        } else if(item.isCash()) {
            ShopUI.instance.TryBuyItemCash(item);
        } else {
            ShopUI.instance.TryBuyItemCoin(item);
        }
    }

    // Preview
    public void ShowPreview () {
        preview.runtimeAnimatorController = item.preview;
        preview.gameObject.SetActive(true);
    }

    public void StopPreview () {
        preview.gameObject.SetActive(false);
    }

}
