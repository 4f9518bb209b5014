/*
 * Keeps the player's general inventory in its own save file as a list of records, each with an
 * inventory id, an item id, a type and a quantity. Readers return detached copies. Changes reach
 * the save data only through SetItem or AddItem, which also mark the file dirty. AddItem hands out
 * ids from the file's counter, and the unit and weapon stores also use it to get their ids.
 */
using System;
using UnityEngine;
using IxriTro.Discription.Standard;
using UnityEngine.UI;

public partial class CPlayerInfo : MonoBehaviour
{
    public class CInventroy : LocalSaveClass<CSaveManager.Inventory_SaveFile>
    {
        /// <summary>
        /// Public view of an inventory record. InvId stays empty until AddItem assigns it, and
        /// SetItem uses that emptiness to tell new items from stored ones.
        /// </summary>
        public abstract class Item
        {
            public abstract string InvId { get; }

            public string Type;
            public string ItemId;
            public int Quantity = 1;
        }
        class ItemConcrete : Item
        {
            public string _InvId;
            public override string InvId { get { return _InvId; } }

            public void FromSavedItem(CSaveManager.Inventory_SaveFile.Item saveitem)
            {
                _InvId = saveitem.InvId;
                ItemId = saveitem.ItemId;
                Type = saveitem.Type;
                Quantity = saveitem.Quantity;
            }

            public void ToSavedItem(CSaveManager.Inventory_SaveFile.Item saveitem)
            {
                saveitem.InvId = InvId;
                saveitem.ItemId = ItemId;
                saveitem.Type = Type;
                saveitem.Quantity = Quantity;
            }
        }

        public const string INVENTORY_TYPE_UNIT = "unit";
        public const string INVENTORY_TYPE_WEAPON = "weapon";
        public const string INVENTORY_TYPE_ITEM = "item";
        public const string INVENTORY_TYPE_FLAG = "flag";
        public CInventroy(CPlayerInfo pi) : base(pi) { }

        /// <summary>
        /// Returns a blank item with no InvId. Passing it to SetItem or AddItem stores it as a new
        /// record.
        /// </summary>
        public Item GetEmptyItemTemplate()
        {
            var item = new ItemConcrete();

            return item;
        }

        /// <summary>
        /// Looks up by unique inventory id and returns a copy, or null when nothing matches.
        /// </summary>
        public Item GetItem(string invId)
        {
            for (int i = 0; i < Data.Data.Items.Count; i++)
            {
                if (Data.Data.Items[i].InvId == invId)
                {
                    var item = new ItemConcrete();
                    item.FromSavedItem(Data.Data.Items[i]);
                    return item;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns a copy of the first record with this ItemId, whatever its quantity. Later
        /// records with the same ItemId are not seen.
        /// </summary>
        public Item GetAItemByItemId(string itemId)
        {
            for (int i = 0; i < Data.Data.Items.Count; i++)
            {
                if (Data.Data.Items[i].ItemId == itemId)
                {
                    var item = new ItemConcrete();
                    item.FromSavedItem(Data.Data.Items[i]);
                    return item;
                }
            }

            return null;
        }
        /// <summary>
        /// Adds count to the existing stack, or creates a new record with only ItemId and Quantity
        /// set. The work goes through the global player's inventory rather than this instance.
        /// </summary>
        public void AddItem(string itemId, int count)
        {
            var itemInv = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId(itemId);
            if (itemInv == null)
            {
                itemInv = CGlobalManager.Instance.PlayerInfo.Inventroy.GetEmptyItemTemplate();
                itemInv.ItemId = itemId;
                itemInv.Quantity = count;
            }
            else
                itemInv.Quantity += count;
            CGlobalManager.Instance.PlayerInfo.Inventroy.SetItem(itemInv);
        }

        /// <summary>
        /// Each call creates a new record, even when the ItemId already exists. For example, with
        /// the counter at 7 the item receives InvId "8".
        /// </summary>
        public Item AddItem(Item item)
        {
            Data.Data.g_Id++;
            var item_concrete = (ItemConcrete)item;
            item_concrete._InvId = Data.Data.g_Id.ToString();
            var itemToAdd = new CSaveManager.Inventory_SaveFile.Item();
            item_concrete.ToSavedItem(itemToAdd);
            Data.Data.Items.Add(itemToAdd);
            SetDirty();
            return item;
        }

        public void SetItem(Item item)
        {
            // An item without an InvId has never been stored, so it is appended with a new id.
            if (string.IsNullOrEmpty(item.InvId))
            {
                AddItem(item);
            }
            else
            {
                // Overwrites the stored record whose InvId matches. If no record matches, nothing
                // is saved and the dirty flag is not set.
                for (int i = 0; i < Data.Data.Items.Count; i++)
                {
                    if (Data.Data.Items[i].InvId == item.InvId)
                    {
                        var item_concreate = (ItemConcrete)item;
                        item_concreate.ToSavedItem(Data.Data.Items[i]);
                        SetDirty();
                        break;
                    }
                }
            }
        }

        public bool ItemExist(string id)
        {
            for (int i = 0; i < Data.Data.Items.Count; i++)
            {
                // Unlike GetAItemByItemId, a record with zero or negative quantity does not count
                // as owned.
                if (Data.Data.Items[i].ItemId == id && Data.Data.Items[i].Quantity > 0) return true;
            }
            return false;
        }
    }
    CInventroy _Inventroy;
    public CInventroy Inventroy { get { if (_Inventroy == null) { _Inventroy = new CInventroy(this); } return _Inventroy; } }
}
