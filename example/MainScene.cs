// The "Main" scene as a Unity scene file would hold it: the game's systems, each on its own object
// with its saved values, the references between them, blank art, and the data assets it points to
// (src/Resources/Data, Prefabs). Only creation and wiring; the game's own code does the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class MainScene
{
    static Transform root;

    /// <summary>Builds the scene under one inactive root, then activates it, so every Awake sees its references.</summary>
    public static void Build()
    {
        GameObject rootObject = new GameObject("Main");
        rootObject.SetActive(false);
        root = rootObject.transform;

        // Cameras: the field and the UI, one world unit a pixel.
        Camera gameCamera = Add<Camera>("GameCamera");
        Camera uiCamera = Add<Camera>("UICamera");
        foreach (Camera camera in new[] { gameCamera, uiCamera })
        {
            camera.orthographicSize = Screen.height / 2f;
            camera.transform.position = new Vector3(0f, 0f, -1000f);
        }
        Transform creatures = Add<Transform>("Creatures");

        GameManager game = Add<GameManager>(json: """{"distancePerProgress":10,"autoSaveInterval":30,"minimumSaveInterval":5}""");
        game.gameCamera = gameCamera;
        game.creaturesContainer = creatures;
        game.bossSpawnPosition = Add<Transform>("BossSpawnPosition", parent: game.transform);
        game.bossSpawnPosition.localPosition = new Vector3(0f, 200f, 0f);

        InputManager input = Add<InputManager>(json: """{"autoTapCooldown":0.05}""");
        input.mainCamera = gameCamera;
        input.uiCamera = uiCamera;
        BoxCollider tapArea = Add<BoxCollider>("TapArea", parent: input.transform);
        tapArea.size = new Vector3(Screen.width, Screen.height, 1f);
        input.tapCollider = tapArea;

        CreatureSpawnManager spawner = Add<CreatureSpawnManager>(json: """{"defaultCreatureRadius":40,"initialPoolSize":10,"hasEffect":true}""");
        spawner.creaturesContainer = creatures;
        spawner.autoSpawnArea = Piece<RectangleArea>(spawner, "AutoSpawnArea", """{"width":600,"height":200}""");
        spawner.autoSpawnArea.transform.localPosition = new Vector3(0f, -450f, 0f);
        MonsterSystem monsters = Add<MonsterSystem>(json: """
            {"areaSettings":["Data/Areas/Reef","Data/Areas/Kelp"],"bossTimeLimit":30,"nextSpawnDelay":0.6,"normalCoinCount":5,"bossCoinCount":15,
             "goldenMonsterChance":5,"abysswyrmChancePerStat":2.5,"abysswyrmDistance":5}
            """);
        monsters.monstersContainer = Add<Transform>("Monsters", parent: monsters.transform);
        monsters.spawnPoint = Add<Transform>("SpawnPoint", parent: monsters.transform);
        monsters.spawnPoint.localPosition = new Vector3(0f, 250f, 0f);
        CoinManager coins = Add<CoinManager>(json: """{"maxCoinsPerBurst":10,"coinRadius":30,"burstSpreadFactor":1,"singleCoinFall":50}""");
        Add<DropsManager>(json: """{"pickUpRadius":80,"explosionForce":300,"explosionForceVariance":100}""");

        // The skills: by PowerUpManager.PowerUpType index, each with its data and its skill button.
        PowerUpManager powerUps = Add<PowerUpManager>();
        Transform p = powerUps.transform;
        powerUps.powerUps = new[]
        {
            Add<NukePowerUp>("Nuke", """
                {"powerUpData":"Data/PowerUps/nuke","defaultDuration":10,"defaultCooldown":600,"damageMultiplierBase":5,"damageMultiplierIncreasePerLevel":1,
                 "talentMotherCrablingCount":5,"talentCommanderSpeedIncrease":0.5,"talentCommanderDamageIncrease":0.5,"talentGuardianDamageMultiplier":5}
                """, p),
            Add<PowerUp>("AutoSpawn", """{"powerUpData":"Data/PowerUps/autospawn","defaultDuration":30,"durationIncreasePerLevel":1,"defaultCooldown":600}""", p),
            Add<PowerUp>("Critical", """{"powerUpData":"Data/PowerUps/critical","defaultDuration":30,"durationIncreasePerLevel":1,"defaultCooldown":900,"statType":"AllCreatureCriticalChanceIncrease","statAmountBase":10,"statAmountPerLevel":1}""", p),
            Add<PowerUp>("ExtraAutoCreature", """{"powerUpData":"Data/PowerUps/extraauto","defaultDuration":30,"durationIncreasePerLevel":1,"defaultCooldown":1200,"statType":"AllAutoCreatureDamageIncrease","statAmountBase":50,"statAmountPerLevel":5}""", p),
            Add<PowerUp>("ExtraPlayerCreature", """{"powerUpData":"Data/PowerUps/extraplayer","defaultDuration":30,"durationIncreasePerLevel":1,"defaultCooldown":1200,"statType":"AllPlayerCreatureDamageIncrease","statAmountBase":50,"statAmountPerLevel":5}""", p),
            Add<GoldPowerUp>("Gold", """
                {"powerUpData":"Data/PowerUps/gold","defaultDuration":30,"durationIncreasePerLevel":1,"defaultCooldown":1800,"goldMultiplierBase":0.5,"goldMultiplierIncreasePerLevel":0.1,
                 "tapCooldown":0.1,"talentIncreasedGoldMultiplier":0.5,"talentGoldOnMonsterDieMultiplier":2,"talentDamageByGoldMultiplier":1,"activateSpecialMinimumMultiplier":1}
                """, p),
        };
        powerUps.skillButtons = Pieces<SkillButton>(powerUps, "SkillButton", powerUps.powerUps.Length);
        // The colossal crab waits below the field, dives up through the monster, and its claws open for the crablings.
        NukePowerUp nuke = (NukePowerUp)powerUps.powerUps[0];
        nuke.transform.localPosition = new Vector3(0f, -Screen.height / 2f - 200f, 0f);
        nuke.crabTransform = Piece<SpecialCreature>(nuke, "ColossalCrab").transform;
        nuke.crabTransform.gameObject.AddComponent<tk2dSprite>();
        nuke.crabTransform.gameObject.AddComponent<tk2dSpriteAnimator>();
        nuke.crabClawTransform = Piece<tk2dSprite>(nuke.crabTransform, "Claws").transform;
        nuke.crabClawTransform.gameObject.AddComponent<tk2dSpriteAnimator>();
        nuke.crabTransform.gameObject.SetActive(false);
        powerUps.speedBoostPowerUp = Add<PowerUp>("SpeedBoost", """{"defaultDuration":60,"statType":"AllCreatureSpeedIncrease","statAmountBase":100}""", p);
        powerUps.goldenMonsterBoostPowerUp = Add<GoldenMonsterBoostPowerUp>("GoldenMonsterBoost", """{"defaultDuration":60}""", p);
        powerUps.massiveGoldSpecialPowerUp = Add<MassiveGoldSpecialPowerUp>("MassiveGold", null, p);
        powerUps.instantKillSpecialPowerUp = Add<PowerUp>("InstantKill", null, p);
        powerUps.refreshSkillSpecialPowerUp = Add<PowerUp>("RefreshSkill", null, p);
        powerUps.autoTapSpecialPowerUp = Add<AutoTapSpecialPowerUp>("AutoTap", """{"defaultDuration":30}""", p);
        powerUps.monsterGoldBoostSpecialPowerUp = Add<MonsterGoldBoostSpecialPowerUp>("MonsterGoldBoost", """{"defaultDuration":300}""", p);
        powerUps.abyssDistanceBoostSpecialPowerUp = Add<AbyssDistanceBoostSpecialPowerUp>("AbyssDistanceBoost", """{"defaultDuration":300}""", p);
        powerUps.dmgBoostSpecialPowerUp = Add<DmgBoostSpecialPowerUp>("DmgBoost", """{"defaultDuration":60,"statType":"AllCreatureDamageIncrease","statAmountBase":100}""", p);
        powerUps.autoSpawnSpecialPowerUp = Add<AutoSpawnSpecialPowerUp>("AutoSpawnSpecial", """{"defaultDuration":30}""", p);
        powerUps.burrowCrabSpecialPowerUp = Add<BurrowCrabSpecialPowerUp>("BurrowCrab", null, p);

        // Named pools of the floating texts and particles the game asks for, each with its template.
        ObjectPoolManager pools = Add<ObjectPoolManager>();
        foreach ((string name, Type[] parts) in PoolTemplates)
        {
            ObjectPool pool = pools.gameObject.AddComponent<ObjectPool>();
            pool.poolName = name;
            pool.pooledObjectPrefab = Prefab(name, parts);
            pool.initialSize = 5;
            pool.autoReturnWhenDisabled = true;
            // The crablings fly from the colossal crab, in its coordinates.
            if (name == "NukePowerUp_Child") pool.poolContainer = nuke.transform;
        }

        // The pop-ups the game opens by type, hidden until shown.
        PopUpManager popUps = Add<PopUpManager>();
        popUps.popUps = PopUpTypes.Select(e => new PopUpManager.PopUpEntry { type = e.Key, popUp = (PopUp)Add(e.Value, e.Key.ToString(), null, popUps.transform) }).ToArray();
        NotEnoughGemPopUp notEnoughGem = (NotEnoughGemPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.NOT_ENOUGH_GEM).popUp;
        notEnoughGem.items = Pieces<NotEnoughGemPopUpListItem>(notEnoughGem, "Item", 2);
        DynamicRewardPopUp dynamicReward = (DynamicRewardPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.DYNAMIC_REWARD).popUp;
        dynamicReward.rewardPopUpItems = Pieces<DynamicRewardPopUpItem>(dynamicReward, "Choice", 3);
        // The coop chest shows the three parts a chest gives.
        CoopMainPopUp coopMain = (CoopMainPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.COOP_MAIN).popUp;
        coopMain.chestPopUp = Piece<CoopChestPopUp>(coopMain, "ChestPopUp");
        coopMain.chestPopUp.chestCustomCreatureParts = Pieces<ChestCustomCreaturePartUI>(coopMain.chestPopUp, "Part", 3);
        // A selector per level of a tier and a button per tier (CoopManager's levelCount 6 and maxTier 5), and the allies pop-up's thanks row.
        coopMain.levelSelectors = Pieces<CoopLevelSelector>(coopMain, "LevelSelector", 6);
        coopMain.tierButtonGroup = Piece<TierButtonGroup>(coopMain, "TierButtons");
        coopMain.tierButtonGroup.tierButtons = Pieces<TierButton>(coopMain.tierButtonGroup, "TierButton", 5);
        coopMain.alliesPopUp = Piece<CoopAlliesPopUp>(coopMain, "AlliesPopUp");
        coopMain.alliesPopUp.listItemTemplate = Template<CoopThanksListItem>(coopMain.alliesPopUp, "ThanksRowTemplate");
        (coopMain.alliesPopUp.scrollableArea, coopMain.alliesPopUp.layoutContainerSizer) = ScrolledContent(coopMain.alliesPopUp);
        // Each chest's open effect reveals the parts its pop-up gave; the coop chest pop-up sells the shop's three chest packs.
        coopMain.chestPopUp.openChestEffect = OpenChestEffect(coopMain.chestPopUp, coopMain.chestPopUp.chestCustomCreatureParts);
        coopMain.chestPopUp.chestIAPItemList = Pieces<ChestIAPItem>(coopMain.chestPopUp, "ChestPack", 3);
        // The event chest pop-up opens the event chests the same way; it sells the event chest pack.
        coopMain.eventChestPopUp = Piece<CoopEventChestPopUp>(coopMain, "EventChestPopUp");
        coopMain.eventChestPopUp.chestCustomCreatureParts = Pieces<ChestCustomCreaturePartUI>(coopMain.eventChestPopUp, "Part", 3);
        coopMain.eventChestPopUp.openChestEffect = OpenChestEffect(coopMain.eventChestPopUp, coopMain.eventChestPopUp.chestCustomCreatureParts);
        coopMain.eventChestPopUp.eventChestIAPItems = new[] { Piece<EventChestIAPItem>(coopMain.eventChestPopUp, "EventChestPack", """{"productId":"com.evmevan.crabwar.eventchest"}""") };
        EventInstantChestPopUp eventChest = (EventInstantChestPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.EVENTINSTANTCHEST).popUp;
        eventChest.chestCustomCreatureParts = Pieces<ChestCustomCreaturePartUI>(eventChest, "Part", 3);
        eventChest.openChestEffect = OpenChestEffect(eventChest, eventChest.chestCustomCreatureParts);
        // The VIP claim pop-up has a slot for each of the subscription's 15 days: a claimable day lit gold, days to come greyed.
        VipSubscriptionClaimPopUp vipClaim = (VipSubscriptionClaimPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.VIP_PACK_CLAIM).popUp;
        vipClaim.dayItems = Pieces<VipSubscriptionClaimPopUpDayItem>(vipClaim, "Day", 15, """
            {"backgroundColor":{"r":1,"g":1,"b":1,"a":1},"highlightColor":{"r":1,"g":0.8,"b":0.2,"a":1},"notAvailableColor":{"r":0.5,"g":0.5,"b":0.5,"a":1}}
            """);
        // Each value pack's pop-up sells its pack, the one UIManager.ValuePackOfferButtonClickHandler opens it for (genepack1 VALUEPACK_GENE1...).
        foreach (string pack in "genepack1 genepack2 genepack3 conchpack1 conchpack2 conchpack3 legendarypack burrowpack gempack beginnerpack goldenraypack".Split(' '))
        {
            PopUpManager.PopUpType type = Enum.Parse<PopUpManager.PopUpType>("VALUEPACK_" + pack.Replace("pack", "").ToUpperInvariant());
            UnityJson.Populate("{\"productId\":\"com.evmevan.crabwar.bundle." + pack + "\"}", popUps.popUps.First(e => e.type == type).popUp);
        }
        // The king crab's avatar and collection tabs, each with its cell prefab.
        CustomCreatureDetailsPopUp kingCrab = (CustomCreatureDetailsPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS).popUp;
        kingCrab.avatarTabUI = Piece<AvatarTabUI>(kingCrab, "AvatarTab");
        kingCrab.avatarCointainer = kingCrab.avatarTabUI.gameObject;
        kingCrab.avatarTabUI.slotButtons = Pieces<SpriteButton>(kingCrab.avatarTabUI, "SlotButton", 4);
        kingCrab.avatarTabUI.partUiPrefab = Prefab("CustomCreaturePart", new[] { typeof(tk2dUIItem), typeof(CustomCreaturePartUI) }, active: true);
        kingCrab.collectionTabUI = Piece<CollectionTabUI>(kingCrab, "CollectionTab");
        kingCrab.collectionCointainer = kingCrab.collectionTabUI.gameObject;
        kingCrab.collectionTabUI.customCreaturePartsUiPrefab = Prefab("CollectionItem", new[] { typeof(tk2dUIItem), typeof(SpriteButton), typeof(CollectionItemUI) }, active: true);
        // A crab's details: a stage a tier of its evolutions, and a tapped stage's panel with a line a bonus. The golden crabs' details: a row of skin cells, each bought or worn with a tap.
        PlayerCreatureDetailsPopUp crabDetails = (PlayerCreatureDetailsPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS).popUp;
        crabDetails.evolutionItems = Pieces<PlayerCreatureDetailsPopUpEvolutionItem>(crabDetails, "EvolutionStage", CreatureSettings.Instance.PlayerCreatures.Max(crab => crab.evolutions.tiers.Length));
        crabDetails.evolutionDetailsTransform = Piece<Transform>(crabDetails, "EvolutionDetails");
        crabDetails.evolutionDetailsStatsText = Pieces<tk2dTextMesh>(crabDetails.evolutionDetailsTransform, "Stat", 2);
        SpecialCreatureDetailsPopUp specialDetails = (SpecialCreatureDetailsPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS).popUp;
        specialDetails.rows = 1;
        specialDetails.buttonPrefab = Prefab("SkinSelectionButton", new[] { typeof(tk2dUIItem), typeof(SkinSelectionButton) }, active: true).GetComponent<SkinSelectionButton>();
        // The coop battle's start, fail and win pop-ups and the field a tap sends the king crab from.
        CoopGameManager coopBattle = Add<CoopGameManager>();
        coopBattle.battleStartPopUp = Add<CoopBattleStartPopUp>("CoopBattleStartPopUp", parent: popUps.transform);
        coopBattle.battleStartPopUp.helperNameText = Pieces<UnityEngine.UI.Text>(coopBattle.battleStartPopUp, "HelperName", 3);
        coopBattle.battleFailPopUp = Add<CoopBattleFailPopUp>("CoopBattleFailPopUp", parent: popUps.transform);
        // The win pop-up has a thank row per helper (CoopManager's maxHelpers 3).
        CoopBattleWinPopUp coopWin = Add<CoopBattleWinPopUp>(parent: popUps.transform);
        coopWin.helperListItems = Pieces<CoopHelperListItem>(coopWin, "Helper", 3);
        coopBattle.battleWinPopUp = coopWin;
        coopBattle.inputReceiver = Piece<CoopInputReceiver>(coopBattle, "CoopField");
        BoxCollider2D coopField = coopBattle.inputReceiver.gameObject.AddComponent<BoxCollider2D>();
        coopField.size = new Vector2(Screen.width, Screen.height);
        coopBattle.inputReceiver.receiverCollider = coopField;
        coopBattle.inputReceiver.inputCamera = gameCamera;
        coopBattle.inputReceiver.gameObject.SetActive(false);
        // The faction pop-up's winning and losing backgrounds of each team and the player's team icons.
        FactionPopUp faction = (FactionPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.FACTION).popUp;
        faction.factionBG = Pieces<Transform>(faction, "Team1Background", 2).Select(t => t.gameObject).ToArray();
        faction.faction2BG = Pieces<Transform>(faction, "Team2Background", 2).Select(t => t.gameObject).ToArray();
        faction.playerIcons = Pieces<Transform>(faction, "PlayerTeamIcon", 2).Select(t => t.gameObject).ToArray();
        // The butterfly milestones: a row a milestone (or the endless row) from their prefabs in the scrolled content, the rows' reward
        // bubbles, the butterfly panel, and the side button (with its icon) that turns to the endless row.
        ButterflyMilestoneEventPopUp milestones = (ButterflyMilestoneEventPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.MILESTONEEVENT).popUp;
        milestones.missionItemPrefab = Prefab("EventMissionItem", new[] { typeof(EventMissionItem) }, active: true);
        milestones.missionItemEndlessPrefab = Prefab("EventMissionEndlessItem", new[] { typeof(EventMissionEndlessItem) }, active: true);
        milestones.rewardsScrollableArea = Piece<tk2dUIScrollableArea>(milestones, "RewardsScrollableArea", """{"visibleAreaLength":1200}""");
        milestones.scrollableContentParent = Piece<Transform>(milestones.rewardsScrollableArea, "Content");
        milestones.rewardsScrollableArea.contentContainer = milestones.scrollableContentParent.gameObject;
        milestones.miniPopupController = Piece<BasicMiniPopupController>(milestones, "MiniPopupController");
        milestones.eventButterflyPanel = Piece<EventButterflyPanel>(milestones, "ButterflyPanel");
        milestones.endlessSideButton = Piece<MinipopupBasicButton>(milestones, "EndlessSideButton");
        Piece<tk2dSprite>(milestones.endlessSideButton, "Icon");
        // The faction event's results show the same, and the entry gift its three days.
        FactionEndPopUp factionEnd = (FactionEndPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.FACTION_END).popUp;
        factionEnd.factionBG = Pieces<Transform>(factionEnd, "Team1Background", 2).Select(t => t.gameObject).ToArray();
        factionEnd.faction2BG = Pieces<Transform>(factionEnd, "Team2Background", 2).Select(t => t.gameObject).ToArray();
        factionEnd.playerIcons = Pieces<Transform>(factionEnd, "PlayerTeamIcon", 2).Select(t => t.gameObject).ToArray();
        EntryGiftPopUp entryGift = (EntryGiftPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.ENTRY_GIFT).popUp;
        entryGift.items = Pieces<EntryGiftPopUpItem>(entryGift, "Day", 3);
        foreach (TournamentPopUp tournament in popUps.popUps.Select(e => e.popUp).OfType<TournamentPopUp>())
        {
            tournament.leaderboardItems = Pieces<TournamentLeaderboardItem>(tournament, "Rank", 5);
            tournament.prizeItems = Pieces<TournamentPrizeItem>(tournament, "Prize", 3);
        }
        DailyDungeonPopUp dailyDungeon = (DailyDungeonPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.DAILY_DUNGEON).popUp;
        dailyDungeon.dayItems = Pieces<DailyDungeonPopUpDayItem>(dailyDungeon, "Day", 7);
        // The daily dungeon's battle, its win pop-up, its ordinary and golden lightning bugs over the field, and the lightning from a
        // tapped bug (its one start point) to the boss.
        DailyDungeonGameManager dungeonBattle = Add<DailyDungeonGameManager>();
        dungeonBattle.battleWinPopUp = Add<DailyDungeonBattleWinPopUp>(parent: popUps.transform);
        dungeonBattle.lightningBugs = LightningBugs(dungeonBattle, "LightningBug", gameCamera, new Vector2(-220f, 80f), new Vector2(220f, 80f), new Vector2(-200f, 420f), new Vector2(200f, 420f));
        dungeonBattle.goldenLightningBugs = LightningBugs(dungeonBattle, "GoldenLightningBug", gameCamera, new Vector2(0f, 500f));
        dungeonBattle.lightningController = Piece<LightningController>(dungeonBattle, "Lightning", """{"m_thickScale":[1],"m_startPosList":[{"x":0,"y":0}]}""");
        dungeonBattle.lightningController.m_spotPrefab = Prefab("LightningSpot", new[] { typeof(tk2dSprite) }, active: true);
        dungeonBattle.lightningController.m_boltPrefab = Prefab("LightningBolt", new[] { typeof(tk2dSprite) }, active: true);
        dungeonBattle.lightningController.m_glowPrefab = Prefab("LightningGlow", new[] { typeof(tk2dSlicedSprite) }, active: true);
        IdolQuestPopUp idolQuest = (IdolQuestPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.IDOLQUEST).popUp;
        idolQuest.subMissionTexts = Pieces<tk2dTextMesh>(idolQuest, "SubMission", 5);
        PowerUpDetailsPopUp powerUpDetails = (PowerUpDetailsPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.POWERUP_DETAILS).popUp;
        powerUpDetails.talentItemPrefab = Prefab("TalentItem", new[] { typeof(tk2dUIItem), typeof(PowerUpDetailsPopUpTalentItem) }, active: true);
        // The menu's buttons and the pop-ups they open (those no pop-up type names), and its options.
        MenuPopUp menu = (MenuPopUp)popUps.popUps.First(e => e.type == PopUpManager.PopUpType.MENU).popUp;
        menu.entries = new[] { typeof(AchievementsPopUp), typeof(StatisticsPopUp), typeof(ChangeNamePopUp), typeof(CommunityPopUp), typeof(FollowUsPopUp),
            typeof(EvolutionPopUp), typeof(CrystalsPopUp), typeof(HelpPopUp) }
            .Select(t => new MenuPopUp.Entry { button = Piece<SpriteButton>(menu, t.Name + "Button"), popUp = (PopUp)Add(t, t.Name, null, popUps.transform) }).ToArray();
        // The collections' alerts light their buttons.
        menu.evolutionButtonAlertIcon = Piece<AlertIcon>(menu.entries.First(e => e.popUp is EvolutionPopUp).button, "AlertIcon");
        menu.crystalButtonAlertIcon = Piece<AlertIcon>(menu.entries.First(e => e.popUp is CrystalsPopUp).button, "AlertIcon");
        // The evolution collection: a tab a family, each with a tile per creature of its family (its base and its evolutions).
        EvolutionPopUp evolutions = menu.entries.Select(e => e.popUp).OfType<EvolutionPopUp>().First();
        evolutions.tabButtons = Pieces<MenuTabButton>(evolutions, "TabButton", 3);
        evolutions.tabs = Pieces<Transform>(evolutions, "Tab", 3);
        evolutions.scrollableAreas = evolutions.tabs.Select(tab => Piece<tk2dUIScrollableArea>(tab, "ScrollableArea")).ToArray();
        evolutions.familyCountText = Pieces<tk2dTextMesh>(evolutions, "FamilyCount", 3);
        evolutions.familyBonusDamageText = Pieces<tk2dTextMesh>(evolutions, "FamilyBonusDamage", 3);
        EvolutionPopUpItem[][] families = CreatureSettings.Instance.PlayerCreatures.Select((crab, i) =>
            new[] { crab.creatureData }.Concat(crab.evolutions.tiers.SelectMany(tier => tier.evolutionChoices.Select(evolution => evolution.creatureData)))
            .Select(creature => Piece<EvolutionPopUpItem>(evolutions.scrollableAreas[i], creature.shortKey, "{\"shortKey\":\"" + creature.shortKey + "\"}")).ToArray()).ToArray();
        (evolutions.amethystItems, evolutions.emeraldItems, evolutions.garnetItems) = (families[0], families[1], families[2]);
        foreach (EvolutionPopUpItem item in families.SelectMany(f => f)) item.gameObject.AddComponent<tk2dUIItem>();
        // A tapped tile's panel, with a line a bonus of its evolution.
        evolutions.evolutionDataInfoObject = Piece<Transform>(evolutions, "EvolutionDataInfo").gameObject;
        evolutions.evolutionDataInfoStatsText = Pieces<tk2dTextMesh>(evolutions.evolutionDataInfoObject.transform, "Stat", 2);
        // The crystal collection: a cell a crystal of each set.
        CrystalsPopUp crystalCollection = menu.entries.Select(e => e.popUp).OfType<CrystalsPopUp>().First();
        crystalCollection.set1Items = Pieces<CrystalsPopUpItem>(crystalCollection, "Amethyst", 6);
        crystalCollection.set2Items = Pieces<CrystalsPopUpItem>(crystalCollection, "Emerald", 6);
        crystalCollection.set3Items = Pieces<CrystalsPopUpItem>(crystalCollection, "Garnet", 6);
        // The help page: its text and icon prefabs, a blank icon a row, and its banner asset.
        HelpPopUp help = menu.entries.Select(e => e.popUp).OfType<HelpPopUp>().First();
        help.bannerPrefabPath = "Prefabs/Help/Banner";
        help.helpHeaderTextMeshPrefab = Prefab("HelpHeaderText", new[] { typeof(tk2dTextMesh) }, active: true).GetComponent<tk2dTextMesh>();
        help.helpBodyTextMeshPrefab = Prefab("HelpBodyText", new[] { typeof(tk2dTextMesh) }, active: true).GetComponent<tk2dTextMesh>();
        help.helpSpritePrefab = Prefab("HelpSprite", new[] { typeof(tk2dSprite) }, active: true).GetComponent<tk2dSprite>();
        help.helpCrabEvolutionDetailsPrefab = Prefab("HelpCrabEvolutionDetails", new Type[0], active: true);
        foreach (FieldInfo icons in typeof(HelpPopUp).GetFields().Where(f => f.FieldType == typeof(tk2dSpriteData[])))
            icons.SetValue(help, new[] { new tk2dSpriteData(null, icons.Name) });
        menu.prestigeButton = Piece<PrestigeButton>(menu, "PrestigeButton");
        menu.languageButtons = Pieces<SpriteButton>(menu, "LanguageButton", MultiLanguageSetting.Instance.supportedLanguages.Length);
        // The community pages' buttons call the pop-ups' own handlers.
        CommunityPopUp community = menu.entries.Select(e => e.popUp).OfType<CommunityPopUp>().First();
        Piece<SpriteButton>(community, "FacebookGroupButton").OnClick += community.OpenFacebookGroupUrl;
        Piece<SpriteButton>(community, "RedditButton").OnClick += community.OpenRedditUrl;
        Piece<SpriteButton>(community, "DiscordButton").OnClick += community.OpenDiscordUrl;
        FollowUsPopUp followUs = menu.entries.Select(e => e.popUp).OfType<FollowUsPopUp>().First();
        Piece<SpriteButton>(followUs, "FacebookButton").OnClick += followUs.OpenFacebookUrl;
        Piece<SpriteButton>(followUs, "TwitterButton").OnClick += followUs.OpenTwitterUrl;
        Piece<SpriteButton>(followUs, "InstagramButton").OnClick += followUs.OpenInstagramUrl;
        Piece<SpriteButton>(followUs, "YoutubeButton").OnClick += followUs.OpenYoutubeUrl;
        // The king mount's skill pop-up, opened by a tap on the mount's king crab (below).
        BuyKingMountSkillPopup buyMountSkill = (BuyKingMountSkillPopup)Add(typeof(BuyKingMountSkillPopup), "BuyKingMountSkillPopup", null, popUps.transform);
        AchievementList achievementList = Piece<AchievementList>(menu.entries[0].popUp, "AchievementList");
        ((AchievementsPopUp)menu.entries[0].popUp).achievementList = achievementList;
        achievementList.listItemTemplate = Template<AchievementListItem>(achievementList, "Row");
        achievementList.listItemTemplate.starSprites = Pieces<ToggleSprite>(achievementList.listItemTemplate, "Star", 3);

        // The HUD and menus, with the pieces the game reaches by type.
        SkillTreeManager skillTree = Add<SkillTreeManager>(json: """{"cameraTargetAspectRatio":{"x":9,"y":16}}""");
        skillTree.uiCamera = uiCamera;
        skillTree.notEnoughGemPopUp = notEnoughGem;
        skillTree.skillNodes = new[] { 0, 1, 2, 3 }.Select(id => Piece<SkillTreeNodeItem>(skillTree, "SkillNode" + id, "{\"skillNodeId\":" + id + ",\"isBaseNode\":" + (id == 0 ? "true" : "false") + "}")).ToList();
        skillTree.baseNode = skillTree.skillNodes[0];
        foreach ((int node, int[] adjacent) in new[] { (0, new[] { 1, 2 }), (1, new[] { 0, 3 }), (2, new[] { 0 }), (3, new[] { 1 }) })
        {
            skillTree.skillNodes[node].adjacentItems = adjacent.Select(i => skillTree.skillNodes[i]).ToList();
        }
        skillTree.skillLabUpgradeItems = Pieces<SkillLabUpgradeItem>(skillTree, "LabUpgrade", 2);
        skillTree.skillLabShopItems = Pieces<SkillShopItem>(skillTree, "LabShop", 2);
        skillTree.skillTreeObject = Piece<Transform>(skillTree, "SkillTree").gameObject;
        skillTree.skillTreeObject.SetActive(false);
        // The monthly screen, the skill tree's twin: its runes, made from the rune prefab, and the final rune share one details
        // bubble (not sized from its blank art), its attributes show the runes' stats, and it opens from a button of the scarab's
        // pop-up, where the scarab button leads.
        MonthlyTreeManager monthlyTree = Add<MonthlyTreeManager>();
        MiniPopupController runeDetails = Piece<MiniPopupController>(monthlyTree, "RuneDetails");
        runeDetails.defaultMiniPopup = Piece<MiniPopup>(runeDetails, "Bubble", """{"isAutoAdjust":false}""");
        monthlyTree.bingoItemPrefab = Prefab("BingoItem", new[] { typeof(BingoItemUI) }, active: true).GetComponent<BingoItemUI>();
        monthlyTree.upgradeBingoItem = Piece<UpgradeBingoItemUI>(monthlyTree, "FinalRune");
        foreach (BingoItemUI rune in new[] { monthlyTree.bingoItemPrefab, monthlyTree.upgradeBingoItem })
        {
            rune.miniPopupButton = Piece<MiniPopupButton>(rune, "DetailsButton");
            rune.miniPopupButton.miniPopupController = runeDetails;
        }
        monthlyTree.attributesUI = Piece<AttributesUI>(monthlyTree, "Attributes");
        monthlyTree.attributesUI.items = new[] { "AllCreatureDamageIncrease", "GoldDropped", "AllCreatureCriticalChanceIncrease", "AllPlayerCreatureDamageIncrease", "AllAutoCreatureDamageIncrease" }
            .Select(stat => Piece<AttributeItemUi>(monthlyTree.attributesUI, stat, "{\"stat\":{\"type\":\"" + stat + "\"}}")).ToArray();
        monthlyTree.monthlyTreeObject = Piece<Transform>(monthlyTree, "MonthlyTree").gameObject;
        monthlyTree.monthlyTreeObject.SetActive(false);
        Piece<SpriteButton>(popUps.popUps.First(e => e.type == PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).popUp, "MonthlyTreeButton").OnClick += monthlyTree.Show;

        UIManager ui = Add<UIManager>(json: """{"menuHeight":400,"playerGemTextShowDuration":3,"showFloatingText":true}""");
        ui.uiCamera = uiCamera;
        ui.skillTreeManager = skillTree;
        ui.monthlyTreeManager = monthlyTree;
        ui.uiMenuTabButtons = Pieces<MenuTabButton>(ui, "MenuTab", 5);
        ui.menuTabButtonAlertIcons = Pieces<AlertIcon>(ui, "MenuTabAlert", 5);
        PlayerCreatureUpgradeList crabList = Piece<PlayerCreatureUpgradeList>(ui, "PlayerCreatureList");
        ui.uiPlayerCreatureList = crabList.gameObject;
        // The crab row template with a choice per evolution of a tier, and the row that levels all crabs with its quick buttons.
        crabList.listItemTemplate = Template<PlayerCreatureUpgradeListItem>(crabList, "CrabRowTemplate");
        crabList.specialCreatureListItemTemplate = Template<SpecialCreatureUpgradeListItem>(crabList, "SpecialCrabRowTemplate");
        crabList.listItemTemplate.evolutionChoices = Pieces<PlayerCreatureEvolutionChoiceItem>(crabList.listItemTemplate, "EvolutionChoice", 2);
        // The row's "all evolutions done" panel, hidden until the last tier; its Evolve button's label while it can evolve.
        crabList.listItemTemplate.evolutionMaxedPanel = Piece<Transform>(crabList.listItemTemplate, "EvolutionMaxedPanel").gameObject;
        crabList.listItemTemplate.evolutionMaxedPanel.SetActive(false);
        crabList.listItemTemplate.evolveButton = Piece<EvolveButton>(crabList.listItemTemplate, "EvolveButton");
        crabList.listItemTemplate.evolveButton.enabledText = Piece<tk2dTextMesh>(crabList.listItemTemplate.evolveButton, "EnabledText", """{"_text":"Evolve"}""");
        AllPlayerCreatureUpgradeListItem allCrabs = Piece<AllPlayerCreatureUpgradeListItem>(crabList, "AllCrabsRow");
        allCrabs.playerCreatureUpgradeList = crabList;
        allCrabs.upgradeButton = Piece<UpgradeButton>(allCrabs, "UpgradeButton");
        allCrabs.upgradeButton.uiItem = allCrabs.upgradeButtonUiItemEx = allCrabs.upgradeButton.gameObject.AddComponent<tk2dUIItemEx>();
        allCrabs.extraUpgradeButtonsContainer = Piece<Transform>(allCrabs, "ExtraUpgradeButtons").gameObject;
        allCrabs.extraUpgradeButtons = Pieces<UpgradeButton>(allCrabs.extraUpgradeButtonsContainer.transform, "ExtraUpgradeButton", 3);
        AutoCreatureUpgradeList queenList = Piece<AutoCreatureUpgradeList>(ui, "AutoCreatureList");
        ui.uiAutoCreatureList = queenList.gameObject;
        // The queens' rows go in the scroll area's content container.
        (queenList.scrollableArea, queenList.layoutContainerSizer) = ScrolledContent(queenList);
        queenList.listItemTemplate = Template<AutoCreatureUpgradeListItem>(queenList, "QueenRowTemplate");
        ui.uiPowerUpList = Piece<PowerUpUpgradeList>(ui, "PowerUpList").gameObject;
        // The artifact sets' rows go in the scroll area's content, below its two leading rows: the families' artifact damage and the info shown before any artifact.
        ArtifactUpgradeList artifactList = Piece<ArtifactUpgradeList>(ui, "ArtifactList");
        ui.uiArtifactList = artifactList.gameObject;
        (artifactList.scrollableArea, artifactList.layoutContainerSizer) = ScrolledContent(artifactList);
        artifactList.listItemTemplate = Template<ArtifactUpgradeListItem>(artifactList, "ArtifactRowTemplate");
        tk2dUILayout artifactDamageRow = Piece<ArtifactDamageListItem>(artifactList, "ArtifactDamageRow").gameObject.AddComponent<tk2dUILayout>();
        artifactList.infoMessageObject = Piece<tk2dUILayout>(artifactList, "InfoRow").gameObject;
        foreach (tk2dUILayout row in new[] { artifactDamageRow, artifactList.infoMessageObject.GetComponent<tk2dUILayout>() })
            artifactList.layoutContainerSizer.AddLayout(row, tk2dUILayoutItem.FixedSizeLayoutItem());
        ShopMenuList shop = Piece<ShopMenuList>(ui, "Shop");
        ui.uiShop = shop.gameObject;
        shop.listItemTemplate = Template<ShopMenuListItem>(shop, "Row");
        shop.dividerTemplate = Piece<ShopMenuDivider>(shop, "Divider");
        shop.dividerTemplate.gameObject.AddComponent<tk2dUILayout>();
        ui.goldIcon = Piece<tk2dSprite>(ui, "GoldIcon");
        ui.goldIcon.transform.localPosition = new Vector3(-250f, 580f, 0f);
        coins.goldTarget = ui.goldIcon.transform;
        ui.launchBurrowCrabButton = Piece<BurrowCrabLaunchButton>(ui, "LaunchBurrowCrabButton");
        powerUps.launchBurrowCrabButton = ui.launchBurrowCrabButton;
        ui.launchBurrowCrabButton.inputCamera = uiCamera;
        ui.progressRuler = Piece<ProgressRuler>(ui, "ProgressRuler", """
            {"numberOfMetrics":5,"normalColor":{"r":1,"g":1,"b":1,"a":1},"miniBossColor":{"r":1,"g":0.8,"b":0.2,"a":1},"bossColor":{"r":1,"g":0.2,"b":0.2,"a":1}}
            """);
        // The ruler's marks are its children, so they scroll with it.
        pools.GetComponents<ObjectPool>().First(pool => pool.poolName == "ProgressRulerText").poolContainer = ui.progressRuler.transform;
        // The daily dungeon side button shows whether the day's battle is open or won; the coop one a free entry and chests or thanks waiting.
        ui.dailyDungeonButton = Piece<DailyDungeonSideButton>(ui, "DailyDungeonButton");
        ui.coopButton = Piece<CoopSideButton>(ui, "CoopButton");
        // The game-mode buttons wait at their hidden place until a boss fight, a dungeon battle or a tournament's reconnect shows them.
        ui.leaveBossButton = Piece<SpriteButton>(ui, "LeaveBossButton");
        ui.fightBossButton = Piece<SpriteButton>(ui, "FightBossButton");
        ui.leaveDungeonButton = Piece<SpriteButton>(ui, "LeaveDungeonButton");
        ui.reconnectTournamentButton = Piece<SpriteButton>(ui, "ReconnectTournamentButton");
        foreach (SpriteButton button in new[] { ui.leaveBossButton, ui.fightBossButton, ui.leaveDungeonButton, ui.reconnectTournamentButton })
            button.transform.localPosition = new Vector3(0f, 478f, 0f);
        ui.idolQuestButton = Piece<SpriteButton>(ui, "IdolQuestButton");
        ui.idolQuestButton.gameObject.AddComponent<IdolQuestSpriteButton>();
        // The offer buttons that spin their particles (the game reaches those through the button's object).
        ui.garnetGemsPackOfferButton = Piece<RotateLoopParticleButton>(ui, "GarnetGemsPackOfferButton");
        ui.gemsPackOfferButton = Piece<RotateLoopParticleButton>(ui, "GemsPackOfferButton");
        ui.superBundleOfferButton = Piece<RotateLoopParticleButton>(ui, "SuperBundleOfferButton");


        // Systems holding data assets.
        Add<AchievementsManager>(json: """
            {"achievementDataList":["Data/Achievements/clicker","Data/Achievements/hunter","Data/Achievements/bosshunter","Data/Achievements/rich"],
             "tournamentsJoinedAchievementData":"Data/Achievements/tournaments"}
            """);
        Add<ArtifactManager>(json: """{"artifactSettings":"Data/Artifacts/ArtifactSettings"}""");
        Add<SkillManager>(json: """
            {"skillSettingsList":["Data/Skills/base","Data/Skills/claws","Data/Skills/queens","Data/Skills/fortune"],"baseSkillId":0,
             "upgradeSkillSettingsList":["Data/Skills/labdamage","Data/Skills/labgold"],"shopSkillSettingsList":["Data/Skills/skillreset","Data/Skills/skillpoints"],
             "startingFreeResets":1}
            """);
        Add<TournamentManager>(json: """
            {"defaultMaxPlayersPerRoom":50,"tiers":["Data/Tournament/bronze","Data/Tournament/silver","Data/Tournament/gold"],
             "allTiers":["Data/Tournament/bronze","Data/Tournament/silver","Data/Tournament/gold"]}
            """);
        Add<EventsManager>(json: """{"eventDataList":["Data/Events/MONTHLY","Data/Events/MONTHLY_GENE","Data/Events/TRADEWAR2019","Data/Events/TRADEWAR2019_BFLY"]}""");
        // Each idol quest: five missions, each one done a fragment of the idol.
        string idolSubMissions = """["Data/Missions/idol_sub_kills","Data/Missions/idol_sub_clicks","Data/Missions/idol_sub_boss","Data/Missions/idol_sub_fairy","Data/Missions/idol_sub_crab"]""";
        Add<MissionManager>(json: """
            {"watchAdMissionData":"Data/Missions/watchad","coopEventMissionData":"Data/Missions/coopevent","coop2EventMissionData":"Data/Missions/coop2event",
             "fairyEventMissionData":"Data/Missions/fairyevent","fairyEventEndlessMissionData":"Data/Missions/fairyendless",
             "goldenRayIdolQuest":{"mainMissionData":"Data/Missions/idol_goldenray","subMissionData":SUBS},
             "burrowerCrabIdolQuest":{"mainMissionData":"Data/Missions/idol_burrower","subMissionData":SUBS},
             "evmevanMiniCrabIdolQuest":{"mainMissionData":"Data/Missions/idol_minicrab","subMissionData":SUBS}}
            """.Replace("SUBS", idolSubMissions));
        Add<MonthlySkillManager>(json: """
            {"monthlySkillSettingsList":["Data/Monthly/Rune1","Data/Monthly/Rune2","Data/Monthly/Rune3","Data/Monthly/Rune4","Data/Monthly/Rune5"],
             "finalSkillSettingsList":["Data/Monthly/Final"],"defaultSkillSetting":"Data/Monthly/Default","finalSkillSetting":"Data/Monthly/Final",
             "chestRewardDataSets":["Data/Monthly/Chests"]}
            """);
        CustomCreatureManager customCreatures = Add<CustomCreatureManager>(json: """
            {"commonStartWeight":70,"rareStartWeight":25,"legendaryStartWeight":5,"dropSetMultiplier":1,
             "allCustomCreaturePartSettings":["Data/CustomCreatures/kc_1_body","Data/CustomCreatures/kc_2_body","Data/CustomCreatures/kc_1_clawleft",
               "Data/CustomCreatures/kc_2_clawleft","Data/CustomCreatures/kc_1_clawright","Data/CustomCreatures/kc_2_clawright",
               "Data/CustomCreatures/kc_1_legs","Data/CustomCreatures/kc_2_legs","Data/CustomCreatures/kc_3_body","Data/CustomCreatures/kc_3_clawleft",
               "Data/CustomCreatures/kc_3_clawright","Data/CustomCreatures/kc_3_legs"],
             "defaultBodyPartSettings":"Data/CustomCreatures/kc_1_body","defaultLeftClawPartSettings":"Data/CustomCreatures/kc_1_clawleft",
             "defaultRightClawPartSettings":"Data/CustomCreatures/kc_1_clawright","defaultLegsPartSettings":"Data/CustomCreatures/kc_1_legs",
             "setData":"Data/CustomCreatures/Sets","emeraldCustomCreaturePrefab":"Prefabs/CustomCreatures/EmeraldKingCrab",
             "shadowCreaturePrefabObject":"Prefabs/CustomCreatures/FleaCrab"}
            """);
        // The coop field's spawners of the shadow crabs and of the first helper (more helpers copy its area), off until a battle.
        RectangleArea coopSpawnArea = Piece<RectangleArea>(customCreatures, "CoopSpawnArea", """{"width":600,"height":200}""");
        coopSpawnArea.transform.localPosition = new Vector3(0f, -450f, 0f);
        foreach (string spawnerField in new[] { "shadowAutoSpawn", "helpersAutoSpawnList" })
        {
            AutoSpawnCreature coopSpawner = Piece<AutoSpawnCreature>(customCreatures, spawnerField);
            coopSpawner.autoSpawnArea = coopSpawnArea;
            coopSpawner.enabled = false;
            FieldInfo field = typeof(CustomCreatureManager).GetField(spawnerField, BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(customCreatures, field.FieldType == typeof(AutoSpawnCreature) ? coopSpawner : new List<AutoSpawnCreature> { coopSpawner });
        }
        Add<FairyManager>(json: """{"settings":"Settings/FairySettings","boostDuration":30,"damageBoostPercent":100,"goldBoostPercent":100,"goldCoinCount":10}""");
        foreach (Type t in new[] { typeof(KingMountManager), typeof(EffectsManager), typeof(CrystalManager), typeof(EvolutionManager), typeof(IdolQuestManager),
            typeof(TutorialManager), typeof(SpriteSettingManager), typeof(BackgroundManager) })
        {
            Add(t, t.Name, null, root);
        }
        // The first start's introduction (TutorialManager plays it) with its own camera, its captions over the UI, the monster's
        // tongue and the crabs it scatters and evolves; hidden until it plays.
        IntroductionController intro = Add<IntroductionController>();
        intro.cameraTransform = Piece<Camera>(intro, "IntroductionCamera").transform;
        intro.cinematicText = Piece<CinematicText>(intro, "CinematicText");
        intro.cinematicText.uiCamera = uiCamera;
        intro.creatures = Pieces<tk2dSprite>(intro, "Crab", 6).Select(c => c.transform).ToArray();
        intro.evolvedCreatures = Pieces<Creature>(intro, "EvolvedCrab", 3).Select(c => c.transform).ToArray();
        intro.gameObject.SetActive(false);
        root.GetComponentInChildren<TutorialManager>(true).introductionController = intro;

        foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
        {
            FillArt(c, new List<Type>());
        }
        // The reward bubbles' arrows, whose height places a bubble above what it points at.
        foreach (MiniPopup bubble in root.GetComponentsInChildren<MiniPopup>(true)) bubble.arrow.SetSprite("ui_minipopup_arrow");
        // The effects manager's effect objects, inactive until played: the offline gold's collect effect; pieces of their kind for
        // its fields that need more than a blank object, and for the scene effects it has no field for (an idol quest's view
        // shows the idol over its glow, a boost's start a banner).
        EffectsManager effects = root.GetComponentInChildren<EffectsManager>(true);
        effects.offlineGoldEffect = ui.offlineGoldEffect.gameObject;
        foreach ((Type type, string names) in new[] { (typeof(EvolveEffect), "evolveEffectA evolveEffectB evolveEffectC"),
            (typeof(BurrowCrabBuyEffect), "evmevanCrabBuyEffect"), (typeof(VisualEffect), "tapperCrabEffect"),
            (typeof(FairyEventTriggerEffect), "IdolQuestObtain_GoldenRay IdolQuestObtain_BurrowerCrab IdolQuestObtain_MiniCrab IdolQuestComplete_GoldenRay IdolQuestComplete_BurrowerCrab IdolQuestComplete_MiniCrab"),
            (typeof(QueenUnlockEffect), "QueenUnlockMini_A QueenUnlockMini_B QueenUnlockMini_C"), (typeof(GemSetCompleteEffect), "DamageBoostStartBolt AbyssRushEffect"),
            (typeof(CapBurstingChestEffect), "GemBox"), (typeof(EasterEventRewardEffect), "EasterEventReward") })
        {
            foreach (string name in names.Split(' '))
            {
                Component effect = Add(type, name, null, effects.transform);
                FillArt(effect, new List<Type>());
                effect.gameObject.SetActive(false);
                if (Enum.TryParse(name, out EffectsManager.Effects sceneEffect)) effects.AddSceneEffect(sceneEffect, (VisualEffect)effect);
                else typeof(EffectsManager).GetField(name).SetValue(effects, effect.gameObject);
            }
        }
        // The pearl crabs that fly up with a VIP day's pearls, played by name.
        PearlCrabEffect pearlCrab = Piece<PearlCrabEffect>(effects, "PearlCrab");
        pearlCrab.crabTransforms = Pieces<Transform>(pearlCrab, "Crab", 3);
        pearlCrab.pearlExplodeParticleSystems = Pieces<ParticleSystem>(pearlCrab, "PearlExplode", 3);
        FillArt(pearlCrab, new List<Type>());
        pearlCrab.gameObject.SetActive(false);
        effects.AddSceneEffect(EffectsManager.Effects.PearlCrab, pearlCrab);
        // The rabbit crabs that fly up on their rainbows, ears flapping, with the super bundle's rewards, played by name.
        EasterRabbitEffect easterRabbit = Piece<EasterRabbitEffect>(effects, "EasterRabbitEffect");
        easterRabbit.crabTransforms = Pieces<Transform>(easterRabbit, "Crab", 3);
        easterRabbit.pearlExplodeParticleSystems = Pieces<ParticleSystem>(easterRabbit, "PearlExplode", 3);
        easterRabbit.snowParticleSystems = Pieces<ParticleSystem>(easterRabbit, "Snow", 3);
        easterRabbit.rainbowSprites = Pieces<tk2dSlicedSprite>(easterRabbit, "Rainbow", 3);
        easterRabbit.rainbowAddSprites = Pieces<tk2dSlicedSprite>(easterRabbit, "RainbowAdd", 3);
        easterRabbit.leftEarTransforms = easterRabbit.crabTransforms.Select(crab => Piece<Transform>(crab, "LeftEar")).ToArray();
        easterRabbit.rightEarTransforms = easterRabbit.crabTransforms.Select(crab => Piece<Transform>(crab, "RightEar")).ToArray();
        FillArt(easterRabbit, new List<Type>());
        easterRabbit.gameObject.SetActive(false);
        effects.AddSceneEffect(EffectsManager.Effects.EasterRabbitEffect, easterRabbit);
        // The king mount stays hidden until the game shows an owned one. A tap on its crab opens the pop-up that uses or buys its skill.
        KingMount kingMount = root.GetComponentInChildren<KingMountManager>(true).kingMount;
        kingMount.gameObject.SetActive(false);
        tk2dUIItem mountTap = kingMount.kingCrab.gameObject.AddComponent<tk2dUIItem>();
        mountTap.OnClick += () => buyMountSkill.ShowPopUp();
        // The artifact row's item prefab, filled like the rest.
        ArtifactItem artifactItem = Prefab("ArtifactItem", new[] { typeof(ArtifactItem) }, active: true).GetComponent<ArtifactItem>();
        FillArt(artifactItem, new List<Type>());
        ui.uiArtifactList.GetComponent<ArtifactUpgradeList>().listItemTemplate.artifactItemPrefab = artifactItem;
        rootObject.SetActive(true);
    }

    /// <summary>The pools the game asks for by name, with the parts of their objects as the callers use them.</summary>
    static readonly (string, Type[])[] PoolTemplates = new[] { "DamageNumber", "CriticalDamageNumber", "CoinAmount", "ProgressRulerText", "DodgeText", "BlockText" }
        .Select(n => (n, new[] { typeof(tk2dTextMesh) }))
        .Concat(new[] { "SkillPointParticle", "ChestParticle", "EventChestParticle", "BurrowCrabParticle", "TrophyParticle", "JadeParticle" }
        .Select(n => (n, new[] { typeof(ExplosionParticle) })))
        .Concat(new[]
        {
            ("DisplayText", new[] { typeof(DisplayTextWithTimer) }), ("Gem", new[] { typeof(Gem) }),
            ("GemParticle", new[] { typeof(ExplosionParticle), typeof(GemParticle) }), ("CrystalParticle", new[] { typeof(ExplosionParticle), typeof(CrystalParticle) }),
            ("RelicEffect", new[] { typeof(ExplosionParticle), typeof(RelicParticle) }), ("SpinningGlowEffect", new[] { typeof(AttachedEffect) }),
            ("NukePowerUp_Child", new[] { typeof(tk2dSprite), typeof(SpecialCreature) }),
        }).Concat(new[] { "GeneticSplit_BubbleShield", "GeneticSplit_BubbleShield_Queen", "ColossalCrab_CommanderAura", "ColossalCrab_CommanderAura_Queen" }
        .Select(n => (n, new[] { typeof(AttachedEffect) }))).ToArray();

    /// <summary>The pop-up each type opens (PopUpManager.PopUpType), as the game's callers cast them; every value pack has its own.</summary>
    static readonly Dictionary<PopUpManager.PopUpType, Type> PopUpTypes = new Dictionary<string, Type>
    {
        { "MENU", typeof(MenuPopUp) }, { "GENERAL_MESSAGE", typeof(GeneralMessagePopUp) }, { "ERROR", typeof(GeneralMessagePopUp) },
        { "INTERNET_REQUIRED", typeof(GeneralMessagePopUp) }, { "TOURNAMENT_INTERNET_REQUIRED", typeof(GeneralMessagePopUp) },
        { "AUTOSIZE_MESSAGE", typeof(AutoSizeMessagePopUp) }, { "ERROR_CODE", typeof(ErrorCodePopUp) }, { "NOT_ENOUGH_GEM", typeof(NotEnoughGemPopUp) },
        { "CHANGE_ACCOUNT", typeof(ChangeAccountPopUp) }, { "PRESTIGE", typeof(RestartPopUp) }, { "ARTIFACT_DETAILS", typeof(ArtifactPopUp) },
        { "AUTO_CREATURE_DETAILS", typeof(AutoCreatureDetailsPopUp) }, { "PLAYER_CREATURE_DETAILS", typeof(PlayerCreatureDetailsPopUp) },
        { "SPECIAL_CREATURE_DETAILS", typeof(SpecialCreatureDetailsPopUp) }, { "POWERUP_DETAILS", typeof(PowerUpDetailsPopUp) },
        { "BUY_SKIN", typeof(BuySkinPopUp) }, { "FAIRY_AD", typeof(FairyAdPopUp) }, { "COOP_MAIN", typeof(CoopMainPopUp) },
        { "CUSTOM_CREATURE_DETAILS", typeof(CustomCreatureDetailsPopUp) },
        { "WELCOME", typeof(WelcomeMessagePopUp) }, { "COMPENSATION", typeof(CompensationPopUp) }, { "GIFT", typeof(GiftPopUp) }, { "ENTRY_GIFT", typeof(EntryGiftPopUp) },
        { "RATE_APP", typeof(RateAppPopUp) }, { "FACTION_END", typeof(FactionEndPopUp) }, { "CUSTOM_CREATURE_UNLOCKED", typeof(CustomCreatureUnlockedPopUp) },
        { "ANCIENT_SCARAB_POPUP", typeof(PremiumBurstSpawnPopup) }, { "FACTION", typeof(FactionPopUp) }, { "FACTION_SELECT", typeof(FactionSelectPopUp) },
        { "EVENTNOTICE", typeof(EventNoticePopup) }, { "EVENTINSTANTCHEST", typeof(EventInstantChestPopUp) }, { "DYNAMIC_REWARD", typeof(DynamicRewardPopUp) },
        { "UNLOCKAT", typeof(UnlockAtPopup) }, { "PEARL_VALUE_PACK_LIMITED_OFFER", typeof(PearlValuePackOfferPopUp) },
        { "GARNET_GEMS_PACK_LIMITED_OFFER", typeof(GarnetGemsPackOfferPopUp) }, { "SUPER_BUNDLE_OFFER", typeof(SuperBundleOfferPopUp) },
        { "VIP_PACK_OFFER", typeof(VipSubscriptionOfferPopUp) }, { "VIP_PACK_OFFER_PROMO", typeof(VipSubscriptionOfferPopUp) },
        { "VIP_PACK_CLAIM", typeof(VipSubscriptionClaimPopUp) }, { "OFFLINE_GOLD", typeof(OfflineGoldPopUp) }, { "IDOLQUEST", typeof(IdolQuestPopUp) },
        { "DAILY_DUNGEON", typeof(DailyDungeonPopUp) }, { "DAILY_DUNGEON_REWARD", typeof(DailyDungeonRewardPopUp) },
        { "TOURNAMENT", typeof(TournamentPopUp) }, { "TOURNAMENT_CLAIM_OLD", typeof(TournamentClaimOldPopUp) },
        { "MONSTER_GOLD_BOOST", typeof(MonsterGoldBoostPopUp) }, { "MONSTER_GOLD_ABYSS_BOOST", typeof(MonsterGoldBoostPopUp) },
        { "EVMEVAN_CRAB_LIMITED_OFFER", typeof(EvmevanCrabOfferPopUp) }, { "EVMEVAN_CRAB_LIMITED_OFFER_PROMO", typeof(EvmevanCrabOfferPopUp) },
        { "GEMS_PACK_LIMITED_OFFER", typeof(GemsPackOfferPopUp) }, { "FAIRY_OFFER", typeof(FairyOfferPopUp) },
        { "FAIRY_BUNDLE_OFFER", typeof(FairyBundleOfferPopUp) },
        { "MILESTONEEVENT", typeof(ButterflyMilestoneEventPopUp) },
    }.Concat(Enum.GetNames(typeof(PopUpManager.PopUpType)).Where(n => n.StartsWith("VALUEPACK_")).Select(n => new KeyValuePair<string, Type>(n, typeof(ValuePackPopUp))))
     .ToDictionary(e => Enum.Parse<PopUpManager.PopUpType>(e.Key), e => e.Value);

    /// <summary>
    /// Blank placeholders for the art and UI pieces a component still lacks, and theirs in turn. The game's managers
    /// are left to resolve through their Instance, prefabs are assets rather than art, pools are made by the game, and a piece's reference back
    /// to what holds it (a list item's list) stays empty, as the game sets it. Sprite names are blank ones named after
    /// their field. Pop-ups and effects start hidden.
    /// </summary>
    static void FillArt(Component c, List<Type> holders)
    {
        if (holders.Count > 8) return;
        holders.Add(c.GetType());
        var before = new HashSet<Transform>(c.transform.Cast<Transform>());
        // A button's touch item sits on the button's own object (its handlers look the button up from the item),
        // and an upgrade button buys one level until the game sets another count.
        if (c is SpriteButton button && button.uiItem == null)
            button.uiItem = c.GetComponent<tk2dUIItem>() ?? c.gameObject.AddComponent<tk2dUIItem>();
        if (c is UpgradeButton upgrade && upgrade.upgradeLevels == 0) upgrade.upgradeLevels = 1;
        // Sprite toggles draw on a sprite of their own object.
        if ((c is ThreeModeSprite || c is ToggleSprite) && c.GetComponent<tk2dBaseSprite>() == null) c.gameObject.AddComponent<tk2dSprite>();
        SceneWiring.FillReferences(c, 0, f => IsArt(f, holders));
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(tk2dSpriteData)))
        {
            if (f.GetValue(c) == null) f.SetValue(c, new tk2dSpriteData(null, f.Name));
        }
        foreach (Transform made in c.transform.Cast<Transform>().Where(t => !before.Contains(t)).ToArray())
        {
            foreach (MonoBehaviour piece in made.GetComponents<MonoBehaviour>())
            {
                FillArt(piece, holders);
                if (piece is PopUp || piece.GetType().Name.EndsWith("Effect")) made.gameObject.SetActive(false);
            }
        }
        holders.RemoveAt(holders.Count - 1);
    }

    static bool IsArt(FieldInfo field, List<Type> holders)
    {
        Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
        if (field.Name.EndsWith("Prefab") || type == typeof(ObjectPool) || holders.Any(h => type.IsAssignableFrom(h))) return false;
        for (Type t = type; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return false;
        }
        return true;
    }

    /// <summary>A new scene object holding a component of type T, with its saved values from JSON.</summary>
    static T Add<T>(string name = null, string json = null, Transform parent = null) where T : Component
    {
        return (T)Add(typeof(T), name ?? typeof(T).Name, json, parent ?? root);
    }

    static Component Add(Type type, string name, string json, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        if (json != null) UnityJson.Populate(json, c);
        if (c is PopUp) go.SetActive(false);
        return c;
    }

    /// <summary>A UI piece of a specific type under its owner (where the owner's field type is less specific).</summary>
    static T Piece<T>(Component owner, string name, string json = null) where T : Component
    {
        return Add<T>(name, json, owner.transform);
    }

    /// <summary>A list's row template (a prefab in Unity, so inactive): the row's layout is on the row itself.</summary>
    static T Template<T>(Component list, string name) where T : Component
    {
        T row = Piece<T>(list, name);
        row.gameObject.SetActive(false);
        row.GetType().GetField("uiLayout").SetValue(row, row.gameObject.AddComponent<tk2dUILayout>());
        row.GetType().GetField("parentList")?.SetValue(row, list);
        return row;
    }

    /// <summary>A chest pop-up's open effect: the pop-up's parts, each with its stat texts, fly out to their places.</summary>
    static OpenChestEffect OpenChestEffect(PopUp popUp, ChestCustomCreaturePartUI[] parts)
    {
        OpenChestEffect effect = Piece<OpenChestEffect>(popUp, "OpenChestEffect");
        effect.parts = parts;
        effect.partPositions = Pieces<Transform>(effect, "PartPosition", parts.Length);
        for (int i = 0; i < parts.Length; i++)
        {
            effect.partPositions[i].localPosition = new Vector3(200f * (i - 1), 0f, 0f);
            parts[i].statTexts = Pieces<tk2dTextMesh>(parts[i], "StatText", 2);
        }
        return effect;
    }

    /// <summary>Lightning bugs at their places, each tapped (through the camera) on its own collider, which it turns on while it shows.</summary>
    static LightningBug[] LightningBugs(Component battle, string name, Camera camera, params Vector2[] places)
    {
        return places.Select((place, i) =>
        {
            BoxCollider2D tapCollider = Piece<BoxCollider2D>(battle, name + i);
            tapCollider.size = new Vector2(120f, 120f);
            tapCollider.transform.localPosition = place;
            CoopInputReceiver inputReceiver = tapCollider.gameObject.AddComponent<CoopInputReceiver>();
            (inputReceiver.receiverCollider, inputReceiver.inputCamera) = (tapCollider, camera);
            LightningBug bug = tapCollider.gameObject.AddComponent<LightningBug>();
            foreach ((string field, object value) in new (string, object)[] { ("tapCollider", tapCollider), ("inputReceiver", inputReceiver), ("thisTransform", bug.transform) })
                typeof(LightningBug).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bug, value);
            return bug;
        }).ToArray();
    }

    /// <summary>A list's scroll area and the content container in it, where the list's rows go.</summary>
    static (tk2dUIScrollableArea, tk2dUILayoutContainerSizer) ScrolledContent(Component list)
    {
        tk2dUIScrollableArea area = Piece<tk2dUIScrollableArea>(list, "ScrollableArea");
        tk2dUILayoutContainerSizer content = Piece<tk2dUILayoutContainerSizer>(area, "Content");
        area.ContentLayoutContainer = content;
        return (area, content);
    }

    static T[] Pieces<T>(Component owner, string name, int count, string json = null) where T : Component
    {
        return Enumerable.Range(0, count).Select(i => Piece<T>(owner, name + i, json)).ToArray();
    }

    /// <summary>
    /// An inactive template the scene keeps (what a prefab asset is in Unity): its parts on one object, each part's
    /// reference to another of them wired.
    /// </summary>
    static GameObject Prefab(string name, Type[] parts, bool active = false)
    {
        GameObject template = new GameObject(name);
        template.transform.SetParent(root, false);
        template.SetActive(false);
        if (active)
        {
            // A prefab whose copies start active: kept active under an inactive holder.
            GameObject holder = new GameObject(name + "Prefab");
            holder.SetActive(false);
            holder.transform.SetParent(root, false);
            template.transform.SetParent(holder.transform, false);
            template.SetActive(true);
        }
        Component[] components = parts.Select(t => template.AddComponent(t)).ToArray();
        foreach (Component c in components)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Component part = components.FirstOrDefault(o => o != c && f.FieldType.IsInstanceOfType(o));
                if (part != null) f.SetValue(c, part);
            }
        }
        return template;
    }
}
