/*
 * Keeps the player's owned units in a save file. Each unit has a unit id, total experience and a
 * list of weapon inventory ids. Readers return detached copies, and SetUnit writes a changed copy
 * back by inventory id. AddUnit registers a new unit in three stores in a fixed order: it creates
 * a general inventory record to get the id, creates the default weapons in the weapon inventory,
 * and then stores the unit record. Each of the three stores marks its own file dirty and must be
 * saved separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxriTro.Discription.Standard;
using UnityEngine.UI;

public partial class CPlayerInfo : MonoBehaviour
{
    public class CUnitInventory : LocalSaveClass<CSaveManager.UnitInventory_SaveFile>
    {
        public abstract class Unit
        {
            private int _totalExp = 0;
            public string UnitId;
            /** Not necessary but useful to know what is the maximum possible level. */
            public int MaxLevel = 34;
            public int TotalExp
            {
                get
                {
                    return _totalExp;
                }
                set
                {
                    _totalExp = value;
                    // Keeps experience between 0 and one above the minimum for MaxLevel. With
                    // MaxLevel 34 that is 370,371 + 1 = 370,372, which still maps to level 34.
                    _totalExp = Mathf.Clamp(_totalExp, 0, GetTotalExplFromLevel(MaxLevel) + 1);
                }
            }
            public abstract string InvId { get; }
            public List<string> WeaponInvIds = new List<string>();
            public int GetLevel()
            {
                return GetUnitLevelFromTotalExp(TotalExp);
            }
        }

        class UnitConcrete : Unit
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
            /// TotalExp is assigned through its setter, so saved experience outside the range is
            /// clamped when the unit is loaded.
            /// </summary>
            public void FromSavedUnit(CSaveManager.UnitInventory_SaveFile.Unit savedunit)
            {
                _InvId = savedunit.InvId;
                UnitId = savedunit.UnitId;
                TotalExp = savedunit.TotalExp;
                // The weapon list is copied, so changes to the unit do not reach the save record
                // until SetUnit.
                WeaponInvIds = new List<string>(savedunit.WeaponInvIds);
            }
            public void ToSavedUnit(CSaveManager.UnitInventory_SaveFile.Unit saveunit)
            {
                saveunit.UnitId = UnitId;
                saveunit.InvId = InvId;
                saveunit.TotalExp = TotalExp;
                saveunit.WeaponInvIds = new List<string>(WeaponInvIds);
            }
        }

        public CUnitInventory(CPlayerInfo pi) : base(pi) { }
        public Unit[] GetAllUnit()
        {
            List<Unit> r = new List<Unit>();
            for (int i = 0; i < Data.Data.Units.Count; i++)
            {
                var u = Data.Data.Units[i];
                var unit = new UnitConcrete();
                unit.FromSavedUnit(u);
                r.Add(unit);
            }
            return r.ToArray();
        }

        public Unit GetUnitByInvId(string InvId)
        {
            // A null or empty id returns null at once. Team slots depend on this to treat empty
            // slots as having no unit.
            if (string.IsNullOrEmpty(InvId)) return null;
            for (int i = 0; i < Data.Data.Units.Count; i++)
            {
                if (Data.Data.Units[i].InvId == InvId)
                {
                    var u = Data.Data.Units[i];
                    var unit = new UnitConcrete();
                    unit.FromSavedUnit(u);
                    return unit;
                }
            }
            return null;
        }

        public Unit GetUnitByUnitId(string UnitId)
        {
            if (string.IsNullOrEmpty(UnitId)) return null;
            for (int i = 0; i < Data.Data.Units.Count; i++)
            {
                if (Data.Data.Units[i].UnitId == UnitId)
                {
                    var u = Data.Data.Units[i];
                    var unit = new UnitConcrete();
                    unit.FromSavedUnit(u);
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// Only an existing record with the same InvId is overwritten. An unknown unit is ignored
        /// and the dirty flag is not set.
        /// </summary>
        public void SetUnit(Unit unit)
        {
            for (int i = 0; i < Data.Data.Units.Count; i++)
            {
                if (Data.Data.Units[i].InvId == unit.InvId)
                {
                    var unitconcrete = (UnitConcrete)unit;
                    unitconcrete.ToSavedUnit(Data.Data.Units[i]);
                    SetDirty();
                    break;
                }
            }
        }

        public Unit AddUnit(string UnitId)
        {
            // A unit id that is already owned returns the existing unit, so this path never
            // creates a second copy of the same unit.
            var unit = GetUnitByUnitId(UnitId);
            if (unit != null)
                return unit;

            var invItem = PlayerInfo.Inventroy.GetEmptyItemTemplate();
            invItem.ItemId = UnitId;
            invItem.Type = CInventroy.INVENTORY_TYPE_UNIT;
            invItem.Quantity = 1;
            // The unit's inventory id is the id of this new inventory record, so it comes from the
            // general inventory's counter.
            invItem = PlayerInfo.Inventroy.AddItem(invItem);

            var u = new UnitConcrete();
            u._InvId = invItem.InvId;
            u.UnitId = UnitId;

            var unitData = CDatabase.getUnitData(UnitId);
            // The unit data lists its starting weapons as action ids, and each one is added
            // through the weapon inventory in list order.
            var defWeapons = unitData.m_param.GetArray("DefWeapons");
            u.WeaponInvIds.Clear();
            for (int i = 0; i < defWeapons.Count; i++)
            {
                var weapon = PlayerInfo.WeaponInventory.AddWeapon(defWeapons[i].String);
                u.WeaponInvIds.Add(weapon.InvId);
            }

            var addUnit = new CSaveManager.UnitInventory_SaveFile.Unit();
            // The unit record is saved only after its weapons exist, so its weapon ids always
            // refer to stored weapons.
            u.ToSavedUnit(addUnit);
            Data.Data.Units.Add(addUnit);
            SetDirty();
            return u;
        }
    }
    CUnitInventory _UnitInventory;
    public CUnitInventory UnitInventory { get { if (_UnitInventory == null) { _UnitInventory = new CUnitInventory(this); } return _UnitInventory; } }
}
