/*
 * Keeps the player's XP and level in memory, saves both through SaveDataManager under the keys
 * experience and level, and chooses which inventory item to award. Level rules come from the XP
 * section of the server game settings, which Init caches in m_XPSettings and the settings-updated
 * event refreshes. Callers add XP with GiveXP, can ask WillLevelUp before awarding, and call
 * CheckLevelUp, which moves up one level and zeroes XP. An item award first draws a category by
 * the current level's percentages, then draws an unowned, non-default, non-giveaway item by rarity
 * weight. Owning at least one copy, or being a default item, counts as unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using Core.Debugging;
using System;
using Core.Events;
using Evrario;
using LanneVik;
using Evrario.Market;
using Evrario.Utils;

namespace Core.XP
{
    public class XPManager : MonoSingleton<XPManager>
    {
        /// <summary>
        /// Progress toward the next level, not a lifetime total, because CheckLevelUp sets it back
        /// to 0 on every level-up.
        /// </summary>
        private int m_xp;
        /// <summary>
        /// Held in memory only, since Save never writes it, so it starts at 0 on each run and
        /// changes only through GiveXPThisSession and ClearXPThisSession.
        /// </summary>
        private int m_xpAwardedThisSession;
        /// <summary>
        /// Starts at 1 when nothing is saved, and each level-up adds exactly one.
        /// </summary>
        private int m_level;

        /// <summary>
        /// A cached reference used by the level lookups, while HasUnlockedAllItems,
        /// CalculateItemToUnlock and the giveaway getters fetch the settings again from
        /// GameSettingsManager on every call.
        /// </summary>
        private GameSettings.XPSystemSettings m_XPSettings;

        protected override void Start()
        {
            base.Start();
            // Keeps m_XPSettings current whenever new settings arrive, so level lookups see server
            // changes without a restart.
            EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        }

        /// <summary>
        /// Replaces the cached XP section with whatever GameSettingsManager holds now; it runs from
        /// Init and on each settings update.
        /// </summary>
        private void HandleRecievedGameSettings()
        {
            GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
            m_XPSettings = settings.xpSystemSettings;
        }

        protected override void Init()
        {
            // Settings must be cached before anything reads level rules. The Save right after Load
            // writes the defaults (0 XP, level 1) back on a first run, so both keys exist from
            // then on.
            HandleRecievedGameSettings();
            Load();
            Save();
        }

        public int GetXP()
        {
            return m_xp;
        }

        public int GetLevel()
        {
            return m_level;
        }

        public int GetXPAwardedThisSession()
        {
            return m_xpAwardedThisSession;
        }

        /// <summary>
        /// Adds only to the session counter, leaving m_xp and the saved data unchanged, and returns
        /// the new running total.
        /// </summary>
        public int GiveXPThisSession(int xpToGive)
        {
            m_xpAwardedThisSession += xpToGive;
            return m_xpAwardedThisSession;
        }

        public void ClearXPThisSession()
        {
            m_xpAwardedThisSession = 0;
        }
        
        /// <summary>
        /// Does nothing once every non-giveaway item named in any level's categories is unlocked,
        /// so XP stops growing at the cap. Otherwise the XP-earned event carries the new total, and
        /// the value is saved at once.
        /// </summary>
        public void GiveXP(int xpToGive)
        {
            if (!HasUnlockedAllItems())
            {
                m_xp += xpToGive;
                XPSystemEvents.SendXPEarnedEvent(m_xp);
                Save();
            }
        }

        /// <summary>
        /// Reads the entry for m_level + 1, or the last entry when none matches, and changes
        /// nothing. Example: m_xp 80, xpToGive 25 and xpToComplete 100 give 105 &gt;= 100, so the
        /// result is true.
        /// </summary>
        public bool WillLevelUp(int xpToGive)
        {
            GameSettings.XPLevelSettings currentLevel = GetSettingsForLevel(m_level +1);
            if(currentLevel != null)
            {
                if(m_xp + xpToGive >= currentLevel.xpToComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds XP without the all-unlocked check and without raising the XP-earned event, then
        /// saves.
        /// </summary>
        public void LeftOverXP(int xpToGive)
        {
            m_xp += xpToGive;
            Save();
        }

        /// <summary>
        /// Every change writes both values straight away, with no batching.
        /// </summary>
        private void Save()
        {
            SaveDataManager.SetInt("experience", m_xp);
            SaveDataManager.SetInt("level", m_level);
        }

        private void Load()
        {
            m_xp = SaveDataManager.GetInt("experience", 0);
            m_level = SaveDataManager.GetInt("level", 1);
        }

        /// <summary>
        /// Compares the given XP, not m_xp, with xpToComplete for level m_level + 1. Past the last
        /// configured level, the last entry's threshold applies.
        /// </summary>
        private bool LevelCheck(int xpValue)
        {
            int level = m_level;
            int xp = xpValue;

            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level + 1);
            if (levelSettings != null)
            {
                if (xp >= levelSettings.xpToComplete)
                {
                    return true;
                }
            }
            else
            {
                levelSettings = GetSettingsForLastLevel();
                if(xp >= levelSettings.xpToComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans the whole array without breaking early, so when two entries share a levelNumber
        /// the later one wins. Levels with no match reuse the last array entry, and only a null
        /// array yields null.
        /// </summary>
        private GameSettings.XPLevelSettings GetSettingsForLevel(int level)
        {
            GameSettings.XPLevelSettings levelSettings = null;
            if(m_XPSettings.xpLevelSettings != null)
            {
                for(int i =0;i< m_XPSettings.xpLevelSettings.Length;i++)
                {
                    if(m_XPSettings.xpLevelSettings[i].levelNumber == level)
                    {
                        levelSettings = m_XPSettings.xpLevelSettings[i];
                    }
                }
            }

            if(levelSettings == null)
            {
                levelSettings = GetSettingsForLastLevel();
            }

            return levelSettings;
        }

        /// <summary>
        /// Takes the final array element, so the order of the array, not levelNumber, decides which
        /// entry counts as last.
        /// </summary>
        private GameSettings.XPLevelSettings GetSettingsForLastLevel()
        {
            if(m_XPSettings.xpLevelSettings != null)
            {
                return m_XPSettings.xpLevelSettings[m_XPSettings.xpLevelSettings.Length - 1];
            }
            return null;
        }

        /// <summary>
        /// Returns the XP needed to leave the current level, from the m_level + 1 entry or, past
        /// the configured range, the last entry.
        /// </summary>
        public int GetNextLevelXPForLevel()
        {
            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(m_level+1);
            if (levelSettings == null)
            {
                levelSettings = GetSettingsForLastLevel();
            }

            return levelSettings.xpToComplete;
        }

        /// <summary>
        /// Moves up by one level only, even if xpValue would cover several thresholds. Setting m_xp
        /// to 0 drops any excess unless it is added back afterwards, as LeftOverXP allows. The new
        /// level is saved before the level-up event is raised.
        /// </summary>
        public bool CheckLevelUp(int xpValue)
        {
            bool hasLeveledUp = LevelCheck(xpValue);

            if (hasLeveledUp)
            {
                m_xp = 0;
                m_level = m_level + 1;

                Save();


                XPSystemEvents.SendLevelUpEvent();
            }

            return hasLeveledUp;
        }


        /// <summary>
        /// Unless this is a reroll, a non-empty unlockClientIDOverride on the current level's entry
        /// (m_level, not m_level + 1) wins outright if that item is still locked. Otherwise a
        /// category is drawn by percentage, then an item within it by rarity weight.
        /// clientIDToNotAward keeps that item out of both draws. Returns null when no category has
        /// anything left.
        /// </summary>
        public InventoryItem CalculateItemToUnlock(string clientIDToNotAward = "", bool wasReroll = false)
        {
            //get game setting
            GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
            GameSettings.XPSystemSettings xpSettings = settings.xpSystemSettings;
            if(!wasReroll && xpSettings.xpLevelSettings != null)
            {
                //get level
                int level = MonoSingleton<XPManager>.Instance.GetLevel();
                GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level);
                var unlockClientIDOverride = levelSettings.unlockClientIDOverride;
                if(!string.IsNullOrEmpty(unlockClientIDOverride))
                {
                    var unlockItem = InventoryItemManager.Instance.GetInventoryItemWithClientID(unlockClientIDOverride);

                    // An override item the player already owns falls through to the normal
                    // weighted draw.
                    if(!HasUnlockedThisItem(unlockItem))
                        return unlockItem;
                   
                }
            }


            string catToUnlock = GetCategoryForUnlock(clientIDToNotAward);

            // GetCategoryForUnlock gives null or an empty string when nothing is available, and
            // both cases end in the null return below.
            if (!string.IsNullOrEmpty(catToUnlock))
            {

                //get list of all items in category
                var allItemsInCategory = GetAllNonGiveAwayItems(catToUnlock);
                // Walks backwards so that removing an entry doesn't shift the indices still to be
                // visited. Owned items are left in here because GetItemToUnlockFromList filters
                // them out.
                for (int i= allItemsInCategory.Count-1; i>=0; i--)
                {
                    var itemInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(allItemsInCategory[i]);

                    if(allItemsInCategory[i].clientID == clientIDToNotAward || itemInfo.isDefault)
                    {
                        allItemsInCategory.Remove(allItemsInCategory[i]);
                    }
                }

                return GetItemToUnlockFromList(allItemsInCategory);
            }

            return null;
        }


        /// <summary>
        /// Roulette-wheel pick over the items not yet unlocked, using each item's rarity weight.
        /// Example: weights 10, 30 and 60 give a total of 100, and a roll of 35 passes the running
        /// sums 10 and 40, so the second item wins. If any locked item has no rarity the whole pick
        /// returns null, and an empty or fully owned list also gives null.
        /// </summary>
        private InventoryItem GetItemToUnlockFromList(List<InventoryItem> items)
        {
            List<InventoryItem> availableToUnlock = new List<InventoryItem>();
            float totalWeight = 0f;

            for (int i = 0; i < items.Count; i++)
            {
                if (!HasUnlockedThisItem(items[i]))
                {
                    ItemRarity rarity = InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(items[i].clientID);
                    if (rarity != null)
                    {
                        totalWeight += rarity.weight;
                        availableToUnlock.Add(items[i]);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            InventoryItem itemToAward = null;
            // The float overload of UnityEngine.Random.Range can return totalWeight itself, and
            // the <= test below still lands such a roll on the last item.
            float randomWeight = UnityEngine.Random.Range(0f, totalWeight);

            float lastMin = 0;
            if (availableToUnlock.Count > 0)
            {
                for (int i = 0; i < availableToUnlock.Count; i++)
                {
                    ItemRarity rarity = InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(availableToUnlock[i].clientID);
                    lastMin += rarity.weight;
                    if (randomWeight <= lastMin)
                    {
                        // Returns the manager's item looked up by clientID rather than the list
                        // element passed in.
                        itemToAward = InventoryItemManager.Instance.GetInventoryItemWithClientID(availableToUnlock[i].clientID);
                        break;
                    }
                }
            }

            return itemToAward;
        }

        /// <summary>
        /// Checks every category named in every level, not just the current one, and a single
        /// locked non-giveaway item is enough for false. Missing settings or a missing level list
        /// count as everything unlocked, which also stops GiveXP from adding XP.
        /// </summary>
        public bool HasUnlockedAllItems()
        {
            GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
            GameSettings.XPSystemSettings xpSettings = settings.xpSystemSettings;

            if (xpSettings != null && xpSettings.xpLevelSettings != null)
            {
                for (int lvls = 0; lvls < xpSettings.xpLevelSettings.Length; lvls++)
                {
                    if (xpSettings.xpLevelSettings[lvls] != null)
                    {
                        if (xpSettings.xpLevelSettings[lvls].categoryChance != null)
                        {
                            for (int cat = 0; cat < xpSettings.xpLevelSettings[lvls].categoryChance.Length; cat++)
                            {
                                string category = xpSettings.xpLevelSettings[lvls].categoryChance[cat].category;
                                List<InventoryItem> allItemsInCategory = GetAllNonGiveAwayItems(category);
                                for (int itm = 0; itm < allItemsInCategory.Count; itm++)
                                {
                                    if (!HasUnlockedThisItem(allItemsInCategory[itm]))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Counts only the current level's categories, taking items with a quantity of zero or less
        /// that are not default. Giveaway items are left out, and a category listed twice for the
        /// level is counted twice.
        /// </summary>
        public int NumberOfItemsLeftToUnlock()
        {
            int count = 0;
            int level = MonoSingleton<XPManager>.Instance.GetLevel();
            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level);
            for (int cat = 0; cat < levelSettings.categoryChance.Length; cat++)
            {
                string category = levelSettings.categoryChance[cat].category;
                List<InventoryItem> allItemsInCategory = GetAllNonGiveAwayItems(category);

                for (int itm = 0; itm < allItemsInCategory.Count; itm++)
                {
                    int currentAmount = MonoSingleton<InventoryItemManager>.Instance.GetPlayerInventoryQuantityOfInventoryItem(allItemsInCategory[itm]);
                    bool notUnlocked = currentAmount <= 0;
                    bool isDefault = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(allItemsInCategory[itm].clientID).isDefault;
                    if (notUnlocked && !isDefault)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Collects, once each, the current level's categories that still hold a locked item other
        /// than clientIDNotToUnlock, then draws one weighted by its percentage. Only the remaining
        /// categories' percentages are summed, so the configured values need not add up to 100.
        /// </summary>
        private string GetCategoryForUnlock(string clientIDNotToUnlock = "")
        {
            List<string> catsWithOutUnlocks = new List<string>();
            int level = MonoSingleton<XPManager>.Instance.GetLevel();
            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level);
            if (levelSettings != null)
            {
                for (int cat = 0; cat < levelSettings.categoryChance.Length; cat++)
                {
                    string category = levelSettings.categoryChance[cat].category;
                    List<InventoryItem> allItemsInCategory = GetAllNonGiveAwayItems(category);

                    for (int itm = 0; itm < allItemsInCategory.Count; itm++)
                    {
                        bool hasUnlockedItem = HasUnlockedThisItem(allItemsInCategory[itm]);
                        if (!hasUnlockedItem && allItemsInCategory[itm].clientID != clientIDNotToUnlock)
                        {
                            if (!catsWithOutUnlocks.Contains(levelSettings.categoryChance[cat].category))
                            {
                                catsWithOutUnlocks.Add(levelSettings.categoryChance[cat].category);
                            }
                        }

                    }

                }

                if (catsWithOutUnlocks.Count > 0)
                {

                    int totalWeight = 0;
                    for (int i = 0; i < catsWithOutUnlocks.Count; i++)
                    {
                        totalWeight += GetPercentForCategory(catsWithOutUnlocks[i]);
                    }

                    // The int overload never returns its maximum, so the roll is 0..totalWeight-1
                    // before the increment below. Example: A at 50 and B at 30 give a total of 80,
                    // and after the increment 1..50 selects A while 51..80 selects B. If every
                    // remaining percentage is 0, no range matches and an empty string comes back.
                    int weightToFind = UnityEngine.Random.Range(0, totalWeight);
                    weightToFind++; //makes sure it's between 1 and totalWeight

                    int lastWeightRange = 0;
                    string categoryToUnlock = string.Empty;

                    if (catsWithOutUnlocks.Count > 0)
                    {
                        for (int i = 0; i < catsWithOutUnlocks.Count; i++)
                        {
                            lastWeightRange += GetPercentForCategory(catsWithOutUnlocks[i]);

                            if (weightToFind <= lastWeightRange)
                            {
                                categoryToUnlock = catsWithOutUnlocks[i];
                                break;
                            }
                        }
                    }


                    return categoryToUnlock;

                }

            }
            return null;
        }

        /// <summary>
        /// Default items always count as unlocked, and other items need a quantity of at least 1.
        /// An item the theme manager has no information for counts as locked.
        /// </summary>
        public bool HasUnlockedThisItem(InventoryItem item)
        {
            InventoryItemAccessor clientInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(item);
            if (clientInfo != null)
            {
                if (clientInfo.isDefault)
                {
                    return true;
                }
                else
                {
                    int quantity = MonoSingleton<InventoryItemManager>.Instance.GetPlayerInventoryQuantityOfInventoryItem(item);
                    return quantity >= 1;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Applies the same rule after looking the item up by clientID, and treats a null or empty
        /// clientID as locked.
        /// </summary>
        public bool HasUnlockedThisItem(string clientID)
        {
            if (!string.IsNullOrEmpty(clientID))
            {
                InventoryItem item = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(clientID);
                InventoryItemAccessor clientInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(item);
                if (clientInfo != null)
                {
                    if (clientInfo.isDefault)
                    {
                        return true;
                    }
                    else
                    {
                        int quantity = MonoSingleton<InventoryItemManager>.Instance.GetPlayerInventoryQuantityOfInventoryItem(item);
                        return quantity >= 1;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the percentage of the first matching entry for the current level, or 0 when the
        /// category isn't listed there.
        /// </summary>
        private int GetPercentForCategory(string cat)
        {
            int level = MonoSingleton<XPManager>.Instance.GetLevel();
            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level);
            if (levelSettings != null)
            {
                for (int i = 0; i < levelSettings.categoryChance.Length; i++)
                {
                    if (levelSettings.categoryChance[i].category == cat)
                    {
                        return levelSettings.categoryChance[i].percentage;
                    }
                }
            }

            return 0;
        }

        private void ResetXPAndLevelData()
        {
            m_xp = 0;
            m_level = 0;
            Save();
        }
              


        /// <summary>
        /// Applies a level-up for XP already stored, at most one level per call, and none once
        /// everything is unlocked.
        /// </summary>
        public void CheckLevelUpSinceReturning()
        {
            if (!HasUnlockedAllItems())
            {
                CheckLevelUp(m_xp);
            }
        }


        /// <summary>
        /// Sets XP to the threshold of the m_level entry, whereas WillLevelUp and
        /// GetNextLevelXPForLevel read the m_level + 1 entry.
        /// </summary>
        public void SetXPToLevelCap()
        {
            int level = MonoSingleton<XPManager>.Instance.GetLevel();
            GameSettings.XPLevelSettings levelSettings = GetSettingsForLevel(level);
            m_xp = levelSettings.xpToComplete;

            Save();
        }

        /// <summary>
        /// The cap is reached through item unlocks, not through a level number.
        /// </summary>
        public bool HasUserHitLevelCap()
        {
            return HasUnlockedAllItems();
        }

        /// <summary>
        /// Keeps items that have no group and items whose group objectID differs from the
        /// configured giveaway ID. The settings are read again for every grouped item.
        /// </summary>
        public List<InventoryItem> GetAllNonGiveAwayItems(string category)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            List<InventoryItem> itemsInCat = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByCategory(category);

            foreach (InventoryItem item in itemsInCat)
            {
                InventoryGroup group = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemGroupWithGroupID(item.groupId);

                if (group != null)
                {
                    string groupName = group.objectID;

                    if (groupName != GetGiveAwayID())
                    {
                        items.Add(item);
                    }
                }
                else
                {
                    items.Add(item);
                }
            }

            return items;
        }

        private string GetGiveAwayID()
        {
            GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
            GameSettings.XPSystemSettings xpSettings = settings.xpSystemSettings;
            return xpSettings.xpGiveAways.giveAwayID;
        }

        /// <summary>
        /// Returns the clientID of the single rate-us giveaway item, as set in the settings.
        /// </summary>
        private string GetRateUsGiveAwayItem()
        {
            GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
            GameSettings.XPSystemSettings xpSettings = settings.xpSystemSettings;
            return xpSettings.xpGiveAways.rateUs;
        }

        
        /// <summary>
        /// Only grouped items can be giveaways, so items without a group are never returned here.
        /// </summary>
        public List<InventoryItem> GetGiveAwayItems(string category)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            List<InventoryItem> itemsInCat = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByCategory(category);

            foreach (InventoryItem item in itemsInCat)
            {
                InventoryGroup group = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemGroupWithGroupID(item.groupId);
                if (group != null)
                {
                    string groupName = group.objectID;
                    if (groupName == GetGiveAwayID())
                    {
                        items.Add(item);
                    }
                }
                
            }

            return items;
        }

        /// <summary>
        /// Returns giveaway items that are still locked, and skips items without a group, as
        /// GetGiveAwayItems does.
        /// </summary>
        public List<InventoryItem> GetUnownedGiveAwayItems(string category)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            List<InventoryItem> itemsInCat = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByCategory(category);

            foreach (InventoryItem item in itemsInCat)
            {
                InventoryGroup group = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemGroupWithGroupID(item.groupId);
                if (group != null)
                {
                    string groupName = group.objectID;
                    if (groupName == GetGiveAwayID() && !HasUnlockedThisItem(item))
                    {
                        items.Add(item);
                    }
                }
            }

            return items;
        }


        /// <summary>
        /// Returns every non-giveaway item, owned or not, plus only the giveaway items the player
        /// already has.
        /// </summary>
        public List<InventoryItem> GetAvailableAndUnlockedItems(string category)
        {
            List<InventoryItem> items = GetAllNonGiveAwayItems(category);
            List<InventoryItem> availableGiveAwayItems = GetGiveAwayItems(category);

            foreach(InventoryItem item in availableGiveAwayItems)
            {
                if (HasUnlockedThisItem(item) && !items.Contains(item))
                    items.Add(item);
            }

            return items;
        }


        /// <summary>
        /// Goes through the string overload, so an empty configured clientID reports false.
        /// </summary>
        public bool DoesUserHaveRateUsGiveAway()
        {
            return MonoSingleton<XPManager>.Instance.HasUnlockedThisItem(GetRateUsGiveAwayItem());
        }


        public InventoryItem GetRateUsGiveAway()
        {
            return MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(GetRateUsGiveAwayItem());
        }
        

        /// <summary>
        /// Counts locked items across the given rarity codes and leaves out the rate-us item. Only
        /// HasUnlockedThisItem filters, so locked giveaway items are counted as well.
        /// </summary>
        public int GetNumOfItemsInRarityLeftToUnlock(string[] rarity)
        {
            int count = 0;

            for(int r =0; r<rarity.Length; r++)
            {
                var items = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByRarity(rarity[r]);
                foreach (var item in items)
                {
                    var hasUnlockedItem = HasUnlockedThisItem(item);
                    if (!hasUnlockedItem && item.clientID != GetRateUsGiveAwayItem())
                    {
                        count++;
                    }
                }
            }

            return count;
}

        /// <summary>
        /// Uses the same filter as GetNumOfItemsInRarityLeftToUnlock, then a rarity-weighted draw,
        /// and returns null when nothing qualifies or any candidate lacks a rarity.
        /// </summary>
        public InventoryItem GetItemBasedOnRarity(string[] rarity)
        {
            List<InventoryItem> allAvailableItems = new List<InventoryItem>();

            for (int r = 0; r < rarity.Length; r++)
            {
                var items = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByRarity(rarity[r]);
                foreach (var item in items)
                {
                    var hasUnlockedItem = HasUnlockedThisItem(item);
                    if (!hasUnlockedItem && item.clientID != GetRateUsGiveAwayItem())
                    {
                        //add to list
                        allAvailableItems.Add(item);
                    }
                }
            }

            return GetItemToUnlockFromList(allAvailableItems);
        }
    }
}
