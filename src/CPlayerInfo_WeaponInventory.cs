/*
 * Keeps the player's weapons in a save file, each record holding an inventory id and the action id
 * it grants. Readers return detached WeaponConcrete copies, and SetWeapon writes a changed copy
 * back. AddWeapon takes each new weapon's id from a matching general inventory record of type
 * weapon. Unlimited-stock weapons are created only once per action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxriTro.Discription.Standard;
using UnityEngine.UI;

public partial class CPlayerInfo : MonoBehaviour
{
    public class CWeaponInventory : LocalSaveClass<CSaveManager.WeaponInventory_SaveFile>
    {
        public abstract class Weapon
        {
            public abstract string InvId { get; }
            public string ActionId;
        }

        public class WeaponConcrete : Weapon
        {
            public string _InvId;
            public override string InvId
            {
                get
                {
                    return _InvId;
                }
            }

            /// <summary>
            /// Writes both fields into an existing saved record. FromSavedWeapon below does the
            /// reverse.
            /// </summary>
            public void ToSavedWeapon(CSaveManager.WeaponInventory_SaveFile.Weapon saveweapon)
            {
                saveweapon.InvId = _InvId;
                saveweapon.ActionId = ActionId;
            }
            public void FromSavedWeapon(CSaveManager.WeaponInventory_SaveFile.Weapon saveweapon)
            {
                _InvId = saveweapon.InvId;
                ActionId = saveweapon.ActionId;
            }
        }

        public CWeaponInventory(CPlayerInfo pi) : base(pi) { }
        /// <summary>
        /// Returns a copy of the weapon with this inventory id, or null. Team validation and action
        /// lookup rely on the null to skip stale ids.
        /// </summary>
        public Weapon GetWeaponByInvId(string invid)
        {
            for (int i = 0; i < Data.Data.Weapons.Count; i++)
            {
                if (Data.Data.Weapons[i].InvId == invid)
                {
                    var w = new WeaponConcrete();
                    w.FromSavedWeapon(Data.Data.Weapons[i]);
                    return w;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns copies of every weapon granting this action. The array is empty when the player
        /// has none.
        /// </summary>
        public Weapon[] GetWeaponByActionId(string actionid)
        {
            List<Weapon> r = new List<Weapon>();
            for (int i = 0; i < Data.Data.Weapons.Count; i++)
            {
                if (Data.Data.Weapons[i].ActionId == actionid)
                {
                    var w = new WeaponConcrete();
                    w.FromSavedWeapon(Data.Data.Weapons[i]);
                    r.Add(w);
                }
            }
            return r.ToArray();
        }
        public bool WeaponExist(string actionId)
        {
            for (int i = 0; i < Data.Data.Weapons.Count; i++)
            {
                if (Data.Data.Weapons[i].ActionId == actionId) return true;
            }
            return false;
        }
        /// <summary>
        /// Overwrites the record with the same InvId. An unknown weapon is ignored and the dirty
        /// flag is not set.
        /// </summary>
        public void SetWeapon(Weapon weapon)
        {
            var wc = (WeaponConcrete)weapon;
            for (int i = 0; i < Data.Data.Weapons.Count; i++)
            {
                if (Data.Data.Weapons[i].InvId == wc.InvId)
                {
                    wc.ToSavedWeapon(Data.Data.Weapons[i]);
                    SetDirty();
                    break;
                }
            }
        }

        public Weapon AddWeapon(string actionId)
        {
            var actionData = CDatabase.getActionData(actionId);
            var weaponData = CActionReader.ReadWeaponData(actionData);

            // Unlimited-stock weapons are shared: when the action is already owned, the first
            // existing copy is returned and nothing new is stored.
            if (weaponData.UnlimitedStock)
            {
                var previousWeapon = GetWeaponByActionId(actionId);
                if (previousWeapon.Length > 0)
                    return previousWeapon[0];
            }


            var invItem = PlayerInfo.Inventroy.GetEmptyItemTemplate();
            invItem.ItemId = actionId;
            invItem.Type = CInventroy.INVENTORY_TYPE_WEAPON;
            invItem.Quantity = 1;
            // The weapon's id comes from this new general inventory record, so the inventory gains
            // one record for each weapon created.
            invItem = PlayerInfo.Inventroy.AddItem(invItem);

            var w = new WeaponConcrete();
            w._InvId = invItem.InvId;
            w.ActionId = actionId;

            var ww = new CSaveManager.WeaponInventory_SaveFile.Weapon();
            w.ToSavedWeapon(ww);
            Data.Data.Weapons.Add(ww);
            SetDirty();
            return w;
        }
    }
    CWeaponInventory _WeaponInventory;
    public CWeaponInventory WeaponInventory { get { if (_WeaponInventory == null) { _WeaponInventory = new CWeaponInventory(this); } return _WeaponInventory; } }
}
