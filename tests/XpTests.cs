// XP and the level-up reward box, the customise screen, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using LanneVik;
using PlinkoHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class XpTests
    {
        static XPManager Xp => MonoSingleton<XPManager>.Instance;
        static InventoryItemThemeManager Themes => MonoSingleton<InventoryItemThemeManager>.Instance;

        static InventoryItem Item(string id) => MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(id);

        /// <summary>
        /// Returns how many of the item the player holds, looked up through its client ID.
        /// </summary>
        static int Owned(string id) => MonoSingleton<InventoryItemManager>.Instance.GetPlayerInventoryQuantityOfInventoryItem(Item(id));

        /// <summary>
        /// Adds one of the item by its code through the mutation history, so the grant is saved
        /// like a normal transaction.
        /// </summary>
        static void Own(string id) => MutationHistoryManager.Instance.DoInventoryTransaction(Item(id).code, 1);

        // A later launch (home screen) at the given XP level and XP.
        static string Later(int level = 1, int xp = 0)
        {
            // The first launch and its four-second wait use up the first-launch path. The level
            // and XP are written between the two launches so the second start loads them.
            string save = Play.NewSave();
            Play.Start(save);
            Play.Do("wait 4");
            SaveDataManager.SetInt("level", level);
            SaveDataManager.SetInt("experience", xp);
            Play.Start(save);
            return save;
        }

        // In play at level, given the XP to level up; returns what shows once the reward box is ready to tap.
        static string Reward(int level)
        {
            Later(level);
            Play.Do("press Play");
            // Giving exactly the next threshold forces one level-up. The 2.5-second wait lets the
            // reward box finish appearing.
            Xp.GiveXP(Xp.GetNextLevelXPForLevel());
            return Play.Do("wait 2.5", "show");
        }

        [Fact]
        public void EndlessGameOverFillsTheBarItsRewardIsEquippedAndTheNextGameFiresIt()
        {
            // Level 1 with 10 of the 20 XP that level needs, so the bar starts half full.
            Later(1, 10);
            Play.Do("press Play");
            // Up to 12 rounds: dismiss any popup, drop a ball at the centre (540, 1000), then
            // "allout". The loop stops as soon as the revive offer (CanResurrectionUI) shows the
            // game is over.
            for (int i = 0; i < 12 && !Play.Show().Contains("CanResurrectionUI"); i++)
            {
                Play.Do("press Continue", "press Close", "touch down 540 1000", "touch up 540 1000", "wait 1", "allout", "wait 1");
            }
            var shown = new List<string>();
            // Samples every 0.25 s for up to 60 samples (15 s), stopping once the reward screen
            // appears. Keeping every sample lets the bar's in-between fill be checked.
            for (int i = 0; i < 60 && !shown.LastOrDefault("").Contains("XPRewardScreen"); i++)
            {
                shown.Add(Play.Do("wait 0.25", "show"));
            }
            // Some sample showed between 11/20 and 19/20, so the bar filled up from 10 rather than
            // jumping.
            Assert.Contains(shown, s => Regex.IsMatch(s, "XPBar: .*\"1[1-9]/20\""));
            Assert.Contains("XPRewardScreen: \"Level up!\" [Hide] [Box \"Open\"] \"Red Ball\" \"Common Ball\"", Play.Do("wait 1.5", "show"));
            Assert.Equal(2, Xp.GetLevel());
            var screen = Object.FindObjectOfType<XPRewardScreen>();
            // m_cupImage is private, so Build.Get reads it to check the box shows the red ball
            // sprite.
            Assert.Equal("ball_red", ((Image)Build.Get(screen, "m_cupImage")).sprite.name);
            string open = Play.Do("press Box", "wait 3.5", "show");
            Assert.Contains("[Equip]", open);
            // On this level-1 reward the open box offers Equip but no Close. The level-2 reward
            // further down shows both.
            Assert.DoesNotContain("[Close]", open);
            string after = Play.Do("press Equip", "wait 1", "show");
            Assert.DoesNotContain("XPRewardScreen", after);
            Assert.Equal(1, Owned("ball_red"));
            Assert.Contains("in play: ball Ball_ball_red, cannon Cannon_cannon_default", after);
            Assert.Contains("equipped: ball_red, cannon_default, background_default", after);
            // After Restart a new ball is dropped. Every spawned ball must be a clone of the red
            // ball prefab.
            Play.Do("press Restart", "wait 1", "touch down 540 1000", "touch up 540 1000", "wait 0.5");
            Assert.NotEmpty(Hits.Balls());
            Assert.All(Hits.Balls(), b => Assert.Equal("Ball_ball_red(Clone)", b.name));
        }

        [Fact]
        public void CustomiseListsOwnedAndLockedItemsEquipsAnOwnedOneAndKeepsItAfterARestart()
        {
            string save = Later();
            Own("ball_red");
            // Gold Ball is pressed before Red Ball. The listing below shows a locked press leaves
            // Red Ball equipped.
            string shown = Play.Do("press Customise", "press Gold Ball", "press Red Ball", "show");
            Assert.Contains("\"Customise\" [Back] \"Ball\" \"Cannon\" \"Background\"", shown);
            Assert.Contains("[Item \"Classic Ball\"]\n", shown);
            Assert.Contains("[Item \"Red Ball\"] \"equipped\"", shown);
            Assert.Contains("[Item \"Gold Ball\"] \"locked\"\n", shown);
            Assert.Contains("[Item \"Classic Cannon\"] \"equipped\"", shown);
            // Star Ball is not owned here, so it is left out of the list entirely rather than
            // shown as locked.
            Assert.DoesNotContain("Star Ball", shown);
            Assert.Contains("HomeMenu", Play.Do("press Back", "show"));
            Play.Start(save);
            // After a relaunch the equipped red ball is still the one put in play.
            Assert.Contains("in play: ball Ball_ball_red, cannon Cannon_cannon_default", Play.Do("press Play", "show"));
        }

        [Fact]
        public void CloseAddsTheItemWithoutEquippingAndSendsTheNotification()
        {
            // The level-2 reward is the Green Cannon.
            Assert.Contains("\"Green Cannon\" \"Common Cannon\"", Reward(2));
            string open = Play.Do("press Box", "wait 3.5", "show");
            Assert.Contains("[Equip] [Close]", open);
            // Clearing first means only notifications scheduled by Close are checked.
            LocalPushNotification.Scheduled.Clear();
            string after = Play.Do("press Close", "wait 1", "show");
            Assert.DoesNotContain("XPRewardScreen", after);
            Assert.Equal(1, Owned("cannon_green"));
            // Close grants the cannon but leaves the default ball and cannon equipped.
            Assert.Contains("equipped: ball_default, cannon_default", after);
            Assert.Contains(LocalPushNotification.Scheduled, n => n.Contains("inventory - cannon_green"));
        }

        [Fact]
        public void EquippingACannonOrBackgroundSwapsItInPlay()
        {
            Reward(2);
            Play.Do("press Box", "wait 3.5", "press Equip", "wait 2");
            Assert.Contains("in play: ball Ball_ball_default, cannon Cannon_cannon_green, background Background_background_default", Play.Show());
            Own("background_night");
            // The background is equipped through the theme manager, then the reward-equip event
            // for "background" swaps it in play.
            Themes.EquipItem(Item("background_night"));
            UIEvents.SendXPRewardEquip("background");
            Play.Do("wait 0.1");
            Assert.Contains("background Background_background_night\n", Play.Show());
            // Exactly one child in the background container shows the old background was removed,
            // not stacked.
            Assert.Equal(1, ((Transform)Build.Get(Scene.Game.GetLevel(), "m_backgroundContainer")).childCount);
        }

        [Fact]
        public void WithoutNetworkTheNoNetworkPopupShowsInsteadOfTheAdAndTheBoxIsKept()
        {
            Reward(1);
            // With the network off, pressing Box shows the no-network popup in place of the reward
            // screen.
            string shown = Play.Do("net off", "press Box", "wait 0.5", "show");
            Assert.Contains("NoNetworkFTUE", shown);
            Assert.DoesNotContain("XPRewardScreen", shown);
            // Nothing is granted while the box stays unopened.
            Assert.Equal(0, Owned("ball_red"));
            Assert.Contains("sound on", shown);
            // The unopened box is kept as one treasure box, and pressing it with the network back
            // reopens the reward screen.
            Assert.Contains("[TreasureBox \"1\"]", Play.Do("press Continue", "net on", "show"));
            Assert.Contains("XPRewardScreen", Play.Do("press TreasureBox", "wait 2", "show"));
            // Relaunching from the persistent data path checks that the sound setting is still on
            // after a restart.
            Play.Start(Application.persistentDataPath);
            Assert.Contains("sound on", Play.Show());
        }

        [Fact]
        public void RerollButtonSwapsTheItemForAnotherOnlyOnceAndEquipsTheNewOne()
        {
            Reward(1);
            Assert.Contains("[Reroll]", Play.Do("press Box", "wait 3.5", "show"));
            // The first reroll replaces Red Ball and removes the Reroll button.
            string first = Play.Do("press Reroll", "wait 0.6", "show");
            Assert.DoesNotContain("Red Ball", first);
            Assert.DoesNotContain("[Reroll]", first);
            var screen = Object.FindObjectOfType<XPRewardScreen>();
            var item = (InventoryItem)Build.Get(screen, "m_item");
            // Calling OnRerollPressed directly a second time leaves the drawn item unchanged, so a
            // reroll happens only once.
            screen.OnRerollPressed();
            Play.Do("wait 0.6");
            Assert.Same(item, Build.Get(screen, "m_item"));
            Assert.Matches("in play: .*_" + item.clientID + "\\b", Play.Do("press Equip", "wait 1", "show"));
            // Over 200 draws with "cannon_green" as the first argument, the result is never
            // cannon_green itself.
            for (int i = 0; i < 200; i++)
            {
                Assert.NotEqual("cannon_green", Xp.CalculateItemToUnlock("cannon_green", true).clientID);
            }
        }

        [Fact]
        public void OpenPressedDuringTheRevealOpensTheBoxWhenTheAdEnds()
        {
            Later();
            Play.Do("press Play");
            Xp.GiveXP(Xp.GetNextLevelXPForLevel());
            // Polls up to 40 × 0.1 s for the reward screen. Box is then pressed at once, while the
            // reveal is still running.
            for (int i = 0; i < 40 && !Play.Show().Contains("XPRewardScreen"); i++)
            {
                Play.Do("wait 0.1");
            }
            Assert.Contains("[Equip]", Play.Do("press Box", "wait 3", "show"));
        }

        [Fact]
        public void LevelThresholdsComeFromTheSettingsAndAtTheCapXPStopsAndABoxClosesEmpty()
        {
            string save = Later();
            // At level 1 the threshold is 20: 19 XP is not enough and 20 is.
            Assert.Equal(20, Xp.GetNextLevelXPForLevel());
            Assert.False(Xp.WillLevelUp(19));
            Assert.True(Xp.WillLevelUp(20));
            Assert.False(Xp.CheckLevelUp(19));
            // CheckLevelUp(25) levels up. The tuple shows level 2 with XP at 0 (not a carried 5)
            // and a new threshold of 40.
            Assert.True(Xp.CheckLevelUp(25));
            Assert.Equal((2, 0, 40), (Xp.GetLevel(), Xp.GetXP(), Xp.GetNextLevelXPForLevel()));
            Xp.GiveXP(5);
            Play.Start(save);
            // XP given after the level-up persists across a relaunch as level 2, 5 XP.
            Assert.Equal((2, 5), (Xp.GetLevel(), Xp.GetXP()));
            SaveDataManager.SetInt("level", 9);
            Play.Start(save);
            // At level 9 the threshold is 100.
            Assert.Equal(100, Xp.GetNextLevelXPForLevel());
            foreach (string c in new[] { "ball", "cannon", "background" })
            {
                // Owns every non-giveaway item in each of the three categories not yet unlocked,
                // leaving nothing to draw.
                Xp.GetAllNonGiveAwayItems(c).Where(i => !Xp.HasUnlockedThisItem(i)).ToList().ForEach(i => Own(i.clientID));
            }
            Assert.True(Xp.HasUserHitLevelCap());
            Xp.GiveXP(30);
            // At the level cap, giving 30 XP leaves XP at 5.
            Assert.Equal(5, Xp.GetXP());
            Assert.Null(Xp.CalculateItemToUnlock());
            // A treasure box is put straight into PlayerPrefs. Opening it at the cap shows no
            // reward screen and returns to gameplay.
            PlayerPrefs.SetInt("TreasureBox", 1);
            string shown = Play.Do("press Play", "press TreasureBox", "wait 3", "show");
            Assert.DoesNotContain("XPRewardScreen", shown);
            Assert.Contains("GameplayScreen", shown);
        }

        [Fact]
        public void DrawsFollowCategoryAndRarityWeightsAndSkipGiveawaysDefaultsAndOwnedItems()
        {
            Later(2);
            // At level 2 with nothing owned, the draw gives ball_red; once owned it is no longer
            // drawn.
            Assert.Equal("ball_red", Xp.CalculateItemToUnlock().clientID);
            Own("ball_red");
            Assert.NotEqual("ball_red", Xp.CalculateItemToUnlock().clientID);
            Later(4);
            // A fixed seed makes the 3000 draws repeatable. The bounds are 36–44% balls, 26–34%
            // cannons, and 60–73% red among balls.
            Random.InitState(7);
            var ids = Enumerable.Range(0, 3000).Select(_ => Xp.CalculateItemToUnlock().clientID).ToList();
            int Count(string prefix) => ids.Count(i => i.StartsWith(prefix));
            Assert.InRange(Count("ball"), 1080, 1320);
            Assert.InRange(Count("cannon"), 780, 1020);
            Assert.InRange(Count("ball_red") / (float)Count("ball"), 0.6f, 0.73f);
            // The giveaway ball_star and every default item are never drawn.
            Assert.DoesNotContain(ids, i => i == "ball_star" || i.EndsWith("_default"));
            Own("ball_red");
            Own("ball_gold");
            // With red and gold owned, no ball is drawn in 200 tries.
            Assert.DoesNotContain(Enumerable.Range(0, 200).Select(_ => Xp.CalculateItemToUnlock().clientID), i => i.StartsWith("ball"));
        }

        [Fact]
        public void DefaultAndOwnedItemsAreUnlockedAndGiveawaysAreListedOnlyOnceOwned()
        {
            string save = Later();
            Assert.True(Xp.HasUnlockedThisItem(Item("ball_default")));
            Assert.False(Xp.HasUnlockedThisItem(Item("ball_gold")));
            // A giveaway that is not owned is left out of the available-and-unlocked list.
            Assert.DoesNotContain(Xp.GetAvailableAndUnlockedItems("ball"), i => i.clientID == "ball_star");
            Assert.Equal("ball_default", Themes.GetCurrentlyEquippeditemFromCatagory("ball").clientID);
            Own("ball_gold");
            Own("ball_star");
            Play.Start(save);
            // After owning them and relaunching, gold counts as unlocked and the giveaway star is
            // listed.
            Assert.True(Xp.HasUnlockedThisItem("ball_gold"));
            Assert.Contains(Xp.GetAvailableAndUnlockedItems("ball"), i => i.clientID == "ball_star");
        }
    }
}
