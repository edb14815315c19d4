/*
 * Runs the shop panel. One instance builds a fixed row of item slots, loads one shop manifest per
 * configured name, and pages through the chosen manifest's items by moving an anchor index. Tab,
 * scroll and coin buttons drive it through onFinish handlers wired in Awake, and Start opens
 * either the first tab or, if GoToCoinTabAfterInit was called, the coin tab. Purchases and equips
 * go through PlayerDataManager and are followed by RefreshItems, so slots show what is owned and
 * worn. On the coin tab, a watched ad grants coins, restarts the reward timer and launches coin
 * projectiles that count the display up as they land.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopUI : PopupUI {

    // Singleton pattern
    public static ShopUI instance; 

    // Attributes
    [Header("Panel")]
    public TabPanelUI shopPanel;

    // Prefabs 
    [Header("Item Display")]
    public ShopItemUI shopItemPrefab;
    public RectTransform itemGrid;
    public ButtonUI prevButton;
    public ButtonUI nextButton;

    // General configs
    [Header("Shop Config")]
    public List<string> manifestNames;
    public List<Sprite> tabSprites;
    public List<ButtonUI> tabButtons;

    // Grid items configs
    [Header("Grid")]
    public int displayCount = 4;
    public float distanceBetweenItems = 10;

    public ShopItemUI[] shopItems;

    // Coins 
    [Header("Coin Reward")]
    public ButtonUI coinTabButton;
    public ButtonUI coinButton;
    public Text timeText;
    public PopElementUI coinIcon;

    // Configs
    [Header("Coin Reward Config")]
    public ProjectileElementUI coinProjectilePrefab;
    public Sprite coinTabButtonSprite;
    public RectTransform coinSpawnZone;
    public float coinSpawnDelay = 0.5f;
    public string coinSound = "coin";

    // Delays the time between each coin's impact with the text
    public float coinSoundCooldown = 0.1f; 

    // Reward configuration
    public int coinRewardAmount = 100;

    // Set when the shop is called from inside a level
    private static bool goingToCoin = false;

    // Manifests of all sections 
    private ShopManifest[] manifests;

    // The current shown manifest
    private ShopManifest manifest;

    // Indexing
    private int currentTab;
    private int highlighted;
    private int anchor;

    // Counter of the coins to show
    private int coinCount;
    

    protected override void Awake() {
        base.Awake();

        // Checks uniqueness
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }

        // Generates as many items as necessary based on display count
        float itemSize = (shopItemPrefab.transform as RectTransform).rect.width;
        float mid = itemSize / 2;
        float halfGridWidth = itemGrid.rect.width / 2;
        shopItems = new ShopItemUI[displayCount];
        for(int i = 0; i < shopItems.Length; i ++) {
            var item = Instantiate(shopItemPrefab.gameObject, itemGrid);
            var component = item.GetComponent<ShopItemUI>();
            // Slots are placed left to right relative to the grid's pivot. With item width 100,
            // gap 10 and grid width 400, slot 0 sits at x = -150 and slot 1 at -40.
            item.transform.localPosition = new Vector2(i * (itemSize + distanceBetweenItems) + mid - halfGridWidth, 0);
            shopItems[i] = component;
        }

        // Subscribes to scroll events
        prevButton.onFinish += ScrollDown;
        // Next advances the anchor by one item and prev moves it back by one.
        nextButton.onFinish += ScrollUp;

        // Handles coins' reward button 
        coinTabButton.onFinish += GoToCoinTab;
        coinButton.onFinish += TriggerAd;

        // Preloads manifests
        manifests = new ShopManifest[manifestNames.Count];
        for(int i = 0; i < manifestNames.Count; i++) {
            // A name such as "Hat" loads "Manifests/Shop/HatShopManifest". An asset that does not
            // exist leaves a null entry.
            manifests[i] = Resources.Load<ShopManifest>("Manifests/Shop/" + manifestNames[i] + "ShopManifest");
        }

        // Sets the shop sections 
        for(int i = 0; i < tabButtons.Count; i++) {
            // Each lambda needs its own copy of the index, because a for loop shares one variable
            // across iterations and every button would otherwise see its final value.
            int tabIndex = i;
            tabButtons[i].onFinish += () => { 
                GoToTab(tabIndex);
            };
        }

        // The current section indexes
        currentTab = -1;
        // Minus one means no tab and no highlighted slot, so the first GoToTab(0) is not rejected
        // as the current tab.
        highlighted = -1;
    }

    void Start() {
        // The flag is static, so it can be set before this instance starts. It is cleared after
        // use, so only this opening goes straight to coins.
        if(!goingToCoin) {
            GoToTab(0);
        } else {
            GoToCoinTab(); 
            goingToCoin = false;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        if(shopPanel.currentTab == "shop") {
            // The manifest is null until a tab has been chosen. Once one has, re-enabling redraws
            // the slots for changes made while the shop was hidden.
            if(manifest != null) { // When we are in the middle 
                RefreshItems(); 
                highlighted = -1;
            }
        } else if(shopPanel.currentTab == "coin") {
            coinButton.gameObject.SetActive(false);
            timeText.gameObject.SetActive(false);
        }
        // Subscribing on enable and unsubscribing on disable means the reward is handled only
        // while the shop is shown, and re-enabling never adds the handler twice.
        AdManager.instance.adWatched += AdWatched;
    }

    void OnDisable () {
        AdManager.instance.adWatched -= AdWatched;
    }

    protected override void Update() {
        base.Update();
        // Nothing on the coin tab is updated until the slide-in movement has finished.
        if(moving) { return; }
        if(shopPanel.currentTab == "coin") {
            if(PlayerDataManager.instance.GetRewardStatus()) {
                coinButton.gameObject.SetActive(true);
                timeText.gameObject.SetActive(false);
            } else {
                // The countdown is shown only after the coin icon has finished popping in, or when
                // the icon is inactive, so the text stays hidden during the animation.
                if(coinIcon.poppedIn || !coinIcon.gameObject.activeInHierarchy) {
                    // For example, 3725 seconds gives "02:05", and because the hours part is 1 it
                    // becomes "01:02:05".
                    System.TimeSpan info = System.TimeSpan.FromSeconds(PlayerDataManager.instance.GetRemainingRewardTime());
                    string formattedTimeText = string.Format("{0:00}:{1:00}", info.Minutes, info.Seconds);
                    if(info.Hours > 0) {
                        formattedTimeText = string.Format("{0:00}:", info.Hours) + formattedTimeText;
                    }
                    timeText.text = formattedTimeText;
                    timeText.gameObject.SetActive(true);
                    coinButton.gameObject.SetActive(false);
                } else {
                    timeText.gameObject.SetActive(false);
                }
            }
        }
    }
    
    // Refreshes shown items based on saved data
    private void RefreshItems() {
        for(int i = 0; i < shopItems.Length; i++) {
            var actualIndex = anchor + i;
            // Slots past the end of the manifest are hidden. With 6 items, anchor 4 and 4 slots,
            // slots 2 and 3 are switched off.
            if(actualIndex < 0 || actualIndex >= manifest.items.Count) {
                shopItems[i].gameObject.SetActive(false);
            } else {
                shopItems[i].gameObject.SetActive(true);
                shopItems[i].SetItemData(manifest.items[actualIndex], 
                    PlayerDataManager.instance.HasSkin(manifest.items[actualIndex].GetName()),
                    PlayerDataManager.instance.isWearingSkin(manifest.items[actualIndex].GetName())
                );
                // Slots receive their slot number, not the manifest index, which matches the slot
                // indexing used by HighlightItem.
                shopItems[i].SetItemIndex(i);
            }
        }
    }

    // Shows the item preview i
    public void HighlightItem(int i) {
        // The argument is a slot index. Out-of-range slots and the slot already highlighted are
        // ignored.
        if(i < 0 || i >= shopItems.Length || i == highlighted) { return; }
        // The previous preview is stopped first, so at most one slot previews at a time.
        if(highlighted >= 0) {
            shopItems[highlighted].StopPreview();
        }
        highlighted = i;
        shopItems[highlighted].ShowPreview();
    }

    // Options
    public void TryEquipItem (string name) {
        PlayerDataManager.instance.EquipSkin(name);
        RefreshItems();
        HighlightItem(highlighted);
    }

    public void TryBuyItemCoin (ShopItem item) {
        if(PlayerDataManager.instance.GetCoins() >= item.GetPrice()) {
            PlayerDataManager.instance.AddSkin(item.GetName(), item.GetCategory());
            // The price is floored to whole coins before it is deducted, and the purchase is saved
            // afterwards.
            PlayerDataManager.instance.RemoveCoins(Mathf.FloorToInt(item.GetPrice()));
            PlayerDataManager.instance.SaveData();
            RefreshItems();
            HighlightItem(highlighted);
            MainMenuManager.instance.UpdatePlayerStats(); 
        }
    }

    public void TryBuyItemCash (ShopItem item) {
        // Asks the store for the item's android product; only a paid answer grants it
        StoreIDManifest storeIDs = Resources.Load<StoreIDManifest>("Manifests/Shop/StoreIDManifest");
        // The first store ID listed for the item's name is used.
        string productId = storeIDs.GetIDs(item.GetName())[0];
        // The item is granted only when the callback reports a paid result; otherwise nothing
        // changes.
        Purchasing.Store.Purchase(productId, (id, paid) => {
            if(paid) {
                AddItem(item.GetName());
            }
        });
    }

    public void AddItem (string name) {
        if(name.Contains("coin_")) { // For coin rewards
            // TrimStart removes any leading run of the characters c, o, i, n and _, so "coin_250"
            // becomes "250" and grants 250 coins. A remainder that is not a number grants nothing.
            name = name.TrimStart('c', 'o', 'i', 'n', '_');
            int count = 0;
            if(int.TryParse(name, out count)) {
                PlayerDataManager.instance.AddCoins(count);
            }
        } else { // For skin rewards
            // Every manifest entry whose name matches is granted with its own category.
            for(int i = 0; i < manifests.Length; i++) {
                // A manifest name with no asset left a null entry, which is skipped.
                if(manifests[i] == null) { continue; }
                for(int j = 0; j < manifests[i].items.Count; j++) {
                    if(manifests != null) {
                        if(manifests[i].items[j].GetName() == name) {
                            PlayerDataManager.instance.AddSkin(manifests[i].items[j].GetName(), manifests[i].items[j].GetCategory());
                        }
                    }
                }
            }
        }
        // After either branch, the stats display is refreshed, the data is saved and the slots are
        // redrawn.
        MainMenuManager.instance.UpdatePlayerStats();
        PlayerDataManager.instance.SaveData();
        RefreshItems();
    }

    // Changes to a new category
    public void GoToTab (int i) {
        // Rejects an index out of range, a tab with no loaded manifest, or the tab already shown.
        if(i < 0 || i >= manifests.Length || manifests[i] == null || i == currentTab) { return; }
        shopPanel.SwitchTo("shop");
        manifest = manifests[i];
        for(int j = 0; j < tabButtons.Count; j++) {
            if(j == i) {
                // The selected tab gets its tab sprite only if one is configured for that index.
                if(i < tabSprites.Count) {
                    if(tabSprites[i] != null) {
                        tabButtons[i].img.sprite = tabSprites[i];
                    }
                }
            } else {
                // Other tab buttons are reset and then given the held look, which marks them as
                // not selected.
                tabButtons[j].RestoreAppearance();
                tabButtons[j].ShowHeldAppearance();
            }
        }
        coinTabButton.RestoreAppearance();
        coinTabButton.ShowHeldAppearance();
        currentTab = i;
        // The highlight is cleared before paging to 0, so GoToItem does not remap a slot from the
        // previous tab.
        highlighted = -1;
        GoToItem(0);
    }

    // Scrolls up
    public void ScrollUp () {
        GoToItem(anchor + 1);
    }

    // Scroll down
    public void ScrollDown () {
        GoToItem(anchor - 1);
    }

    // Goes to the item i
    public void GoToItem (int i) {
        // Valid anchors run from 0 to max(item count − displayCount, 0). For example, 10 items
        // with 4 slots allow anchors 0 to 6.
        if(i < 0 || i > Mathf.Max(manifest.items.Count - displayCount, 0)) { return; }
        if(i <= 0) {
            prevButton.gameObject.SetActive(false);
        } else {
            prevButton.gameObject.SetActive(true);
        }
        // Next is hidden on the last valid anchor, so with 10 items and 4 slots it disappears at
        // anchor 6.
        if(i + 1 > Mathf.Max(manifest.items.Count - displayCount, 0)) {
            nextButton.gameObject.SetActive(false);
        } else {
            nextButton.gameObject.SetActive(true);
        }
        // Keeps the same item highlighted after paging. At anchor 2 with slot 1 highlighted (item
        // 3), moving to anchor 3 gives slot 0. A slot that falls off the row is ignored by
        // HighlightItem.
        int newHighlighted = anchor + highlighted - i;
        anchor = i;
        RefreshItems();
        if(highlighted >= 0) {
            HighlightItem(newHighlighted);
        }
    }

    public void GoToCoinTab () {
        shopPanel.SwitchTo("coin");
        // The previously selected shop tab button gets the held look again.
        if(currentTab >= 0) {
            tabButtons[currentTab].RestoreAppearance();
            tabButtons[currentTab].ShowHeldAppearance();
        }
        coinTabButton.img.sprite = coinTabButtonSprite;
        // Minus one means any later GoToTab passes the same-tab check.
        currentTab = -1;
        // Both stay hidden until Update checks the reward status.
        coinButton.gameObject.SetActive(false);
        timeText.gameObject.SetActive(false);
    }    

    public static void GoToCoinTabAfterInit () {
        // Only sets the static flag; Start on the shop instance reads it and clears it.
        goingToCoin = true;
    }

    // Starts playing the ad
    public void TriggerAd () {
        AdManager.instance.ShowVideo();
    }

    // Callback when the ad is completely watched
    public void AdWatched () {
        // The total is captured before the reward is added, so the display counts up from the old
        // value.
        coinCount = PlayerDataManager.instance.GetCoins();
        PlayerDataManager.instance.AddCoins(coinRewardAmount);
        PlayerDataManager.instance.UpdateRewardTime();
        PlayerDataManager.instance.SaveData();
        // One projectile is spawned per coin, so 100 with the default reward.
        CreateCoinProjectile(coinSpawnZone, coinRewardAmount);
        coinIcon.PopIn();
    }

    // Callback when the projectile arrives
    private void IncreaseCoinCount () {
        // Each landing coin adds one to the displayed count. Once the count reaches the saved
        // total, the full stats are refreshed.
        coinCount += 1;
        MainMenuManager.instance.coinText.text = coinCount.ToString();
        // The cooldown argument spaces out the coin sounds when many projectiles land together.
        SoundManager.instance.PlaySound(coinSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume(), coinSoundCooldown);
        if(coinCount >= PlayerDataManager.instance.GetCoins()) {
            MainMenuManager.instance.UpdatePlayerStats();
        }
    }

    // Spawns a projectile from a specific point
    private void CreateCoinProjectile (RectTransform origin, int count =  1) {
        for(int i = 0; i < count; i++) {
            // Each projectile is parented under the main menu's coin icon, which is also its
            // target.
            var newProyectile = Instantiate(coinProjectilePrefab.gameObject, MainMenuManager.instance.coinIcon).GetComponent<ProjectileElementUI>();
            // The spawn point is spread randomly by up to half the origin's sizeDelta on each axis
            // around its position.
            float halfWidth = origin.sizeDelta.x / 2;
            float halfHeight = origin.sizeDelta.y / 2;
            newProyectile.transform.position = new Vector2(
                origin.transform.position.x + Random.Range(-halfWidth, halfWidth),
                origin.transform.position.y + Random.Range(-halfHeight, halfHeight)
            );
            newProyectile.onArrival += IncreaseCoinCount;
            // Departures are staggered by 0.1 seconds per coin. With the default 0.5 delay, coin 0
            // leaves at 0.5 seconds and coin 10 at 1.5 seconds.
            newProyectile.FlyTo(MainMenuManager.instance.coinIcon.transform.position, i*0.1f + coinSpawnDelay);
        }
    }
    
}
