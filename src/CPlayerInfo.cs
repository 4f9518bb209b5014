/*
 * Keeps the player's forge state in a local save file and provides the level curves for units and
 * for forging. LocalSaveClass wraps one save file: it gets a load operation from the global save
 * manager, runs the load and save coroutines on the owning CPlayerInfo, and keeps a dirty flag
 * that every mutating method sets. CForge works directly on the loaded save data and hands callers
 * detached copies of forge requests. Forging takes materials through the inventory, and redeeming
 * moves a request into history, grants forge experience and adds the product through the weapon
 * inventory. Load has to finish before any CForge member that reads Data.Data is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxriTro.Discription.Standard;
using UnityEngine.UI;
public partial class CPlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Base for each per-file store. Subclasses read Data.Data directly, so Data is set only by
    /// SaveExist, Load or Save, and Data.Data is only guaranteed non-null after Load has completed.
    /// </summary>
    public class LocalSaveClass<T> where T : CSaveFile, new()
    {
        protected CPlayerInfo PlayerInfo;
        protected CSaveManager.SaveLoadOperation<T> Data;
        /// <summary>
        /// Set by SetDirty after any change to Data.Data. Save writes nothing while it is false,
        /// and Load clears it because freshly loaded data matches the file.
        /// </summary>
        bool _dirty = false;
        public LocalSaveClass(CPlayerInfo pi)
        {
            PlayerInfo = pi;
        }
        public bool SaveExist()
        {
            // The load operation is fetched lazily here and in Load and Save, so whichever of them
            // runs first creates it.
            if (Data == null) Data = CGlobalManager.Instance.SaveManager.GetLoadOperation<T>();
            return Data.FileExist();
        }
        /// <summary>
        /// Supplies the default contents used when loading finds no data. Subclasses override it to
        /// pre-fill their file.
        /// </summary>
        public virtual T Init()
        {
            return new T();
        }
        public IEnumerator Load()
        {
            if (Data == null) Data = CGlobalManager.Instance.SaveManager.GetLoadOperation<T>();
            yield return PlayerInfo.StartCoroutine(Data.Load());
            // When the file is missing or empty, the store starts from Init, so later accessors
            // never see a null Data.Data.
            if (Data.Data == null) Data.Data = Init();
            _dirty = false;
        }
        public IEnumerator Save()
        {
            // A clean store ends the coroutine at once without touching the save manager.
            if (!_dirty) yield break;
            if (Data == null) Data = CGlobalManager.Instance.SaveManager.GetLoadOperation<T>();
            // The flag is cleared before the save coroutine starts. A SetDirty made while it
            // runs is kept for the next Save.
            _dirty = false;
            yield return PlayerInfo.StartCoroutine(Data.Save());
        }
        public void SetDirty() { _dirty = true; }
    }

    /** Computes unit level according to total experience. */
    public static int GetUnitLevelFromTotalExp(int totalExp)
    {
        // Cube-root curve that maps 0..10,000,000 exp to levels 1..100. For example, 1,250,000 exp
        // gives a ratio of 0.125, whose cube root is 0.5, so 0.5 * 99 + 1 = 50.5 floors to level
        // 50. Exactly 10,000,000 exp gives level 100.
        return Mathf.FloorToInt(Mathf.Pow((float)totalExp / (float)10000000, 1f / 3f) * 99 + 1);
    }
    /** Returns a minimum EXP required to be the specified level. */
    public static int GetTotalExplFromLevel(int level)
    {
        // Inverse of GetUnitLevelFromTotalExp, rounded up. Level 34 gives (33/99)^3 = 1/27 of
        // 10,000,000, which is 370,370.37 and ceils to 370,371. Level 1 needs 0.
        return Mathf.CeilToInt(10000000 * Mathf.Pow((float)(level - 1) / (float)99, 3));
    }

    #region Forge

    public class CForge : LocalSaveClass<CSaveManager.Forge_SaveFile>
    {
        /// <summary>
        /// Public view of a forge request. Only the nested concrete class can set the id, so
        /// callers receive and pass back objects created by this store.
        /// </summary>
        public abstract class ForgeRequest
        {
            public abstract string ForgeRequestId { get; }
            public bool Redeemed = false;
            public string ForgeType = CForge.FORGE_NORMAL;
            public string RecipeId = string.Empty;
            public DateTime TimeStart = DateTime.MinValue;
            /// <summary>
            /// MinValue marks an unset duration until Forge or FromSavedItem fills it.
            /// </summary>
            public TimeSpan TimeNeed = TimeSpan.MinValue;
        }
        class ForgeRequestConcrete : ForgeRequest
        {
            public string _ForgeRequestId;
            public override string ForgeRequestId { get { return _ForgeRequestId; } }

            /// <summary>
            /// Rebuilds a request from its saved record. The times are stored as strings and are
            /// parsed back here.
            /// </summary>
            public void FromSavedItem(CSaveManager.Forge_SaveFile.ForgeRequest forgeRequest)
            {
                _ForgeRequestId = forgeRequest.ForgeRequestId;
                RecipeId = forgeRequest.RecipeId;
                ForgeType = forgeRequest.ForgeType;
                TimeStart = DateTime.Parse(forgeRequest.TimeStart);
                TimeNeed = TimeSpan.Parse(forgeRequest.TimeNeed);
                Redeemed = forgeRequest.Redeemed;
            }

            /// <summary>
            /// Writes every field into an existing saved record. The times are written as strings
            /// through ToString, which FromSavedItem later parses.
            /// </summary>
            public void ToSavedItem(CSaveManager.Forge_SaveFile.ForgeRequest forgeRequest)
            {
                forgeRequest.ForgeRequestId = _ForgeRequestId;
                forgeRequest.RecipeId = RecipeId;
                forgeRequest.ForgeType = ForgeType;
                forgeRequest.TimeStart = TimeStart.ToString();
                forgeRequest.TimeNeed = TimeNeed.ToString();
                forgeRequest.Redeemed = Redeemed;
            }
        }

        public const string FORGE_NORMAL = "normal";
        public const string FORGE_HIGH = "high";
        public const string FORGE_PREMIUM = "premium";

        public CForge(CPlayerInfo pi) : base(pi) { }

        private ForgeRequest GetEmptyForgeRequest()
        {
            var forgeRequest = new ForgeRequestConcrete();

            return forgeRequest;
        }
        
        /// <summary>
        /// Returns a new copy built from the saved record, or null when no request has that id.
        /// Editing the copy does not change the save data.
        /// </summary>
        public ForgeRequest GetForgeRequest(string ForgeRequestId)
        {
            for (int i = 0; i < Data.Data.Request.Count; i++)
            {
                if (Data.Data.Request[i].ForgeRequestId == ForgeRequestId)
                {
                    var item = new ForgeRequestConcrete();
                    item.FromSavedItem(Data.Data.Request[i]);
                    return item;
                }
            }
            return null;
        }

        /** Returns all ongoing forge request. */
        public List<ForgeRequest> GetAllForgeRequest()
        {
            var result = new List<ForgeRequest>();
            for (int i = 0; i < Data.Data.Request.Count; i++)
            {
                var item = new ForgeRequestConcrete();
                item.FromSavedItem(Data.Data.Request[i]);
                result.Add(item);
            }
            return result;
        }

        /** Returns previously forged item. */
        public ForgeRequest GetHistory(string ForgeRequestId)
        {
            for (int i = 0; i < Data.Data.History.Count; i++)
            {
                if (Data.Data.History[i].ForgeRequestId == ForgeRequestId)
                {
                    var item = new ForgeRequestConcrete();
                    item.FromSavedItem(Data.Data.History[i]);
                    return item;
                }
            }
            return null;
        }

        /** Returns true if specified RecipeId has previously been forged. */
        public bool RecipeHistoryExist(string RecipeId)
        {
            // Matches by RecipeId across all redeemed requests. RedeemForge uses it to grant
            // experience only for the first redemption of a recipe.
            for (int i = 0; i < Data.Data.History.Count; i++)
            {
                if (Data.Data.History[i].RecipeId == RecipeId)
                    return true;
            }
            return false;
        }

        /** Determines whether the materials suffices the recipe. Does NOT consume materials. */
        public bool ForgeRequestable(CRecipeData recipe, int count)
        {
            // The furnace level required by the recipe must not be above the current forge level.
            if (recipe.m_furnaceLevel > ForgeLevel())
                return false;
            
            // Counts requests already queued plus the count being asked for. For example, with 3
            // queued, count 2 and a limit of 4, the check fails.
            if (GetAllForgeRequest().Count + count >  MaxForgeRequest())
                return false;

            for (int i = 0; i < recipe.m_material.Count; i++)
            {
                var matItem = PlayerInfo.Inventroy.GetAItemByItemId(recipe.m_material[i].Item);
                if (matItem == null) return false;
                // Quantities scale with count: a recipe needing 2 ore with count 3 requires at
                // least 6 ore in a single inventory stack.
                if (matItem.Quantity < recipe.m_material[i].Quantity * count) return false;
            }
            return true;
        }

        /** Determines whether the materials suffices the recipe. If so, consume materials in the Inventroy and returns the new forge request. Otherwise returns null without changing Inventroy. */
        public ForgeRequest Forge(CRecipeData recipe)
        {
            // Unlike ForgeRequestable, this method looks at one batch only.
            if (recipe.m_furnaceLevel > ForgeLevel())
                return null;

            // First pass checks every material before anything is consumed, so a recipe that fails
            // part way does not leave the inventory partly reduced.
            for (int i = 0; i < recipe.m_material.Count; i++)
            {
                var matItem = PlayerInfo.Inventroy.GetAItemByItemId(recipe.m_material[i].Item);
                int have = matItem == null ? 0 : matItem.Quantity;
                // A missing item counts as 0 and fails only when the recipe needs a positive
                // quantity. An existing item fails when it holds fewer than required.
                if ((matItem != null || recipe.m_material[i].Quantity > 0) && have < recipe.m_material[i].Quantity) return null;
            }
            
            // Second pass consumes the materials and repeats the same checks against fresh
            // inventory copies.
            for (int i = 0; i < recipe.m_material.Count; i++)
            {
                var matItem = PlayerInfo.Inventroy.GetAItemByItemId(recipe.m_material[i].Item);
                if (matItem == null)
                {
                    if (recipe.m_material[i].Quantity > 0) return null;
                    continue;
                }
                if (matItem.Quantity < recipe.m_material[i].Quantity) return null;
                matItem.Quantity -= recipe.m_material[i].Quantity;
                // GetAItemByItemId returns a copy, so the reduced quantity is stored only through
                // SetItem. For example, 5 ore minus 3 saves 2.
                PlayerInfo.Inventroy.SetItem(matItem);
            }

            var forgeRequest = GetEmptyForgeRequest();
            forgeRequest.RecipeId = recipe.m_id;
            forgeRequest.Redeemed = false;
            // The recipe's time text is parsed into the duration the request must wait before it
            // can be redeemed.
            forgeRequest.TimeNeed = TimeSpan.Parse(recipe.m_time); 
            forgeRequest.TimeStart = DateTime.Now;

            forgeRequest.ForgeType = FORGE_NORMAL;

            // AddRequest assigns the id and stores the saved record, so the returned object
            // carries its new id.
            forgeRequest = AddRequest(forgeRequest);
            return forgeRequest;
        }
        
        public bool RedeemForge(ForgeRequest forgeRequest)
        {
            // Fails until the wait has passed. For example, a request started at 10:00 with 00:30
            // needed is refused before 10:30.
            if (forgeRequest.TimeStart + forgeRequest.TimeNeed > DateTime.Now) return false;

            bool found = false;
            for (int i = 0; i < Data.Data.Request.Count; i++)
            {
                // Matches the request passed in by id, because the caller holds a copy rather than
                // the stored record.
                if (Data.Data.Request[i].ForgeRequestId == forgeRequest.ForgeRequestId)
                {
                    Data.Data.Request.RemoveAt(i);
                    found = true;
                    break;
                }
            }
            // A request already redeemed or otherwise absent from the queue is refused before any
            // experience or product is granted.
            if (!found) return false;
            forgeRequest.Redeemed = true;
            // This check runs before the request is added to History. Otherwise it would always
            // find the recipe and never award the 30 exp.
            if (!RecipeHistoryExist(forgeRequest.RecipeId))
                ForgeExp += 30;
            var saveForgeRequested = new CSaveManager.Forge_SaveFile.ForgeRequest();
            ((ForgeRequestConcrete)forgeRequest).ToSavedItem(saveForgeRequested);
            Data.Data.History.Add(saveForgeRequested);
            SetDirty();
            // The product is added through the weapon inventory, which marks its own file dirty;
            // this store's dirty flag covers only forge data.
            var recipe = CDatabase.getRecipe(forgeRequest.RecipeId);
            PlayerInfo.WeaponInventory.AddWeapon(recipe.m_product);
            return true;
        }

        ForgeRequest AddRequest(ForgeRequest forgeRequest)
        {
            // g_Id is a counter kept in the forge save file. Incrementing it first makes each id
            // one above the last, so 7 becomes 8 and the id is "8".
            Data.Data.g_Id++;
            var forgeRequestConcrete = (ForgeRequestConcrete)forgeRequest;
            forgeRequestConcrete._ForgeRequestId = Data.Data.g_Id.ToString();
            var itemToAdd = new CSaveManager.Forge_SaveFile.ForgeRequest();
            forgeRequestConcrete.ToSavedItem(itemToAdd);
            SetDirty();
            Data.Data.Request.Add(itemToAdd);
            return forgeRequest;
        }


        public int MaxForgeRequest()
        {
            return Data.Data.MaxForgeRequest;
        }

        /// <summary>
        /// The setter ignores negative values and, on any accepted value, marks the cached forge
        /// level stale.
        /// </summary>
        public int ForgeExp
        {
            get { return Data.Data.ForgeExp; }
            set
            {
                if (value < 0) return;
                Data.Data.ForgeExp = value;
                _forgeDirty = true;
            }
        }

        /// <summary>
        /// Recomputes the level only after ForgeExp has changed, and otherwise returns the cached
        /// value.
        /// </summary>
        public int ForgeLevel()
        {
            if (_forgeDirty)
            {
                _forgeLevel = GetForgeLevelFromTotalExp(Data.Data.ForgeExp);
                _forgeDirty = false;
            }
            return _forgeLevel;
        }

        /// <summary>
        /// Starts true so the first ForgeLevel call computes the level from the loaded experience
        /// instead of returning the placeholder 1.
        /// </summary>
        bool _forgeDirty = true;
        int _forgeLevel = 1;

    }
    public static int GetForgeLevelFromTotalExp(int totalExp)
    {
        // Square-root curve that maps 0..10,000 forge exp to levels 1..10. For example, 2,500 exp
        // gives sqrt(0.25) = 0.5, and 0.5 * 9 + 1 = 5.5 floors to level 5.
        return Mathf.FloorToInt(Mathf.Pow((float)totalExp / (float)10000, 1f / 2f) * 9 + 1);
    }
    public static int GetTotalExplFromForgeLevel(int level)
    {
        // Inverse of GetForgeLevelFromTotalExp, rounded up. Level 5 gives (4/9)^2 * 10,000 =
        // 1975.3, which ceils to 1,976.
        return Mathf.CeilToInt(10000 * Mathf.Pow((float)(level - 1) / (float)9, 2));
    }
    CForge _forge;
    /// <summary>
    /// Created on first access and then reused, so every caller shares one forge store and its
    /// dirty flag.
    /// </summary>
    public CForge Forge { get { if (_forge == null) { _forge = new CForge(this); } return _forge; } }
    #endregion
}
