/*
 * Tracks which in-game and server promotions are active, completed or expired, and rotates a
 * single value pack offer through a cycle of offers and cooldowns. Load creates the first gene and
 * conch packs when the player's progress allows, fills the pool of unlocked value packs, then
 * starts a coroutine. That coroutine queries Parse for live promotions. If the query fails, it
 * falls back to a JSON cache in ObscuredPrefs and retries the server every 120 seconds until it
 * succeeds. Active promotions sit in a list and a by-id dictionary that AddActivePromotion and
 * RemoveActivePromotion keep in step, while the completed and expired id lists stop an id from
 * being added again. Expiring or finishing VALUEPACK starts a two-day VALUEPACKCD cooldown, and
 * expiring that cooldown creates the next VALUEPACK. Update counts down three timers, and all
 * state round-trips through GetSaveGameData and LoadSaveGameData.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// One shared instance is reached through MonoSingleton, and it also serves as a save-data handler,
/// so its state is written and read as one JSON string.
/// </summary>
public class PromotionManager : MonoSingleton<PromotionManager>, ISaveGameDataHandler
{
    /// <summary>
    /// ObscuredPrefs key for the JSON list of CachedPromotion. It is rewritten after every
    /// successful server query and read only when the query fails.
    /// </summary>
    private const string CACHE_KEY = "CACHE_PROMO";

    /// <summary>
    /// Holds the same Promotion objects as activePromotionsList. Server promotions are keyed by
    /// their Parse ObjectId, and local ones by fixed ids such as VALUEPACK, VALUEPACKCD or
    /// PEARLOFFERPACK.
    /// </summary>
    private Dictionary<string, Promotion> activePromotionsByPromoId = new Dictionary<string, Promotion>();

    /// <summary>
    /// The first promotion registered for a product id wins, and later ones with the same product
    /// id are ignored. No code here removes entries, so a lookup can return a promotion that has
    /// since left the active collections.
    /// </summary>
    private Dictionary<string, Promotion> currentPromotionsByProductId = new Dictionary<string, Promotion>();

    private List<Promotion> activePromotionsList = new List<Promotion>();

    /// <summary>
    /// Ids in this list are refused by AddActivePromotion. CompletePromotion never adds VALUEPACK
    /// here, so the value pack slot can always be recreated.
    /// </summary>
    private List<string> completedPromotionsIdList = new List<string>();

    /// <summary>
    /// Ids here are also refused by AddActivePromotion. For the recurring ids VALUEPACK and
    /// VALUEPACKCD, the creating methods remove the id from this list before recreating the
    /// promotion.
    /// </summary>
    private List<string> expiredPromotionsIdList = new List<string>();

    /// <summary>
    /// Pool of unlocked value pack product ids for random draws. PopulateValuePackList can add 11
    /// distinct ids, which is why it stops once the count reaches 11.
    /// </summary>
    private List<string> valuePackPromotionList = new List<string>();

    /// <summary>
    /// Newly unlocked packs wait here in first-in, first-out order. CreateValuePackPromotion offers
    /// them before falling back to a random draw from the pool.
    /// </summary>
    private Queue<string> valuePackUnlockedQueue = new Queue<string>();

    /// <summary>
    /// The product id offered most recently. The random draw re-rolls when it lands on this id, so
    /// the same pack is not offered twice in a row.
    /// </summary>
    private string lastValuePack;

    /// <summary>
    /// Seconds left, decremented in Update while isUpdatingValuePack is set. The value is saved and
    /// restored, and a positive restored value restarts the countdown.
    /// </summary>
    private float valuePackTimeRemaining;

    private float firstConchValuePackTimeRemaining;

    private float firstGeneValuePackTimeRemaining;

    private bool isPromotionLoaded;

    /// <summary>
    /// Set only after a server query returns a result. It stops the CheckLoadFromServer retry loop
    /// and decides whether LoadPromotionsAsync reads the cache.
    /// </summary>
    private bool isPromotionLoadedFromServer;

    /// <summary>
    /// SetValuePackTimeRemaining and LoadSaveGameData set these flags from their timers, and Update
    /// clears each one when its timer runs out.
    /// </summary>
    public bool isUpdatingValuePack;

    public bool isUpdatingFirstConchPack;

    public bool isUpdatingFirstGenePack;
        
    public string LastValuePack
    {
        get { return this.lastValuePack; }
    }

    public float ValuePackTimeRemaining
    {
        get { return this.valuePackTimeRemaining; }
    }

    public float FirstConchValuePackTimeRemaining
    {
        get { return this.firstConchValuePackTimeRemaining; }
    }

    public float FirstGeneValuePackTimeRemaining
    {
        get { return this.firstGeneValuePackTimeRemaining; }
    }

    public bool IsPromotionLoaded
    {
        get { return this.isPromotionLoaded; }
    }

    protected override void init()
    {
        base.init();
        SaveGameSystem.Instance.RegisterSaveGameData("Promotions", this);
    }

    /// <summary>
    /// For each of the three timers, the zero check runs before this frame's subtraction. Example:
    /// with 0.01 seconds left and a frame delta of 0.016, this frame leaves -0.006, and the next
    /// frame clears the flag and expires the pack. Only a promotion that has an expireDate is
    /// expired. The first packs keep expireDate null, so their timer ending leaves them active.
    /// </summary>
    private void Update()
    {
        if (this.isUpdatingValuePack)
        {
            if (this.valuePackTimeRemaining <= 0)
            {
                this.isUpdatingValuePack = false;
                Promotion valuePackPromo = GetPromotionByPromotionId("VALUEPACK");
                if (valuePackPromo != null && valuePackPromo.expireDate.HasValue)
                {
                    ExpirePromotion(valuePackPromo);
                }
            }

            this.valuePackTimeRemaining -= Time.deltaTime;
        }

        if (this.isUpdatingFirstConchPack)
        {
            if (this.firstConchValuePackTimeRemaining <= 0)
            {
                this.isUpdatingFirstConchPack = false;
                Promotion dailyMoneyPack = GetPromotionByPromotionId("VALUEPACKCONCH1");
                if (dailyMoneyPack != null && dailyMoneyPack.expireDate.HasValue)
                {
                    ExpirePromotion(dailyMoneyPack);
                }
            }

            this.firstConchValuePackTimeRemaining -= Time.deltaTime;
        }

        if (this.isUpdatingFirstGenePack)
        {
            if (this.firstGeneValuePackTimeRemaining <= 0)
            {
                this.isUpdatingFirstGenePack = false;
                Promotion dailyMoneyPack = GetPromotionByPromotionId("VALUEPACKGENE1");
                if (dailyMoneyPack != null && dailyMoneyPack.expireDate.HasValue)
                {
                    ExpirePromotion(dailyMoneyPack);
                }
            }

            this.firstGeneValuePackTimeRemaining -= Time.deltaTime;
        }
    }

    #region Promotion Logic
    /// <summary>
    /// Loads all valid promotions from server and cache them locally.
    /// </summary>
    public void Load()
    {
        if (MonoSingleton<TutorialManager>.Instance.HasEnteredSkillTree)
        {
            CreateFirstValueGenePackPromotion();
        }

        // Level 3 is the same threshold PopulateValuePackList uses to add conchpack1 to the pool.
        if (MonoSingleton<CoopManager>.Instance.PlayerLevel >= 3)
        {
            CreateFirstValueConchPackPromotion();
        }

        PopulateValuePackList();
        // Until the golden ray pack is in the pool, the handler waits for a boss exit to retry the
        // unlock. AddGoldenRayValuePack unsubscribes itself once the pack is added.
        if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.goldenraypack"))
        {
            MonoSingleton<GameManager>.Instance.OnLeaveBoss += AddGoldenRayValuePack;
        }

        StartCoroutine(LoadPromotionsAsync());
    }

    /// <summary>
    /// Get new promotions from server first, falling back to the promotions cached on the device.
    /// </summary>
    public IEnumerator LoadPromotionsAsync()
    {
        yield return StartCoroutine(LoadPromotionsFromServerAsync());
        
        if (!this.isPromotionLoadedFromServer)
        {
            // Load all cached promotions
            if (ObscuredPrefs.HasKey(CACHE_KEY))
            {
                string cachedPromotionsJson = ObscuredPrefs.GetString(CACHE_KEY);
                List<CachedPromotion> cachedPromotions = JsonConvert.DeserializeObject<List<CachedPromotion>>(cachedPromotionsJson);
                // A cached entry counts as live only while its endDate is after now. Now is server
                // time when it is synced, and the device's UTC clock otherwise.
                DateTime nowUtc = DateTime.UtcNow;
                if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
                {
                    nowUtc = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                }

                for (int i = 0; i < cachedPromotions.Count; i++)
                {
                    CachedPromotion cachedPromotion = cachedPromotions[i];
                    if (cachedPromotion.endDate.CompareTo(nowUtc) > 0)
                    {
                        string promotionId = cachedPromotion.id;
                        Promotion promotion;
                        // An existing object is reused so that progress restored from the save,
                        // such as completedCount and expireDate, carries over. If the id is
                        // completed or expired, AddActivePromotion leaves the new object out of
                        // the active collections, but it is still registered by product id below.
                        if (!this.activePromotionsByPromoId.ContainsKey(promotionId))
                        {
                            promotion = new Promotion();
                            promotion.id = promotionId;
                            promotion.productId = cachedPromotion.productId;
                            AddActivePromotion(promotion);
                        }
                        else
                        {
                            promotion = this.activePromotionsByPromoId[promotionId];
                        }

                        promotion.endDate = cachedPromotion.endDate;
                        promotion.isOnline = true;
                        promotion.maxCompleteCount = cachedPromotion.maxCompleteCount;

                        // Completion is tracked by id across sessions, so the status is applied
                        // again to each rebuilt object.
                        if (this.completedPromotionsIdList.Contains(promotion.id))
                        {
                            promotion.status = Promotion.Status.Completed;
                        }

                        AddCurrentPromotionByProductId(promotion);
                    }
                }
            }

            // Started only on the fallback path. It keeps retrying until a server result arrives.
            StartCoroutine(CheckLoadFromServer());
        }

        this.isPromotionLoaded = true;
    }

    /// <summary>
    /// Load and cached all new promotions from server.
    /// </summary>
    private IEnumerator LoadPromotionsFromServerAsync()
    {
        // Load all active promotions from Parse database
        if (NetworkUtils.IsConnectionReachable())
        {
            ParseQuery<ParseObject> promoQuery = new ParseQuery<ParseObject>("Promotions");
            // A promotion matches only if it is flagged active, server time lies between startDate
            // and endDate inclusive, and minVersion is at most this build's version code.
            Task<IEnumerable<ParseObject>> promoTask = promoQuery.WhereEqualTo("isActive", true)
                                                                 .WhereLessThanOrEqualTo("startDate", MonoSingleton<TimeManager>.Instance.ServerUtcTime)
                                                                 .WhereGreaterThanOrEqualTo("endDate", MonoSingleton<TimeManager>.Instance.ServerUtcTime)
                                                                 .WhereLessThanOrEqualTo("minVersion", MonoSingleton<GameVersion>.Instance.GetVersionCode()).FindAsync();

            Timeout promoTimeout = TimeoutHelper.CreateTimeout(10f);

            // Polls once per frame, yielding null, until the task completes or the timeout reports
            // HasReached. The coroutine never blocks the main thread.
            while (!promoTask.IsCompleted && !promoTimeout.HasReached)
            {
                yield return null;
            }

            if (promoTask.IsFaulted || promoTask.IsCanceled || promoTimeout.HasReached)
            {
                if (promoTask.IsFaulted)
                {
                    // Only the first inner exception's message is logged.
                    Debug.LogWarningFormat("GetPromotionsCoroutine Error {0}", promoTask.Exception.InnerExceptions[0].Message);
                }
            }
            else if (promoTask.Result != null)
            {
                List<ParseObject> promoResults = new List<ParseObject>(promoTask.Result);

                // Check if promotion is also available/updated offline
                List<CachedPromotion> cachedPromotions = new List<CachedPromotion>(promoResults.Count);
                ProductCatalog catalog = new ProductCatalog();
                List<ServerPromotion> serverSideIAPPromotions = new List<ServerPromotion>();
                for (int i = 0; i < promoResults.Count; i++)
                {
                    ParseObject data = promoResults[i];
                    string promotionId = data.ObjectId;
                    Promotion promotion;
                    if (!this.activePromotionsByPromoId.ContainsKey(promotionId))
                    {
                        promotion = new Promotion();
                        promotion.id = promotionId;
                        // A missing productId becomes the empty string, which is still used as a
                        // key in currentPromotionsByProductId.
                        if (!data.TryGetValue<string>("productId", out promotion.productId))
                        {
                            promotion.productId = string.Empty;
                        }

                        AddActivePromotion(promotion);
                    }
                    else
                    {
                        promotion = this.activePromotionsByPromoId[promotionId];
                    }

                    promotion.endDate = data.Get<DateTime>("endDate");
                    promotion.isOnline = true;
                    promotion.maxCompleteCount = data.Get<int>("maxCompleteCount");

                    if (this.completedPromotionsIdList.Contains(promotion.id))
                    {
                        promotion.status = Promotion.Status.Completed;
                    }

                    AddCurrentPromotionByProductId(promotion);

                    // Every returned promotion is cached, including completed ones. This lets a
                    // later offline start rebuild the same set.
                    var cachedPromo = new CachedPromotion(promotion);
                    cachedPromotions.Add(cachedPromo);

                    // If it's server iap then add product to catalog
                    bool isServerSideIAP;
                    // isServerIAP is optional on the record and is treated as false when absent.
                    if (!data.TryGetValue<bool>("isServerIAP", out isServerSideIAP))
                    {
                        isServerSideIAP = false;
                    }

                    if (isServerSideIAP)
                    {
                        var product = new ProductCatalogItem();
                        product.id = promotion.productId;
                        product.type = data.Get<bool>("isConsumable") ? ProductType.Consumable : ProductType.NonConsumable;
                        catalog.Add(product);

                        // Add server side iap item to cache
                        var promo = new ServerPromotion();
                        // itemData is a JSON string holding the reward amounts. After
                        // deserializing, productId and type are overwritten so they match the
                        // catalog entry built above.
                        string serverPromoItemData = data.Get<string>("itemData");
                        promo = JsonConvert.DeserializeObject<ServerPromotion>(serverPromoItemData);
                        promo.productId = product.id;
                        promo.type = product.type;
                        serverSideIAPPromotions.Add(promo);
                    }
                }

                // The catalog file is written only when at least one server-side IAP came back.
                // StreamWriter replaces any earlier file at this path. Shop items are created
                // after the file is written.
                if (catalog.allProducts.Count > 0)
                {
                    string jsonCatalog = ProductCatalog.Serialize(catalog);
                    using (StreamWriter fileWriter = new StreamWriter(Application.temporaryCachePath + "/IAPProductCatalog.json"))
                    {
                        fileWriter.WriteLine(jsonCatalog);
                    }

                    foreach (var serverPromo in serverSideIAPPromotions)
                    {
                        MonoSingleton<ShopManager>.Instance.CreateServerSideIAPShopItem(serverPromo);
                    }
                }

                // Set even when the query returned zero rows. In that case the cache below is
                // overwritten with an empty list.
                this.isPromotionLoadedFromServer = true;

                // Save all cached promotions to local
                string json = JsonConvert.SerializeObject(cachedPromotions);
                ObscuredPrefs.SetString(CACHE_KEY, json);
            }
        }

        yield break;
    }

    /// <summary>
    /// Check every 2 minutes if data has arrived from server
    /// </summary>
    private IEnumerator CheckLoadFromServer()
    {
        while (!this.isPromotionLoadedFromServer)
        {
            yield return new WaitForSeconds(120f);
            yield return StartCoroutine(LoadPromotionsFromServerAsync());
        }
    }

    /// <summary>
    /// Returns null for ids that are unknown, completed or expired, because those are removed from
    /// or never enter the dictionary.
    /// </summary>
    public Promotion GetPromotionByPromotionId(string promotionId)
    {
        if (this.activePromotionsByPromoId.ContainsKey(promotionId))
        {
            return this.activePromotionsByPromoId[promotionId];
        }

        return null;
    }

    /// <summary>
    /// Because the product-id map is never pruned, this can return a promotion that has already
    /// expired or completed.
    /// </summary>
    public Promotion GetPromotionByProductId(string productId)
    {
        if (this.currentPromotionsByProductId.ContainsKey(productId))
        {
            return this.currentPromotionsByProductId[productId];
        }

        return null;
    }

    public bool IsPromotionCompletedOrExpired(string promotionId)
    {
        if (this.expiredPromotionsIdList.Contains(promotionId) || this.completedPromotionsIdList.Contains(promotionId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The deadline is expireDate when set, otherwise endDate. With server time synced, a passed
    /// deadline also expires the promotion, with all of ExpirePromotion's follow-on effects. With
    /// only the device clock, it just returns false and leaves the promotion in place for a later
    /// check. A deadline of DateTime.MaxValue never passes.
    /// </summary>
    public bool IsPromotionActive(string promotionId)
    {
        if (this.activePromotionsByPromoId.ContainsKey(promotionId))
        {
            DateTime expireDate;
            if (this.activePromotionsByPromoId[promotionId].expireDate.HasValue)
            {
                expireDate = this.activePromotionsByPromoId[promotionId].expireDate.Value;
            }
            else
            {
                expireDate = this.activePromotionsByPromoId[promotionId].endDate;
            }

            if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                if (expireDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
                {
                    ExpirePromotion(this.activePromotionsByPromoId[promotionId]);
                    return false;
                }
            }
            else if (expireDate.CompareTo(DateTime.UtcNow) < 0)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Seconds until the deadline, measured against ServerUtcTime whether or not it is synced.
    /// Example: an expireDate two days ahead gives 172800. A DateTime.MaxValue deadline gives a
    /// very large finite number. Returns 0 for any promotion that is not active.
    /// </summary>
    public float GetPromotionRemainingTime(string promotionId)
    {
        if (IsPromotionActive(promotionId))
        {
            Promotion promo = this.activePromotionsByPromoId[promotionId];
            DateTime expireDate;
            if (promo.expireDate.HasValue)
            {
                expireDate = promo.expireDate.Value;
            }
            else
            {
                expireDate = promo.endDate;
            }

            return Convert.ToSingle(expireDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds);
        }

        return 0;
    }

    private void AddCurrentPromotionByProductId(Promotion promo)
    {
        if (!this.currentPromotionsByProductId.ContainsKey(promo.productId))
        {
            this.currentPromotionsByProductId.Add(promo.productId, promo);
        }
    }

    /// <summary>
    /// The new id must not already be active, completed or expired. Otherwise the call does nothing
    /// and reports nothing.
    /// </summary>
    private void AddActivePromotion(Promotion promo)
    {
        if (!this.activePromotionsList.Contains(promo) && !this.activePromotionsByPromoId.ContainsKey(promo.id) && !IsPromotionCompletedOrExpired(promo.id))
        {
            this.activePromotionsList.Add(promo);
            if (!this.activePromotionsByPromoId.ContainsKey(promo.id))
            {
                this.activePromotionsByPromoId.Add(promo.id, promo);
            }
        }
    }

    /// <summary>
    /// Only the active list and the dictionary are touched. The product-id entry stays.
    /// </summary>
    private void RemoveActivePromotion(Promotion promo)
    {
        if (this.activePromotionsList.Contains(promo) && this.activePromotionsByPromoId.ContainsKey(promo.id))
        {
            if (this.activePromotionsList.Contains(promo))
            {
                this.activePromotionsList.Remove(promo);
            }

            if (this.activePromotionsByPromoId.ContainsKey(promo.id))
            {
                this.activePromotionsByPromoId.Remove(promo.id);
            }
        }
    }

    /// <summary>
    /// The id must currently be active, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void CompletePromotion(string promotionId)
    {
        CompletePromotion(this.activePromotionsByPromoId[promotionId]);
    }

    /// <summary>
    /// Each call raises completedCount by one, up to maxCompleteCount. Finishing requires reaching
    /// the max while the id is active or expired. Example: gempack has a max of 5, so the first
    /// four calls only count and the fifth finishes it. A max of 0 finishes on the first call
    /// without counting. Finishing removes the id from both the active and expired lists.
    /// </summary>
    public void CompletePromotion(Promotion promo)
    {
        if (promo.completedCount < promo.maxCompleteCount)
        {
            promo.completedCount++;
        }

        if (promo.completedCount >= promo.maxCompleteCount &&
            (this.activePromotionsByPromoId.ContainsKey(promo.id) || this.expiredPromotionsIdList.Contains(promo.id)))
        {
            // VALUEPACK is never marked completed, so a new value pack can replace it after the
            // cooldown.
            if (promo.id != "VALUEPACK")
            {
                promo.status = Promotion.Status.Completed;
                this.completedPromotionsIdList.Add(promo.id);
            }

            // Additional checks for value packs, only two value slides for [1]value pack + conch + gene, [2]value pack + gene or [3]value pack + conch
            if (promo.id == "VALUEPACK" || 
                (promo.id == "VALUEPACKGENE1" && IsPromotionCompletedOrExpired("VALUEPACKCONCH1")) ||
                (promo.id == "VALUEPACKCONCH1" && IsPromotionCompletedOrExpired("VALUEPACKGENE1")))
            {
                // Between them, the two first packs use one offer cycle, so the cooldown starts
                // only when the second of them is done. VALUEPACK starts it on its own.
                CreateValuePackCooldown();
            }

            RemoveActivePromotion(promo);
            RemoveExpiredPromotion(promo);
        }
    }

    public void ExpirePromotion(string promotionId)
    {
        if (this.activePromotionsByPromoId.ContainsKey(promotionId))
        {
            ExpirePromotion(this.activePromotionsByPromoId[promotionId]);
        }
    }

    /// <summary>
    /// The id is appended without a duplicate check. RemoveExpiredPromotion removes one occurrence
    /// per call.
    /// </summary>
    public void ExpirePromotion(Promotion promo)
    {
        promo.status = Promotion.Status.Expired;
        this.expiredPromotionsIdList.Add(promo.id);
        RemoveActivePromotion(promo);

        // Create value pack promotion if done with cooldown
        if (promo.id == "VALUEPACKCD")
        {
            CreateValuePackPromotion();
        }
        else
        {
            // Additional checks for value packs, only two value slides for [1]value pack+conch+gene, [2]value pack+gene or [3]value pack+conch
            if (promo.id == "VALUEPACK" ||
                (promo.id == "VALUEPACKGENE1" && IsPromotionCompletedOrExpired("VALUEPACKCONCH1")) ||
                (promo.id == "VALUEPACKCONCH1" && IsPromotionCompletedOrExpired("VALUEPACKGENE1")))
            {
                CreateValuePackCooldown();
            }
        }
    }

    public void RemoveExpiredPromotion(Promotion promo)
    {
        if (this.expiredPromotionsIdList.Contains(promo.id))
        {
            this.expiredPromotionsIdList.Remove(promo.id);
        }
    }

    public void RemoveExpiredPromotion(string promoId)
    {
        if (this.expiredPromotionsIdList.Contains(promoId))
        {
            this.expiredPromotionsIdList.Remove(promoId);
        }
    }

    /// <summary>
    /// Created at most once because of the completed and expired check. It has no deadline until
    /// SetPearlOfferPackPromotionExpireDate gives it 72 hours. Unlike the value packs, it is also
    /// registered by product id.
    /// </summary>
    public void CreateFirstPearlOfferPackPromotion()
    {
        if (!IsPromotionCompletedOrExpired("PEARLOFFERPACK") && !this.activePromotionsByPromoId.ContainsKey("PEARLOFFERPACK"))
        {
            Promotion promo = new Promotion();
            promo.id = "PEARLOFFERPACK";
            promo.productId = "com.evmevan.crabwar.bundle.pearlvaluepack";

            // Dummy date to make this promo never expire
            promo.endDate = DateTime.MaxValue;
            promo.expireDate = null;
            AddActivePromotion(promo);
            AddCurrentPromotionByProductId(promo);
        }
    }

    /// <summary>
    /// Setting lastValuePack keeps the next random draw from offering the conch pack again. The
    /// promotion is not registered by product id. PopulateValuePackList runs immediately so the
    /// pool reflects the unlock.
    /// </summary>
    public void CreateFirstValueConchPackPromotion()
    {
        if (!IsPromotionCompletedOrExpired("VALUEPACKCONCH1") && !this.activePromotionsByPromoId.ContainsKey("VALUEPACKCONCH1"))
        {
            Promotion promo = new Promotion();
            promo.id = "VALUEPACKCONCH1";
            promo.productId = "com.evmevan.crabwar.bundle.conchpack1";
            this.lastValuePack = "com.evmevan.crabwar.bundle.conchpack1";

            // Dummy date to make this promo never expire
            promo.endDate = DateTime.MaxValue;
            promo.expireDate = null;
            AddActivePromotion(promo);

            // Populate Immediately
            PopulateValuePackList();
            MonoSingleton<GameManager>.Instance.CheckFirstConchValuePackOfferButton();
        }
    }

    /// <summary>
    /// Same pattern as the conch pack, gated in Load by having entered the skill tree.
    /// </summary>
    public void CreateFirstValueGenePackPromotion()
    {
        if (!IsPromotionCompletedOrExpired("VALUEPACKGENE1") && !this.activePromotionsByPromoId.ContainsKey("VALUEPACKGENE1"))
        {
            Promotion promo = new Promotion();
            promo.id = "VALUEPACKGENE1";
            promo.productId = "com.evmevan.crabwar.bundle.genepack1";
            this.lastValuePack = "com.evmevan.crabwar.bundle.genepack1";

            // Dummy date to make this promo never expire
            promo.endDate = DateTime.MaxValue;
            promo.expireDate = null;
            AddActivePromotion(promo);

            // Populate Immediately
            PopulateValuePackList();
            MonoSingleton<GameManager>.Instance.CheckFirstGeneValuePackOfferButton();
        }
    }

    /// <summary>
    /// Removing VALUEPACK from the expired list first lets AddActivePromotion accept it. A new pack
    /// needs either a queued unlock or more than two pool entries, since the random draw excludes
    /// up to three ids.
    /// </summary>
    public void CreateValuePackPromotion()
    {
        if (IsPromotionCompletedOrExpired("VALUEPACK"))
        {
            RemoveExpiredPromotion("VALUEPACK");
        }

        if (!this.activePromotionsByPromoId.ContainsKey("VALUEPACK"))
        {
            if (this.valuePackPromotionList.Count > 2 || this.valuePackUnlockedQueue.Count > 0)
            {
                Promotion promo = new Promotion();
                promo.id = "VALUEPACK";

                string newRandomValuePack;
                if (this.valuePackUnlockedQueue.Count > 0)
                {
                    newRandomValuePack = this.valuePackUnlockedQueue.Dequeue();
                }
                else
                {
                    // Re-rolls whenever the draw is the last offered pack, beginnerpack or
                    // goldenraypack, which are offered only through the queue. Example: with a
                    // pool of genepack1, conchpack1 and goldenraypack and a last pack of
                    // genepack1, only conchpack1 passes, a one-in-three chance per draw. After 21
                    // re-rolls without a pass it gives up.
                    int randomPackIndex = UnityEngine.Random.Range(0, this.valuePackPromotionList.Count);
                    newRandomValuePack = this.valuePackPromotionList[randomPackIndex];
                    int iterationLimit = 0;
                    while (newRandomValuePack == this.lastValuePack || newRandomValuePack == "com.evmevan.crabwar.bundle.beginnerpack" || newRandomValuePack == "com.evmevan.crabwar.bundle.goldenraypack")
                    {
                        randomPackIndex = UnityEngine.Random.Range(0, this.valuePackPromotionList.Count);
                        newRandomValuePack = this.valuePackPromotionList[randomPackIndex];
                        iterationLimit++;
                        if (iterationLimit > 20)
                        {
                            newRandomValuePack = null;
                            break;
                        }
                    }
                }

                if (newRandomValuePack == null)
                {
                    // Giving up starts a cooldown instead, so another draw happens when that
                    // cooldown expires.
                    CreateValuePackCooldown();
                    return;
                }

                this.lastValuePack = newRandomValuePack;
                promo.productId = newRandomValuePack;

                // Never expire value pack promotion, instead it will be refreshed and replaced
                promo.endDate = DateTime.MaxValue;
                promo.expireDate = null;

                promo.completedCount = 0;
                // gempack can be bought five times within one offer, and every other pack only
                // once.
                if (promo.productId == "com.evmevan.crabwar.bundle.gempack")
                {
                    promo.maxCompleteCount = 5;
                }
                else
                {
                    promo.maxCompleteCount = 1;
                }

                AddActivePromotion(promo);
                MonoSingleton<GameManager>.Instance.CheckValuePackOfferButton();
            }
        }
    }

    /// <summary>
    /// The deadline is two days after server time, and endDate is DateTime.MaxValue so only
    /// expireDate matters. No Update timer tracks it. It expires through the deadline checks in
    /// IsPromotionActive and GetSaveGameData, or through RefreshValuePackPromotion.
    /// </summary>
    private void CreateValuePackCooldown()
    {
        if (IsPromotionCompletedOrExpired("VALUEPACKCD"))
        {
            RemoveExpiredPromotion("VALUEPACKCD");
        }

        if (!this.activePromotionsByPromoId.ContainsKey("VALUEPACKCD"))
        {
            Promotion promo = new Promotion();
            promo.id = "VALUEPACKCD";
            promo.productId = string.Empty;
            promo.endDate = DateTime.MaxValue;
            promo.expireDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddDays(2);
            AddActivePromotion(promo);
        }
    }

    /// <summary>
    /// Set value pack timer, which will trigger promotion cooldown
    /// </summary>
    public void SetValuePackTimeRemaining(float num, bool isConch = false, bool isGene = false)
    {
        if (isConch)
        {
            this.firstConchValuePackTimeRemaining = num;
            if (num > 0f)
            {
                isUpdatingFirstConchPack = true;
            }
            else
            {
                isUpdatingFirstConchPack = false;
            }
        }
        else if (isGene)
        {
            this.firstGeneValuePackTimeRemaining = num;
            if (num > 0f)
            {
                isUpdatingFirstGenePack = true;
            }
            else
            {
                isUpdatingFirstGenePack = false;
            }
        }
        else
        {
            this.valuePackTimeRemaining = num;
            if (num > 0f)
            {
                isUpdatingValuePack = true;
            }
            else
            {
                isUpdatingValuePack = false;
            }
        }
    }

    /// <summary>
    /// If either first pack is active, both are expired, which ignores one that is already
    /// inactive, and their buttons are refreshed. Otherwise VALUEPACK is expired. Either path can
    /// start a cooldown.
    /// </summary>
    public void RefreshValuePackPromotion()
    {
        if (this.activePromotionsByPromoId.ContainsKey("VALUEPACKCONCH1") || this.activePromotionsByPromoId.ContainsKey("VALUEPACKGENE1"))
        {
            ExpirePromotion("VALUEPACKCONCH1");
            ExpirePromotion("VALUEPACKGENE1");
            MonoSingleton<GameManager>.Instance.CheckFirstGeneValuePackOfferButton();
            MonoSingleton<GameManager>.Instance.CheckFirstConchValuePackOfferButton();
        }
        else
        {
            ExpirePromotion("VALUEPACK");
        }

        // One second later, with time scale ignored, the cooldown is expired, which itself creates
        // VALUEPACK. The check below prevents creating it twice.
        DG.Tweening.DOVirtual.DelayedCall(1.0f, () =>
        {
            ExpirePromotion("VALUEPACKCD");
            if (!this.activePromotionsByPromoId.ContainsKey("VALUEPACK"))
            {
                CreateValuePackPromotion();
            }
        }, true);
    }

    /// <summary>
    /// Only the first deadline sticks, and later calls leave an existing expireDate unchanged.
    /// </summary>
    public void SetPromotionExpireDate(Promotion promo, DateTime expireDate)
    {
        if (!promo.expireDate.HasValue)
        {
            promo.expireDate = expireDate;
        }
    }

    /// <summary>
    /// PEARLOFFERPACK must be active, because a null lookup result would throw when its expireDate
    /// is read.
    /// </summary>
    public void SetPearlOfferPackPromotionExpireDate()
    {
        Promotion promo = GetPromotionByPromotionId("PEARLOFFERPACK");
        if (!promo.expireDate.HasValue)
        {
            SetPromotionExpireDate(promo, MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddHours(72));
        }
    }

    /// <summary>
    /// The product-id map keeps finished promotions, so the promotion must also still be in the
    /// active list.
    /// </summary>
    public bool GetIsEvmevanPackPromoActive()
    {
        Promotion promo = GetPromotionByProductId("com.evmevan.crabwar.bundle.evmevancrab");
        if (promo == null)
        {
            return false;
        }

        if (this.activePromotionsList.Contains(promo))
        {
            return true;
        }

        return false;
    }

    public bool GetIsVIPPackPromoActive()
    {
        Promotion promo = GetPromotionByProductId("com.evmevan.crabwar.subscription.vip");
        if (promo == null)
        {
            return false;
        }

        if (this.activePromotionsList.Contains(promo))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// All-time highest distance gates the unlocks: 400 for goldenraypack, 550 for beginnerpack,
    /// 2000 for the second gene and conch packs, 7000 for the third ones and 12000 for
    /// legendarypack. Any prestige unlocks burrowpack and gempack. genepack1 and conchpack1 join
    /// the pool without being queued, while each later unlock is also queued so it is offered next.
    /// </summary>
    public void PopulateValuePackList()
    {
        if (this.valuePackPromotionList.Count >= 11)
        {
            return;
        }

        if (MonoSingleton<TutorialManager>.Instance.HasEnteredSkillTree && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.genepack1"))
        {
            this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.genepack1");
        }

        if (MonoSingleton<CoopManager>.Instance.PlayerLevel >= 3 && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.conchpack1"))
        {
            this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.conchpack1");
        }

        double highestReached = MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached);
        if (highestReached >= 400 && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.goldenraypack"))
        {
            // Unsubscribes first, so the boss-exit handler does not stay attached after this
            // unlock.
            MonoSingleton<GameManager>.Instance.OnLeaveBoss -= AddGoldenRayValuePack;
            AddGoldenRayValuePack();
        }

        if (highestReached >= 550 && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.beginnerpack"))
        {
            this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.beginnerpack");
            if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.beginnerpack"))
            {
                this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.beginnerpack");
            }
            // Only the golden ray and beginner unlocks try to create a value pack at once, and the
            // attempt is a no-op while VALUEPACK is active.
            CreateValuePackPromotion();
        }

        if (highestReached >= 2000)
        {
            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.genepack2"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.genepack2");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.genepack2"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.genepack2");
                }
            }

            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.conchpack2"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.conchpack2");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.conchpack2"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.conchpack2");
                }
            }
        }

        if (highestReached >= 7000)
        {
            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.genepack3"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.genepack3");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.genepack3"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.genepack3");
                }
            }

            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.conchpack3"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.conchpack3");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.conchpack3"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.conchpack3");
                }
            }
        }

        if (highestReached >= 12000 && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.legendarypack"))
        {
            this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.legendarypack");
            if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.legendarypack"))
            {
                this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.legendarypack");
            }
        }

        if (PlayerSystem.Instance.PrestigeCount > 0)
        {
            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.burrowpack"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.burrowpack");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.burrowpack"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.burrowpack");
                }
            }

            if (!this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.gempack"))
            {
                this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.gempack");
                if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.gempack"))
                {
                    this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.gempack");
                }
            }
        }
    }

    /// <summary>
    /// Called on boss exit and from PopulateValuePackList. The threshold here is 250, lower than
    /// PopulateValuePackList's 400, so leaving a boss can unlock the pack earlier.
    /// </summary>
    private void AddGoldenRayValuePack()
    {
        double highestReached = MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached);
        if (highestReached >= 250 && !this.valuePackPromotionList.Contains("com.evmevan.crabwar.bundle.goldenraypack"))
        {
            MonoSingleton<GameManager>.Instance.OnLeaveBoss -= AddGoldenRayValuePack;
            this.valuePackPromotionList.Add("com.evmevan.crabwar.bundle.goldenraypack");
            if (!this.valuePackUnlockedQueue.Contains("com.evmevan.crabwar.bundle.goldenraypack"))
            {
                this.valuePackUnlockedQueue.Enqueue("com.evmevan.crabwar.bundle.goldenraypack");
            }
            CreateValuePackPromotion();
        }
    }
    #endregion

    #region ISaveGameDataHandler Implementation
    /// <summary>
    /// Past-deadline promotions are gathered first and expired afterwards, because ExpirePromotion
    /// removes them from activePromotionsList and would disturb the index loop. Saving can
    /// therefore start a cooldown or create a value pack.
    /// </summary>
    public string GetSaveGameData()
    {
        PromotionManagerSaveData saveData = new PromotionManagerSaveData();

        List<Promotion> expiredPromotionList = null;
        for (int i = 0; i < this.activePromotionsList.Count; i++)
        {
            DateTime expireDate;
            if (this.activePromotionsList[i].expireDate.HasValue)
            {
                expireDate = this.activePromotionsList[i].expireDate.Value;
            }
            else
            {
                expireDate = this.activePromotionsList[i].endDate;
            }

            if (expireDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
            {
                if (expiredPromotionList == null)
                {
                    expiredPromotionList = new List<Promotion>();
                }

                expiredPromotionList.Add(this.activePromotionsList[i]);
            }
        }

        if (expiredPromotionList != null)
        {
            for (int i = 0; i < expiredPromotionList.Count; i++)
            {
                ExpirePromotion(expiredPromotionList[i]);
            }
        }

        // Only save those that have a set expire date, are offline or have been completed before
        saveData.activePromotions = new List<Promotion>();
        for (int i = 0; i < this.activePromotionsList.Count; i++)
        {
            // Online promotions with no progress and no personal deadline are left out, because
            // the server or cache rebuilds them on the next Load.
            if (this.activePromotionsList[i].expireDate.HasValue || !this.activePromotionsList[i].isOnline || this.activePromotionsList[i].completedCount > 0)
            {
                saveData.activePromotions.Add(this.activePromotionsList[i]);
            }
        }

        // Each list is copied, so later changes to the manager do not alter the object being
        // serialized.
        saveData.completedPromotions = new List<string>(this.completedPromotionsIdList);
        saveData.expiredPromotions = new List<string>(this.expiredPromotionsIdList);

        saveData.valuePackPromotions = new List<string>(this.valuePackPromotionList);
        saveData.valuePackUnlocked = new List<string>(this.valuePackUnlockedQueue);
        saveData.lastValuePack = this.lastValuePack;
        saveData.valuePackTimeRemaining = this.valuePackTimeRemaining;
        saveData.firstConchTimeRemaining = this.firstConchValuePackTimeRemaining;
        saveData.firstGeneTimeRemaining = this.firstGeneValuePackTimeRemaining;

        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// The completed and expired lists are assigned before the loop, so AddActivePromotion refuses
    /// saved promotions whose ids are in them. A saved promotion whose deadline has passed goes
    /// straight into the expired list, without ExpirePromotion's cooldown chain. The product-id map
    /// is not cleared here.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        PromotionManagerSaveData saveData = JsonConvert.DeserializeObject<PromotionManagerSaveData>(dataString);

        // The value pack lists are only stored from version 58 onwards
        if (versionNumber <= 57)
        {
            saveData.valuePackPromotions = new List<string>();
            saveData.valuePackUnlocked = new List<string>();
        }

        this.activePromotionsList = new List<Promotion>();
        this.completedPromotionsIdList = new List<string>(saveData.completedPromotions);
        this.expiredPromotionsIdList = new List<string>(saveData.expiredPromotions);

        this.valuePackPromotionList = new List<string>(saveData.valuePackPromotions);
        this.valuePackUnlockedQueue = new Queue<string>(saveData.valuePackUnlocked);
        this.lastValuePack = saveData.lastValuePack;
        this.valuePackTimeRemaining = saveData.valuePackTimeRemaining;
        this.firstConchValuePackTimeRemaining = saveData.firstConchTimeRemaining;
        this.firstGeneValuePackTimeRemaining = saveData.firstGeneTimeRemaining;

        this.activePromotionsByPromoId = new Dictionary<string, Promotion>();
        for (int i = 0; i < saveData.activePromotions.Count; i++)
        {
            DateTime expireDate;
            if (saveData.activePromotions[i].expireDate.HasValue)
            {
                expireDate = saveData.activePromotions[i].expireDate.Value;
            }
            else
            {
                expireDate = saveData.activePromotions[i].endDate;
            }

            if (expireDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
            {
                this.expiredPromotionsIdList.Add(saveData.activePromotions[i].id);
            }
            else
            {
                AddActivePromotion(saveData.activePromotions[i]);
                AddCurrentPromotionByProductId(saveData.activePromotions[i]);
            }
        }

        // A positive saved timer restarts the Update countdown from where it stopped.
        if (this.valuePackTimeRemaining > 0)
        {
            this.isUpdatingValuePack = true;
        }

        if (this.firstConchValuePackTimeRemaining > 0)
        {
            this.isUpdatingFirstConchPack = true;
        }

        if (this.firstGeneValuePackTimeRemaining > 0)
        {
            this.isUpdatingFirstGenePack = true;
        }
    }
    #endregion

    /// <summary>
    /// The in-game promotion data for each promotion
    /// </summary>
    public class Promotion
    {
        public enum Status
        {
            Active = 0,
            Completed = 1,
            Expired = -1
        }

        public string id;
        public string productId;
        public DateTime endDate;
        public DateTime? expireDate;
        public bool isOnline;
        public int maxCompleteCount;
        public int completedCount;
        public Status status;
    }

    /// <summary>
    /// Offline promotion data.
    /// </summary>
    private class CachedPromotion
    {
        public string id;
        public string productId;
        public DateTime endDate;

        public int maxCompleteCount;

        public CachedPromotion()
        {
        }

        public CachedPromotion(Promotion promo)
        {
            this.id = promo.id;
            this.productId = promo.productId;
            this.endDate = promo.endDate;
            this.maxCompleteCount = promo.maxCompleteCount;
        }
    }

    /// <summary>
    /// This class is used to create server side IAP item in shop
    /// </summary>
    public class ServerPromotion
    {
        public string productId;
        public string shortKey;
        public int gem;
        public int crystal;
        public int skillPoint;
        public int chest;
        public int eventChest;
        public ProductType type;
    }
}
