/*
 * Keeps a per-object ledger of pending amount changes for bank currencies and inventory items,
 * with each mutation persisted as its own JSON entry in PlayerPrefs. Init loads the stored
 * mutations between the last cleared index and the next index into two dictionaries of lists, and
 * all later reads and writes go through those trees. AddMutation checks the cap, then
 * AddMutationInternal either appends a new mutation or folds the amount into the last bank
 * mutation, saves it, and decides whether the current batch ends. Per-object sums are cached and
 * refreshed by CalculateMutation, which AddMutation and ClearQueue call after changes.
 */
using Core.Events;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;
using LanneVik;

namespace Evrario
{
	public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
	{

        #region FIELDS

        /// <summary>
        /// PlayerPrefs key holding the next mutation index to assign, written by BumpMutationIndex
        /// and read at load.
        /// </summary>
        private const string MUTATION_INDEX = "transhist_transaction_id";
        /// <summary>
        /// PlayerPrefs key holding the highest index already cleared by ClearQueue; loading starts
        /// just above it.
        /// </summary>
        private const string LAST_MUTATION_INDEX = "last_transhist_transaction_id";
        /// <summary>
        /// Key prefix: each mutation is stored under this prefix followed by its mutationIndex, so
        /// a merged mutation overwrites its own entry.
        /// </summary>
        private const string TRANSACTION = "transhist_transaction_";
        private const int DEFAULT_TIMEOUT = 10000;             // if no mutations are added in 10 secs currently (in millisecs)
        private const int DEFAULT_POSITIVE_MUTATIONS_COUNT = 10;   // if 10 positive mutations happens currentlt

        private const string TYPE_TRANSACTION = "transaction";

        public enum ObjectType {
            BANK,
            INVENTORY
        }

        /// <summary>
        /// Serializable so JsonUtility can write and read it; as a struct it is copied when read
        /// from a list, which is why a merge writes the changed copy back.
        /// </summary>
        [System.Serializable]
        public struct Mutation
        {
            public int              mutationIndex;
            public int              amount;
            public string           type;
            public string           description;
            public ObjectType       objectType;
            public string           objectKey;
        }

        #endregion

        #region PRIVATE /CACHED DATA

        /// <summary>
        /// Pending mutations per objectKey in insertion order; null until LoadMutationTreeFromDisk
        /// runs in Init, so no query works before then.
        /// </summary>
        private Dictionary<string, List<Mutation>> m_bankMutationTree;
        /// <summary>
        /// Caps per objectKey; a missing key reads as 0, which AddMutation treats as no cap.
        /// </summary>
        private Dictionary<string, int> m_bankCapTree = new Dictionary<string, int>();
        private Dictionary<string, List<Mutation>> m_inventoryMutationTree;
        private Dictionary<string, int> m_inventoryCapTree = new Dictionary<string, int>();

        /// <summary>
        /// this dict is for fast access to currencies' mutations without iterating the mutationTree
        /// </summary>
        private Dictionary<string, int> m_bankMutationValue = new Dictionary<string, int>();
       /// <summary>
        /// this dict is for fast access to items' mutations without iterating the mutationTree
        /// </summary>
        private Dictionary<string, int> m_inventoryMutationValue = new Dictionary<string, int>();

        /// <summary>
        /// Index the next new mutation gets; it grows by one per new entry and is shared by both
        /// trees.
        /// </summary>
        private int m_currentMutationIndex = 1;
        /// <summary>
        /// The only mutation a later bank amount can be merged into, and only while
        /// m_lastMutationIsValid is true.
        /// </summary>
        Mutation m_lastMutation;
        bool m_lastMutationIsValid = false;

        private int m_lastMutationIndexSent = 0;

        private long m_timeStamp;
        /// <summary>
        /// Set to true by CheckIfNeedsSendToServer when a batch should be sent.
        /// </summary>
        private bool m_canSendToServer;
        /// <summary>
        /// Counts new entries since the last batch boundary; merged amounts don't raise it.
        /// </summary>
        private int m_positiveMutationCount;

        private int m_timeOutMax;
        private int m_mutationCountMax;

        #endregion

        #region Inits

        /// <summary>
        /// The trees must be loaded here before any Get, Calculate or Add call touches them.
        /// </summary>
        protected override void Init()
        {
            GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
            m_timeOutMax = DEFAULT_TIMEOUT;
            m_mutationCountMax = DEFAULT_POSITIVE_MUTATIONS_COUNT;

            LoadMutationTreeFromDisk();
        }
        #endregion

        #region Public Main Functions

        /// <summary>
        /// Returns the cached sum, computing and caching it on a miss; an unknown key computes and
        /// caches 0.
        /// </summary>
        public int GetBankMutation(string currencyId)
        {
            Dictionary<string, int> tree = m_bankMutationValue;
            if (tree.ContainsKey(currencyId))
            {
                return tree[currencyId];
            }
            return CalculateMutation(currencyId, ObjectType.BANK);
        }


        public int GetInventoryMutation(string inventoryCode)
        {
            Dictionary<string, int> tree = m_inventoryMutationValue;
            if (tree.ContainsKey(inventoryCode))
            {
                return tree[inventoryCode];
            }
            return CalculateMutation(inventoryCode, ObjectType.INVENTORY);
        }

        /// <summary>
        /// Unlike the Get methods, always re-sums the list and refreshes the cache.
        /// </summary>
        public int CalculateBankMutation(string currencyId)
        {
            return CalculateMutation(currencyId, ObjectType.BANK);
        }

        public int CalculateInventoryMutation(string inventoryCode)
        {
            return CalculateMutation(inventoryCode, ObjectType.INVENTORY);
        }

        /// <summary>
        /// Sums every pending amount for objectKey in the chosen tree and stores the result in the
        /// matching cache, adding the key if absent. Example: amounts 5, -2 and 10 give 13; a key
        /// with no list yields 0 and is still cached.
        /// </summary>
        private int CalculateMutation(string objectKey, ObjectType type)
        {
            Dictionary<string, List<Mutation>> tree = type == ObjectType.BANK ? m_bankMutationTree : m_inventoryMutationTree;
            Dictionary<string, int> dic = type == ObjectType.BANK ? m_bankMutationValue : m_inventoryMutationValue;
            int value = 0;

            if (tree.ContainsKey(objectKey)) {
                List<Mutation> mutationsPerObj = tree[objectKey];
                for (int i = 0; i < mutationsPerObj.Count; i++) {
                    value += mutationsPerObj[i].amount;
                }
            }
            //Update the corresponding dictionaries
            if (dic.ContainsKey(objectKey)) {
                dic[objectKey] = value;
            }
            else {
                dic.Add(objectKey, value);
            }
            return value;
        }

        /// <summary>
        /// Returns 0 for any object without an entry, meaning uncapped.
        /// </summary>
        private int GetMutationCap(string objectKey, ObjectType type) 
        {
            
             Dictionary<string, int> tree = type == ObjectType.BANK ? m_bankCapTree : m_inventoryCapTree;
            if (tree.ContainsKey(objectKey)) {
                return tree[objectKey];
            }
            return 0; // no cap
        }

        private void SetMutationCap(string objectKey, ObjectType type, int newCap)
        {
            Dictionary<string, int> tree = type == ObjectType.BANK ? m_bankCapTree : m_inventoryCapTree;
            if (tree.ContainsKey(objectKey)) {
                tree[objectKey] = newCap;
            }
            else { // new cap
                tree.Add(objectKey, newCap);
            }
        }

        /// <summary>
        /// Sums the inventory list directly on each call, without reading or updating
        /// m_inventoryMutationValue.
        /// </summary>
        public int GetInventoryItemBalance(string code)
        {
            int balance = 0;
            if (m_inventoryMutationTree.ContainsKey(code))
            {
                List<Mutation> listMuts = m_inventoryMutationTree[code];
                foreach (Mutation mut in listMuts)
                {
                    balance += mut.amount;
                }
            }
            return balance;
        } 

        public bool DoBankTransaction(string currencyId, int amount, string description="none")
        {
            return AddMutation(ObjectType.BANK, TYPE_TRANSACTION, currencyId, amount, description);
        }

        public bool DoInventoryTransaction(string inventoryCode, int amount)
        {
            return AddMutation(ObjectType.INVENTORY, TYPE_TRANSACTION, inventoryCode, amount, null);
        }


        /// <summary>
        /// Stores the amount when the object has no cap (0) or when the pending sum plus amount is
        /// above the cap; otherwise nothing is stored and false is returned. Example: cap 100,
        /// pending 90: amount 20 gives 110 and is stored, amount 5 gives 95 and is rejected.
        /// </summary>
        public bool AddMutation(ObjectType type, string mutationType, string objectkey, int amount, string description = null)
        {
            bool success = true;

            int total = CalculateMutation(objectkey, type) + amount;
            int cap = GetMutationCap(objectkey, type);

            if (cap == 0 || total > cap) {
                AddMutationInternal(type, mutationType, objectkey, amount, description);
            }
            else {
                success = false;
            }
            
            //Update all on Home
            if (success) {
                int calculatedTransaction = CalculateMutation(objectkey, type);
                if (type == ObjectType.BANK) {
                    int bankMutation = MonoSingleton<MutationHistoryManager>.Instance.GetBankMutation(objectkey);
                    CurrencyEvents.SendEventCurrencyUpdate(bankMutation);
                } 
            }
            return success;
        }

        #endregion

        #region Local Functions

        private void SetLastMutation(Mutation mutation)
        {
            m_lastMutationIsValid = true;
            m_lastMutation = mutation;
        }


        /// <summary>
        /// A merge is allowed only for a non-negative bank amount whose object type, key and
        /// mutation type match a still-valid last mutation; anything else needs a new entry.
        /// </summary>
        private bool IsRequiredNewTransaction(ObjectType type, string mutationType, string objectkey, int amount)
        {
            return type != ObjectType.BANK || amount < 0 || !m_lastMutationIsValid ||
                m_lastMutation.objectType != type || m_lastMutation.objectKey != objectkey || m_lastMutation.type != mutationType;
        }
        private void AddMutationInternal(ObjectType type, string mutationType, string objectkey, int amount, string description)
        {
            bool newTransaction = IsRequiredNewTransaction(type, mutationType, objectkey, amount);

            if (newTransaction) {
                // The entry takes the current index before it is saved, and BumpMutationIndex runs
                // only afterwards, so the disk key matches mutationIndex.
                Mutation mutation = new Mutation();
                mutation.mutationIndex = m_currentMutationIndex;
                mutation.amount = amount;
                mutation.type = mutationType;
                mutation.objectType = type;
                mutation.objectKey = objectkey;
                // Bank mutations without a description get none; inventory ones keep null.
                mutation.description = (description == null && type == ObjectType.BANK) ? "none" : description;
                AddMutationToTree(mutation);
                SaveTransactionToDisk(mutation);
                BumpMutationIndex();
                SetLastMutation(mutation);
                // Raised for negative amounts too, though CheckIfNeedsSendToServer resets it right
                // after in that case.
                m_positiveMutationCount++;
            }
            else {
                // Merge: copy the last mutation, add the amount and append the description after a
                // semicolon. Example: bank gold +5 with a, then +3 with b, leave one entry of 8
                // described a;b.
                Mutation temp = m_lastMutation;
                temp.amount += amount;
                if (type == ObjectType.BANK) {
                    temp.description += ";" + description;
                }

                SaveTransactionToDisk(temp);
                // Writes the updated copy over the final element of this key's list, where the
                // last mutation for this key was appended.
                List<Mutation> mutations = (type == ObjectType.BANK ? m_bankMutationTree : m_inventoryMutationTree)[objectkey];
                mutations[mutations.Count - 1] = temp;
                SetLastMutation(temp);
            }

            CheckIfNeedsSendToServer(amount);
        }

        /// <summary>
        /// Ends a batch on a negative amount, on reaching m_mutationCountMax new entries, or when
        /// more than m_timeOutMax ms passed since the previous mutation: it flags sending, resets
        /// the count and invalidates the last mutation so the next one starts a new entry. The
        /// timestamp is updated afterwards, so the timeout measures the gap between consecutive
        /// mutations.
        /// </summary>
        private void CheckIfNeedsSendToServer(int amount)
        {
            if (amount < 0 || m_positiveMutationCount >= m_mutationCountMax || TimeOut()) {
                m_canSendToServer = true;
                m_positiveMutationCount = 0;
                m_lastMutationIsValid = false;
            }
            m_timeStamp = Core.Utils.Date.GetEpochTimeMills();
        }

        private void BumpMutationIndex()
        {
            // Persisted at once so indices keep growing across sessions.
            m_currentMutationIndex++;
            PlayerPrefs.SetInt(MUTATION_INDEX, m_currentMutationIndex);
        }


        /// <summary>
        /// Rebuilds the trees from entries after the last cleared index and below the next index,
        /// skipping indices with no stored key. Example: last cleared 4 and next 9 load 5 through
        /// 8.
        /// </summary>
        private void LoadMutationTreeFromDisk()
        {
            m_currentMutationIndex = PlayerPrefs.GetInt(MUTATION_INDEX, 1);
            m_lastMutationIndexSent = PlayerPrefs.GetInt(LAST_MUTATION_INDEX, 0);
            m_bankMutationTree = new Dictionary<string, List<Mutation>>();
            m_inventoryMutationTree = new Dictionary<string, List<Mutation>>();

            for (int i = m_lastMutationIndexSent + 1; i < m_currentMutationIndex; ++i) {
                if (TransactionExistOnDisk(i)) {
                    Mutation transaction = LoadTransactionFromDisk(i);
                    AddMutationToTree(transaction);
                }
            }
        }

        /// <summary>
        /// Treats every mutation up to untilMutationIndex as sent: persists that index, then
        /// removes those entries from both trees and from disk.
        /// </summary>
        private void ClearQueue(int untilMutationIndex)
        {
            m_lastMutationIndexSent = untilMutationIndex;
            PlayerPrefs.SetInt(LAST_MUTATION_INDEX, m_lastMutationIndexSent);
            ClearQueue(ObjectType.BANK, untilMutationIndex);
            ClearQueue(ObjectType.INVENTORY, untilMutationIndex);
        }

        private void ClearQueue(ObjectType type, int untilMutationIndex)
        {
            Dictionary<string, List<Mutation>> tree = type == ObjectType.BANK ? m_bankMutationTree : m_inventoryMutationTree;
            foreach (KeyValuePair<string, List<Mutation>> kvp in tree)
            {
                List<Mutation> mutations = kvp.Value;
                // Walks backwards so removals don't shift entries not yet visited; Remove finds
                // the struct by value, and indices keep each value distinct.
                for (int i = mutations.Count - 1; i >= 0; --i)
                {
                    Mutation mutation = mutations[i];
                    if (mutation.mutationIndex <= untilMutationIndex)
                    {
                        DeleteTransactionFromDisk(mutation);
                        mutations.Remove(mutation);
                    }
                }
                CalculateMutation(kvp.Key, type); //Recalculates pending cached value for the object
            }
        }

        private void AddMutationToTree(Mutation mutation)
        {
            // Entries with no mutation type are skipped and never enter a tree.
            if (!string.IsNullOrEmpty(mutation.type))
            {
                Dictionary<string, List<Mutation>> tree = mutation.objectType == ObjectType.BANK ? m_bankMutationTree : m_inventoryMutationTree;
                string objectKey = mutation.objectKey;
                if (!tree.ContainsKey(objectKey))
                {
                    List<Mutation> list = new List<Mutation>();
                    list.Add(mutation);
                    tree.Add(objectKey, list);
                }
                else
                {
                    tree[objectKey].Add(mutation);
                }
            }
        }

        #region Saving and Loading from Disk (playerprefs)
        private void SaveTransactionToDisk(Mutation transaction)
        {
            string json = JsonUtility.ToJson(transaction);
            PlayerPrefs.SetString(TRANSACTION + transaction.mutationIndex, json);
        }
        private void DeleteTransactionFromDisk(Mutation transaction)
        {
            PlayerPrefs.DeleteKey(TRANSACTION + transaction.mutationIndex);
        }

        private bool TransactionExistOnDisk(int transactionId)
        {
            return PlayerPrefs.HasKey(TRANSACTION + transactionId);
        }

        private Mutation LoadTransactionFromDisk(int transactionId)
        {
            string json = PlayerPrefs.GetString(TRANSACTION + transactionId);
            return JsonUtility.FromJson<Mutation>(json);
        }
        #endregion


        /// <summary>
        /// Orders by mutationIndex ascending, returning -1, 0 or 1 in the form List.Sort's
        /// Comparison expects.
        /// </summary>
        private static int CompareMutations(Mutation x, Mutation y)
        {
            if (x.mutationIndex == y.mutationIndex)
            {
                return 0;
            }
            else
                return (x.mutationIndex > y.mutationIndex) ? 1 : -1;
        }


        /// <summary>
        /// True when more than m_timeOutMax milliseconds passed since m_timeStamp, the time of the
        /// previous mutation.
        /// </summary>
        bool TimeOut()
        {
            long currTime = Core.Utils.Date.GetEpochTimeMills();
            return currTime - m_timeStamp > m_timeOutMax;
        }

        /// <summary>
        /// Appends every pending mutation of the tree to mutationList, grouped by key in dictionary
        /// order rather than sorted by index.
        /// </summary>
        private void ComposeAllServerMutationsList(ref List<Mutation> mutationList, Dictionary<string, List<Mutation>> mutationTree)
        {
            //iterate through all currencies
            foreach (KeyValuePair<string, List<Mutation>> aKeyValue in mutationTree) {
                List<Mutation> queuedMutations = aKeyValue.Value;
                for (int i = 0; i < queuedMutations.Count; i++) {
                    mutationList.Add(queuedMutations[i]);
                }
            }
        }

        #endregion
    }
}
