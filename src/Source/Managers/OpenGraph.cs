/*
 * Builds Open Graph actions (attack, steal, chest unlock, island completion) and posts them
 * through the game's Facebook wrapper. Each posting method builds a one-entry dictionary. The
 * entry's value is the configured base address followed by group, item and name query fields. The
 * method then passes that dictionary with an action name to PostOG. PostOG logs the entries, swaps
 * in an empty callback when none is given, and forwards everything to the wrapper.
 */
using System;
using System.Collections.Generic;
using MideRel;
using UnityEngine;

namespace Assets.Scripts.Managers {
    public static class OpenGraph {
        private const string OPEN_GRAPH_UNLOCK_CHEST = "unlock_treasure";
        private const string OPEN_GRAPH_COMPLETE_ISLAND = "complete";
        private const string OPEN_GRAPH_STEAL = "steal";
        private const string OPEN_GRAPH_ATTACK = "attack";

        private const string UNFORMATTED_ITEM_ID = "{0}_{1}_{2}";

        /// <summary>
        /// Read from the game config on each use rather than stored in this class.
        /// </summary>
        private static string OGURL { get { return JellyServiceLocator.GameConfig.OpenGraphServerBaseAddress; } }

        public static void PostIslandAttack(
            int attackedIslandLevel,
            IslandItemType attackedItemType,
            string playerName,
            AttackResult attackType,
            string targetName,
            System.Action<bool, string, string> callback = null) {
            string actionName;
            // Maps the attack outcome to the verb used as the item field. Any other AttackResult
            // throws before anything is built or posted.
            switch (attackType) {
                case AttackResult.Shield:
                    actionName = "blocked";
                    break;
                case AttackResult.DamagedItem:
                    actionName = "damaged";
                    break;
                case AttackResult.DestroyedItem:
                    actionName = "destroyed";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("attackType");
            }

                // The item type is formatted by its enum name, not its number, so the query
                // carries the member's name. For a damaged item the query reads
                // "...&item=damaged&attacker_name=...".
                var parameters = new Dictionary<string, string> {
                {
                    "pirate_island_attack",
                    string.Format(
                        "{0}?group=pirate_island_attack&item={1}&attacker_name={2}&attacked_item={3}&attacked_name={4}",
                        OGURL,
                        actionName,
                        playerName,
                        attackedItemType,
                        targetName)
                }
            };
            PostOG(OPEN_GRAPH_ATTACK, parameters, callback);
        }

        public static void PostIslandSteal(
            bool didStealFromCashKing,
            string playerName,
            long amount,
            string targetFirstName,
            System.Action<bool, string, string> callback = null) {
            // The item field only distinguishes whether the target was the cash king.
            string itemId = didStealFromCashKing ? "wasCK" : "wasntCK";
            // The "n0" format adds group separators and drops decimals using the current culture.
            // In an English culture, 1234567 becomes "1,234,567" inside the query string.
            var parameters = new Dictionary<string, string> {
                {
                    "pirates_island_steal",
                    string.Format(
                        "{0}?group=pirates_island_steal&item={1}&stealer_name={2}&steal_amount={3}&stolen_name={4}",
                        OGURL,
                        itemId,
                        playerName,
                        amount.ToString("n0"),
                        targetFirstName)
                }
            };
            PostOG(OPEN_GRAPH_STEAL, parameters, callback);
        }

        public static void PostUnlockTreasureChest(string playerName, System.Action<bool, string, string> callback = null) {
            var parameters = new Dictionary<string, string> {
                {"treasure_chest", string.Format("{0}?group=treasure_chest&item=chest&user_name={1}", OGURL, playerName)}
            };
            PostOG(OPEN_GRAPH_UNLOCK_CHEST, parameters, callback);
        }

        public static void PostItemBuy(int islandLevel, IslandItemType itemType, int itemLevel, System.Action<bool, string, string> callback = null) {
        }

        public static void PostChangeFlag(
            string flagId,
            System.Action<bool, string, string> Callback = null) {
        }

        public static void PostChangeAvatar(
            string avatarId,
            System.Action<bool, string, string> Callback = null) {
        }


        /// <summary>
        /// Island level 3 produces the item "Island_3".
        /// </summary>
        public static void PostCompleteIsland(int islandLevel, string playerName, System.Action<bool, string, string> callback = null) {
            var parameters = new Dictionary<string, string> {
                {"island", string.Format("{0}?group=island&item=Island_{1}&user_name={2}", OGURL, islandLevel, playerName)}
            };
            PostOG(OPEN_GRAPH_COMPLETE_ISLAND, parameters, callback);
        }

        private static void PostOG(
            string action,
            Dictionary<string, string> parameters,
            System.Action<bool, string, string> callback) {
            // Substituting the empty handler means the wrapper never receives a null callback from
            // here.
            if (callback == null)
                callback = GenericOGCallback;
            Debug.Log("Post OG: " + action + ":");
            // Logs each key and value on its own line after the action name.
            foreach (var x in parameters) {
                Debug.Log(x.Key + ": " + x.Value);
            }
            JellyServiceLocator.PirateKingsFacebook.PostToOpenGraph(
                action,
                parameters,
                callback);
        }

        /// <summary>
        /// Joins island level, the item type's underlying integer and the item level with
        /// underscores. Level 2, a type whose value is 1, and item level 5 give "2_1_5".
        /// </summary>
        private static string ParseItemID(int islandLevel, IslandItemType itemType, int itemLevel) {
            return String.Format(UNFORMATTED_ITEM_ID, islandLevel, (int) itemType, itemLevel);
        }

        /// <summary>
        /// Maps each of the five item types to a short code. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string ParseItemTypeToId(IslandItemType toParse) {
            switch (toParse) {
                case IslandItemType.Artifacts:
                    return "ar";
                case IslandItemType.Nature:
                    return "n";
                case IslandItemType.Ships:
                    return "s";
                case IslandItemType.Building:
                    return "b";
                case IslandItemType.Animals:
                    return "a";
                default:
                    throw new ArgumentOutOfRangeException("toParse");
            }
        }

        /// <summary>
        /// Default callback used when a caller supplies none. It ignores the success flag, post id
        /// and reason.
        /// </summary>
        private static void GenericOGCallback(bool didSucceed, string postId, string reason) {
            
        }
    }
}
