/*
 * Runs the in-game shop screen: coin packs and ad removal are bought through OpenIAB, and upgrades
 * are bought with the game's coins. Awake hooks the billing and pointer events, and Start loads
 * textures, sets the scroll range and calls OpenIAB.init. When billing is supported, the four SKUs
 * are queried, and the reported prices replace the default labels. Each store purchase is checked
 * against a device-bound payload and then consumed, and coins or ad removal are granted only when
 * the consume succeeds. OnGUI draws everything each frame, and _processingPayment hides the whole
 * shop while a store call is pending.
 */
using UnityEngine;
using OnePF;

using System.Collections.Generic;

namespace Fenledex.DefendersOfTheForest
{
	public class ShopController : MonoBehaviour {
	    /// <summary>
	    /// These SKU strings are used for the inventory query, for purchaseProduct, and for
	    /// matching in the consume handler, and the payload check appends them after "DOTF_", so
	    /// renaming one changes all four paths.
	    /// </summary>
	    public const string SKU_COINS_1000 = "coins_1000";
	    public const string SKU_COINS_2000 = "coins_2000";
	    public const string SKU_COINS_5000 = "coins_5000";
        public const string SKU_REMOVE_ADS = "remove_ads";
	
		/// <summary>
		/// Set to true just before purchaseProduct and cleared by every purchase and consume
		/// callback; while it is true, OnGUI draws only the "Processing payment..." box.
		/// </summary>
		bool _processingPayment = false;
		
		GUISkin mySkin;	
		Vector2 scrollPosition;
		Texture2D boughtItemTex, notBoughtItemTex;
		Texture2D coinsTex;
		Texture2D shopIcon;
		GameController game;

		bool ready2purchase = false;

		Dictionary<string, Texture2D> itemGroupTextures;
		private string statusText;

		private string payload = string.Empty;

        /// <summary>
        /// Vertical clamp range for the scroll offset, set in Start from the screen height.
        /// </summary>
        float offsetLimitYMin;
        float offsetLimitYMax;
        /// <summary>
        /// The drag scroll position; only its y is used, as the top of the upgrade list in OnGUI.
        /// </summary>
        Vector3 offset;
        Vector3 initialOffset;
        Vector3 mousePt;
        bool isClickDown;
        OnePF.Inventory inventory;

        /// <summary>
        /// Shown on the buy buttons until OnQueryInventorySucceeded overwrites them with the
        /// store's Price strings.
        /// </summary>
        string coins_1000_priceText = "3.33 TL";
        string coins_2000_priceText = "4.99 TL";
        string coins_5000_priceText = "9.99 TL";
        string remove_ads_priceText    = "3.40 TL";

	    /// <summary>
	    /// Subscribes every billing and pointer handler; Cleanup removes exactly this set, so a
	    /// handler added here must also be removed there.
	    /// </summary>
	    void Awake(){
            OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceded;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
            OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
            OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
            OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;

			Interaction.Current.ClickDown += HandleClickDown;
			Interaction.Current.ClickUp += HandleClickUp;
			Interaction.Current.ClickMove += HandleClickMove;
	    }

        /// <summary>
        /// Only acts between ClickDown and ClickUp: the offset is the offset saved at ClickDown
        /// plus how far e.Direction has moved since then. For example, mousePt.y 300 and a current
        /// y of 250 give mouseVec.y 50, so offset.y becomes initialOffset.y + 50, and is then
        /// clamped to [offsetLimitYMin, offsetLimitYMax].
        /// </summary>
        void HandleClickMove (Interaction sender, InteractionEventArgs e)
        {
            if(isClickDown)
            {
                Vector3 mouseVec = this.mousePt - e.Direction;
                this.offset = this.initialOffset + mouseVec;
                if(offset.y > offsetLimitYMax )
                {
                    offset.y = offsetLimitYMax;
                }
                else if(offset.y < offsetLimitYMin)
                {
                    offset.y = offsetLimitYMin;
                }
            }
        }

        void HandleClickUp (Interaction sender, InteractionEventArgs e)
        {
            isClickDown = false;
        }
        
        /// <summary>
        /// Records the drag anchor (pointer position and current offset), so that moves are
        /// measured from this point and not added up frame by frame.
        /// </summary>
        void HandleClickDown (Interaction sender, InteractionEventArgs e)
        {
            isClickDown = true;
            this.mousePt = e.Direction;
            this.initialOffset = this.offset;
        }

	    void Start(){
			this.itemGroupTextures = new Dictionary<string, Texture2D>();
			foreach(string itemGroupName in CurrencyManager.Current.GoodiesCategorized.Keys){
				this.itemGroupTextures.Add(itemGroupName, Resources.Load("Textures/UI/Units/" + itemGroupName) as Texture2D);
			}
			// Other
			this.mySkin = Resources.Load("GUI/mySkin") as GUISkin;
			this.boughtItemTex = Resources.Load("Textures/UI/BoughtItem") as Texture2D;
			this.notBoughtItemTex = Resources.Load("Textures/UI/NotBoughtItem") as Texture2D;
			this.shopIcon = Resources.Load("Textures/shopicon") as Texture2D;
			this.coinsTex = Resources.Load("Textures/UI/coins") as Texture2D;
		
			this.ready2purchase = false;
			
			var options = new Options();
					
			options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");

            // With a screen height of 800, the limits are 800 and -(800 + 512) = -1312, and the
            // list starts at offset.y 200 (a quarter of the height).
            this.offsetLimitYMax = Screen.height;
            this.offsetLimitYMin = -(offsetLimitYMax + 512.0f);
            offset = Vector3.up * Screen.height / 4.0f;
			
			OpenIAB.init(options);
		}
		
		/// <summary>
		/// Reached both from OnDestroy and from the Escape handling before a scene load. Removing a
		/// delegate that is no longer subscribed does nothing in C#, so running it twice is
		/// harmless.
		/// </summary>
		void Cleanup(){
            OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
            OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
            OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceded;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
            OpenIABEventManager.transactionRestoredEvent -= OnTransactionRestored;
            OpenIABEventManager.restoreSucceededEvent -= OnRestoreSucceeded;
            OpenIABEventManager.restoreFailedEvent -= OnRestoreFailed;

			Interaction.Current.ClickDown -= HandleClickDown;
			Interaction.Current.ClickUp -= HandleClickUp;
			Interaction.Current.ClickMove -= HandleClickMove;
		}

	    void OnDestroy(){
	        this.Cleanup();
	    }
	
		/// <summary>
		/// The expected payload is the device's unique identifier + "DOTF_" + SKU, the same string
		/// the buy buttons pass to purchaseProduct. A purchase made on another device, or with
		/// another SKU suffix, fails the check and only sets the status text.
		/// </summary>
		bool VerifyDeveloperPayload(string developerPayload, string productName)
		{
			string toBeEncrypted = SystemInfo.deviceUniqueIdentifier + "DOTF_" + productName;
			if(developerPayload == toBeEncrypted)
			{
				return true;
			}
			SetStatus("Payload error:");
			return false;
		}

		void SetStatus(string str)
		{
            Debug.Log(str);
			this.statusText = str;
		}
		
		// --------------------------------------------
		// Billing initialize events
		// --------------------------------------------
		void OnBillingSupported()
		{
            // Only after billing is confirmed does the query for all four SKUs run; its result
            // arrives in OnQueryInventorySucceeded or OnQueryInventoryFailed.
            this.SetStatus("Billing is supported");
            OpenIAB.queryInventory(new string[]{SKU_COINS_1000, SKU_COINS_2000, SKU_COINS_5000, SKU_REMOVE_ADS});
		}
		
		void OnBillingNotSupported(string error)
		{
			SetStatus("Billing not supported: " + error);
		}	
		// --------------------------------------------
		// Query inventory events
		// --------------------------------------------
		void OnQueryInventorySucceeded(OnePF.Inventory sInventory)
		{
		    // Keeps the inventory and reads each SKU's price from it; GetSkuDetails results are
		    // dereferenced without a null check.
		    this.inventory = sInventory;

            var skuD1 = inventory.GetSkuDetails(SKU_COINS_1000);
            this.coins_1000_priceText = skuD1.Price;

            var skuD2 = inventory.GetSkuDetails(SKU_COINS_2000);
            this.coins_2000_priceText = skuD2.Price;

            var skuD3 = inventory.GetSkuDetails(SKU_COINS_5000);
            this.coins_5000_priceText = skuD3.Price;

            var skuD4 = inventory.GetSkuDetails(SKU_REMOVE_ADS);
            this.remove_ads_priceText    = skuD4.Price;

			this.ready2purchase = true;

            // Any purchase of these SKUs that is still owned and passes the payload check is
            // consumed again here. The reward is granted later, by OnConsumePurchaseSucceeded, not
            // at this point.
            if( inventory.GetPurchase(SKU_COINS_1000) != null 
                && VerifyDeveloperPayload(inventory.GetPurchase(SKU_COINS_1000).DeveloperPayload, inventory.GetPurchase(SKU_COINS_1000).Sku))
			{
				OpenIAB.consumeProduct(inventory.GetPurchase(SKU_COINS_1000));
			}

            if( inventory.GetPurchase(SKU_COINS_2000) != null 
                && VerifyDeveloperPayload(inventory.GetPurchase(SKU_COINS_2000).DeveloperPayload, inventory.GetPurchase(SKU_COINS_2000).Sku))
            {
                OpenIAB.consumeProduct(inventory.GetPurchase(SKU_COINS_2000));
            }

            if( inventory.GetPurchase(SKU_COINS_5000) != null 
                && VerifyDeveloperPayload(inventory.GetPurchase(SKU_COINS_5000).DeveloperPayload, inventory.GetPurchase(SKU_COINS_5000).Sku))
            {
                OpenIAB.consumeProduct(inventory.GetPurchase(SKU_COINS_5000));
            }

            if( inventory.GetPurchase(SKU_REMOVE_ADS) != null 
                && VerifyDeveloperPayload(inventory.GetPurchase(SKU_REMOVE_ADS).DeveloperPayload, inventory.GetPurchase(SKU_REMOVE_ADS).Sku))
            {
                OpenIAB.consumeProduct(inventory.GetPurchase(SKU_REMOVE_ADS));
            }

		}

		void OnQueryInventoryFailed(string error)
		{
			SetStatus("Query inventory failed: " + error);
	    }
		
		// --------------------------------------------
		// Purchase, Consume events
		// --------------------------------------------
		void OnPurchaseSucceded(OnePF.Purchase purchase)
		{
			SetStatus("Purchase succeded");
			// A payload mismatch leaves the purchase unconsumed, so no reward is given, and the
			// pending state is still cleared so that the shop reappears.
			if(!VerifyDeveloperPayload(purchase.DeveloperPayload, purchase.Sku))
			{
				this._processingPayment = false;
				return;
			}
			
			OpenIAB.consumeProduct(purchase);

			this._processingPayment = false;
		}
		
		void OnPurchaseFailed(int errorCode, string error)
		{
			SetStatus("Purchase failed: " + error);
			this._processingPayment = false;
		}
	
		void OnConsumePurchaseSucceeded(OnePF.Purchase purchase)
		{
            // This is the only place where store purchases turn into rewards: the SKU picks 1000,
            // 2000 or 5000 coins, or RemoveAds(true).
            if (purchase.Sku == SKU_COINS_1000) {
                CurrencyManager.Current.AddCoins(1000);
            }
            if (purchase.Sku == SKU_COINS_2000) {
                CurrencyManager.Current.AddCoins(2000);
            }
            if (purchase.Sku == SKU_COINS_5000) {
                CurrencyManager.Current.AddCoins(5000);
            }
            if(purchase.Sku == SKU_REMOVE_ADS){
                CurrencyManager.Current.RemoveAds(true);
            }

			this._processingPayment = false;
		}
				
		void OnConsumePurchaseFailed(string error)
		{
			SetStatus("Consume Error:" + error);
			this._processingPayment = false;
		}
	
		// --------------------------------------------
		// Transaction restore process events
		// --------------------------------------------
		void OnTransactionRestored(string sku)
		{
		}
		
		void OnRestoreSucceeded()
		{
		}
		
		void OnRestoreFailed(string error)
		{
		}

		/// <summary>
		/// Escape unsubscribes all handlers first, so that no billing or pointer callback reaches
		/// this object during or after the scene change.
		/// </summary>
		void Update(){
			Interaction.Current.Check();

            if (Input.GetKeyDown(KeyCode.Escape)) {
                Cleanup();
                Application.LoadLevel("MainMenuScene");
            }
        }
		
		/// <summary>
		/// Rows are 48 px tall with a 10 px gap, so each row's y is offset.y + row * 58. Each
		/// upgrade takes one row, and each group adds one extra row after its items.
		/// </summary>
		void OnGUI(){
            int row = 0;
            float height = 48.0f;
            float space = 10.0f;
            float yPlus = 5.0f;
            GUI.skin = mySkin;
            // While a payment is pending, nothing else is drawn, so no second purchase or upgrade
            // can be started.
            if(_processingPayment)
            {
                GUI.Box(new Rect(10 , 40, Screen.width - 20, 60), "Processing payment...");
                return;
            }
			
            Rect coinLab = Tools.GetUIRect(75.0f, 6.0f, 20.0f, 10.0f);
			GUI.Label(coinLab, new GUIContent(CurrencyManager.Current.Coins.ToString(), coinsTex), mySkin.customStyles[11]);

			// The clicked upgrade is remembered and bought only after the drawing loops have
			// finished.
			Goody removeGoody = null;

            foreach(string itemGroupName in CurrencyManager.Current.GoodiesCategorized.Keys)
            {
                // The group icon is drawn at the group's first row, using the texture loaded in
                // Start under the same key.
                GUI.Label(new Rect(50f, offset.y + row * (height + space), 96f, 96f), this.itemGroupTextures[itemGroupName]);
                foreach(Goody goody in CurrencyManager.Current.GoodiesCategorized[itemGroupName])
                {
                    GUI.enabled = true;
                    Rect nameLab = new Rect(92f, offset.y + row * (height + space), 250f, height);
                    GUI.Label(nameLab, goody.Name, mySkin.customStyles[8]);
                    int i = 0;
                    // One filled box per level already bought, then empty boxes up to
                    // Prices.Length, spaced 51 px apart starting at x = 92 + 250 + 50 = 392. For
                    // example, Amount 2 with 4 prices draws filled boxes at 392 and 443 and empty
                    // ones at 494 and 545.
                    for( i = 0; i < goody.Amount; i++)
                    {
                        GUI.DrawTexture(new Rect(nameLab.x + nameLab.width + i*51 + 50, nameLab.y,48f, 36f), this.boughtItemTex);
                    }
                    for( ; i < goody.Prices.Length; i++)
                    {
                        GUI.DrawTexture(new Rect(nameLab.x + nameLab.width + i*51 + 50, nameLab.y,48f, 36f), this.notBoughtItemTex);
                    }
                    // A fully upgraded goody (Amount equal to Prices.Length) gets no button.
                    // Otherwise the next price is Prices[Amount], and the button, at x = 342 + 5 *
                    // 53 + 45 = 652, is disabled when the coins fall short of it.
                    if(goody.Amount != goody.Prices.Length)
                    {
                        if(goody.Prices[goody.Amount] > CurrencyManager.Current.Coins){
                            GUI.enabled = false;
                        }
                        
                        if(GUI.Button(new Rect(nameLab.x + nameLab.width + yPlus*53 + 45, nameLab.y, 120f, 48f), new GUIContent(goody.Prices[goody.Amount].ToString(), coinsTex), mySkin.customStyles[23])){
                            if(HedeSettings.Sound) audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                            removeGoody = goody; 
                        }
                    }
                    row++;
                    GUI.enabled = true;
                }
                row++;
            }

			GUI.enabled = true;
			
			// Buy is given the goody's FullName, not the display Name.
			if(removeGoody != null)
			{
			    CurrencyManager.Current.Buy(removeGoody.FullName);
				removeGoody = null; 
			}
			
            Rect coundet= Tools.GetUIRect(5.0f, 1.0f, 25.0f, 12.5f);
			GUI.Label(coundet, new GUIContent("SHOP", shopIcon), mySkin.customStyles[23]);
			
			// Screen.width / 5 is integer division before it becomes a float. At a width of 1000,
			// offset2 is 200, offset3 is 40 and sizeX is 160 px. Converted to percentages, these
			// are 20, 4 and 16, so the coin buttons sit at x = 4%, 24% and 44%, and Remove Ads
			// sits at 80%, each 16% wide.
			float offset2 = Screen.width / 5;
			float offset3 = offset2 / 5;
			float sizeX = 4 * offset3;

            
            sizeX = Tools.Pixel2Percentage(sizeX * Vector2.right).x;
            

			offset2 = Tools.Pixel2Percentage(offset2 * Vector2.right).x;
			offset3 = Tools.Pixel2Percentage(offset3 * Vector2.right).x;
            GUI.skin.label.fontSize = 15;
            if(GUI.Button(Tools.GetUIRect(0 * offset2 + offset3, 84.0f, sizeX, 15.0f), new GUIContent("Buy 1000 coins: " + this.coins_1000_priceText)))
            {
                if(HedeSettings.Sound) 
                {
					audio.PlayOneShot(SoundPlayer.Sounds["click"]);
				}
                // The pending flag is raised before the store call, and the payload string built
                // here must match VerifyDeveloperPayload's expected value for this SKU.
                _processingPayment = true;
				OpenIAB.purchaseProduct(SKU_COINS_1000, SystemInfo.deviceUniqueIdentifier + "DOTF_coins_1000");
            }

            
            if(GUI.Button(Tools.GetUIRect(1 * offset2 + offset3, 84.0f, sizeX, 15.0f), new GUIContent("Buy 2000 coins: " + this.coins_2000_priceText)))
            {
                if(HedeSettings.Sound) 
                {
					audio.PlayOneShot(SoundPlayer.Sounds["click"]);
				}
                _processingPayment = true;
                OpenIAB.purchaseProduct(SKU_COINS_2000, SystemInfo.deviceUniqueIdentifier + "DOTF_coins_2000");
            }
			
			if(GUI.Button(Tools.GetUIRect(2 * offset2 + offset3, 84.0f, sizeX, 15.0f), new GUIContent("Buy 5000 coins: " + this.coins_5000_priceText)))
			{
                if(HedeSettings.Sound) 
                {
					audio.PlayOneShot(SoundPlayer.Sounds["click"]);
				}
                _processingPayment = true;
                OpenIAB.purchaseProduct(SKU_COINS_5000, SystemInfo.deviceUniqueIdentifier + "DOTF_coins_5000");
			}

            // Once ads are removed, this button is no longer drawn.
            if(!CurrencyManager.Current.IsAdsRemoved)
            {
                if(GUI.Button(Tools.GetUIRect(4 * offset2, 84.0f, sizeX, 15.0f), new GUIContent("Remove Ads: " + this.remove_ads_priceText)))
                {
                    if(HedeSettings.Sound) 
                    {
                        audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                    }
                    _processingPayment = true;
                    OpenIAB.purchaseProduct(SKU_REMOVE_ADS, SystemInfo.deviceUniqueIdentifier + "DOTF_remove_ads");
                }

            }
            if (Input.GetKey(KeyCode.Escape)) {
                Cleanup();
                Application.LoadLevel("MainMenuScene");
            }
            // Shows the most recent SetStatus message, such as a billing, query, purchase or
            // payload error.
            if(!string.IsNullOrEmpty(statusText)){
                GUI.Label(Tools.GetUIRect(60.0f,16.0f,40.0f,20.0f),this.statusText);
            }
		}
     
	}//END of class
}
