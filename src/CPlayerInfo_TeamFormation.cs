/*
 * Keeps the player's team formations in a save file. Each team is a named list of slots, and each
 * slot refers to a unit and its weapons by inventory id. GetTeam and GetAllTeam build detached
 * Team objects from the saved records, pad them to four slots and validate them. SetTeam validates
 * again and rewrites the saved record. Validation and battle-data generation look up the unit and
 * weapon stores through the global player, so those stores must be loaded before teams are read. A
 * new file starts with four empty teams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxriTro.Discription.Standard;
using UnityEngine.UI;

public partial class CPlayerInfo : MonoBehaviour
{
    public class CTeamFormation : LocalSaveClass<CSaveManager.TeamFormation_SaveFile>
    {
        /// <summary>
        /// One slot in a team. The slot's own weapon list may be empty, and in that case the unit's
        /// own weapons are used.
        /// </summary>
        public abstract class TeamUnit
        {
            public abstract Team Team { get; }
            public abstract int IndexInTeam { get; }
            public string UnitInvId;
            public List<string> WeaponInvIds = new List<string>();

            /** Returns weapons as InvIds. If WeaponInvIds is empty and UnitInvId is present, returns weapons as in unit. */
            public List<string> GetWeaponsAsInvId()
            {
                // Returns a copy, so the caller can change the list without changing the slot.
                List<string> r = new List<string>(WeaponInvIds);

                if (WeaponInvIds.Count == 0 && !string.IsNullOrEmpty(UnitInvId))
                {
                    var unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(UnitInvId);
                    r = new List<string>(unit.WeaponInvIds);
                }

                return r;
            }
            /** Returns as actions instead of InvIds. */
            public List<string> GetWeaponsAsActionId()
            {
                // Resolves the same list as GetWeaponsAsInvId, then maps each weapon inventory id
                // to its action id. Ids with no matching weapon are dropped, so the result can be
                // shorter than the list.
                List<string> r = new List<string>(WeaponInvIds);

                if (WeaponInvIds.Count == 0 && !string.IsNullOrEmpty(UnitInvId))
                {
                    var unit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(UnitInvId);
                    r = new List<string>(unit.WeaponInvIds);
                }

                var actions = new List<string>();

                for(int i=0;i<r.Count;i++)
                {
                    var weapon = CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByInvId(r[i]);
                    if (weapon != null)
                        actions.Add(weapon.ActionId);
                }

                return actions;
            }
        }
        class TeamUnitConcrete : TeamUnit
        {
            public int _IndexInTeam;
            public override int IndexInTeam { get { return _IndexInTeam; } }
            public Team _Team;
            public override Team Team { get { return _Team; } }
        }



        public abstract class Team
        {
            public abstract int Index { get; }
            public abstract string TeamName { get; set; }
            public List<TeamUnit> Units = new List<TeamUnit>();

            /// <summary>
            /// Corrects a team in place: it removes duplicate units, moves empty slots to the end,
            /// renumbers the occupied slots and drops weapons the unit's class cannot use.
            /// </summary>
            public void Validate()
            {
                // Clear unit slot if slot contains duplicates
                for (int i = 0; i < Units.Count; i++)
                {
                    for (int j = 0; j < Units.Count; j++)
                    {
                        if (i == j) continue;
                        // The later slot of each equal pair is cleared and the earlier one keeps
                        // the unit. For example, slots [A, B, A, empty] become [A, B, empty,
                        // empty].
                        if (Units[i].UnitInvId == Units[j].UnitInvId)
                        {
                            Units[j].UnitInvId = string.Empty;
                        }
                    }
                }


                // Empty slots are treated as index 1000 so they sort after every occupied slot,
                // and occupied slots keep their relative order.
                Units.Sort((a, b) =>
                {
                    var indexA = a.IndexInTeam;
                    var indexB = b.IndexInTeam;
                    if (string.IsNullOrEmpty(a.UnitInvId)) indexA = 1000;
                    if (string.IsNullOrEmpty(b.UnitInvId)) indexB = 1000;
                    return indexA.CompareTo(indexB);
                });

                for (int i = 0; i < Units.Count; i++)
                {
                    var unitInventory = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(Units[i].UnitInvId);
                    // Slots that are empty or point to a unit missing from the inventory are
                    // skipped, so they keep their old index and weapon list.
                    if (unitInventory == null) continue;
                    var unitData = CDatabase.getUnitData(unitInventory.UnitId);

                    //Validate(CorrectForErrors) unit index in array.
                    var tucon = (TeamUnitConcrete)Units[i];
                    // After the sort, an occupied slot's index is its position in the list.
                    tucon._IndexInTeam = i;

                    for (int j = 0; j < Units[i].WeaponInvIds.Count; j++)
                    {
                        var inventroyWeapon = CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByInvId(Units[i].WeaponInvIds[j]);
                        // Weapon ids that match no inventory weapon are left in place.
                        if (inventroyWeapon == null) continue;
                        var action = CDatabase.getActionData(inventroyWeapon.ActionId);

                        //If weapon is incompatable with the class, remove.
                        if (action != null && !unitData.ContainClass(action.m_desc.m_unitClass))
                        {
                            // Incompatible weapons are first blanked, so the loop indexes stay
                            // valid, and are then removed by the loop below. For example, [w1, w2]
                            // with w2 incompatible becomes [w1].
                            Units[i].WeaponInvIds[j] = string.Empty;
                        }
                    }

                    //Validate(CorrectForErrors) actionslot. Any empty slot would be removed.
                    while (Units[i].WeaponInvIds.Remove(string.Empty)) ;
                }
            }

            /** Does validation, then generates CB_TeamData */
            public CB_TeamData ToTeamData()
            {
                Validate();

                var TeamData = new CB_TeamData();
                // The team is always generated as Player1.
                TeamData.m_teamName = EB_Team.Player1;
                for (int i = 0; i < Units.Count; i++)
                {
                    if (!string.IsNullOrEmpty(Units[i].UnitInvId))
                    {
                        var invUnit = CGlobalManager.Instance.PlayerInfo.UnitInventory.GetUnitByInvId(Units[i].UnitInvId);
                        // Slots whose unit no longer exists are left out, so the battle team can
                        // have fewer units than GetTeamMemberCount reports.
                        if (invUnit == null) continue;
                        var td = new CB_TeamUnitData();
                        td.m_unitId = invUnit.UnitId;
                        td.m_level = invUnit.GetLevel();
                        // Cards are action ids and follow the fallback to the unit's own weapons
                        // when the slot has none.
                        td.m_card = Units[i].GetWeaponsAsActionId();

                        TeamData.m_unit.Add(td);
                    }
                }

                return TeamData;
            }

            /** Returns the number of active team members to be deployed. */
            public int GetTeamMemberCount()
            {
                int r = 0;
                for (int i = 0; i < Units.Count; i++)
                    if (!string.IsNullOrEmpty(Units[i].UnitInvId))
                        r++;
                return r;
            }
        }

        class TeamConcrete : Team
        {
            int _Index;
            string _TeamName;
            public override int Index { get { return _Index; } }
            public override string TeamName
            {
                get
                {
                    // An unnamed team shows a name built from its position, so index 0 reads as
                    // "Team 1". The built name is not written to the save.
                    if (string.IsNullOrEmpty(_TeamName))
                        return "Team " + (_Index + 1);
                    return _TeamName;
                }
                set
                {
                    _TeamName = value;
                }
            }

            /// <summary>
            /// Copies each saved slot, adds empty slots until there are at least four, and then
            /// validates. A loaded team can therefore differ from its saved record until it is
            /// saved again.
            /// </summary>
            public void FromSavedTeam(CSaveManager.TeamFormation_SaveFile.TeamFormationInfo savedteam, int index)
            {
                Units.Clear();
                _Index = index;
                _TeamName = savedteam.TeamName;
                //Convert directly from saveFormat to easier format.
                for (int j = 0; j < savedteam.Units.Count; j++)
                {
                    var su = savedteam.Units[j];
                    var u = new TeamUnitConcrete();
                    u._Team = this;
                    u._IndexInTeam = j;
                    u.UnitInvId = su.UnitInvId;
                    u.WeaponInvIds = new List<string>(su.WeaponInvIds);
                    Units.Add(u);
                }
                for (int j = savedteam.Units.Count; j < 4; j++)
                {
                    var u = new TeamUnitConcrete();
                    u._Team = this;
                    u._IndexInTeam = j;
                    u.UnitInvId = string.Empty;
                    u.WeaponInvIds = new List<string>();
                    Units.Add(u);
                }

                //Make sure there are no error in saved data.
                Validate();
            }
            public void ToSavedTeam(CSaveManager.TeamFormation_SaveFile.TeamFormationInfo savedteam)
            {
                // Validates first, so the saved slots are deduplicated, ordered and free of
                // incompatible weapons.
                Validate();
                savedteam.Units.Clear();
                // Writes the raw name field, so a team that is still unnamed stays unnamed in the
                // save.
                savedteam.TeamName = _TeamName;
                for (int j = 0; j < Units.Count; j++)
                {
                    var su = Units[j];
                    var u = new CSaveManager.TeamFormation_SaveFile.UnitFormationInfo();
                    u.UnitInvId = su.UnitInvId;
                    u.WeaponInvIds = new List<string>(su.WeaponInvIds);
                    savedteam.Units.Add(u);
                }
            }
        }

        public CTeamFormation(CPlayerInfo pi) : base(pi) { }
        /// <summary>
        /// Each call builds a new Team from the saved record. Changes take effect only when passed
        /// to SetTeam.
        /// </summary>
        public Team GetTeam(int index)
        {
            if (index < GetTeamCount())
            {
                var t = new TeamConcrete();
                t.FromSavedTeam(Data.Data.Teams[index], index);
                return t;
            }
            return null;
        }

        public List<Team> GetAllTeam()
        {
            List<Team> r = new List<Team>();
            for (int i = 0; i < Data.Data.Teams.Count; i++)
            {
                var t = new TeamConcrete();
                t.FromSavedTeam(Data.Data.Teams[i], i);
                r.Add(t);
            }
            return r;
        }

        public void SetTeam(Team team)
        {
            // A team whose index is not below the stored team count is ignored, and the dirty flag
            // stays unchanged.
            if (team.Index < GetTeamCount())
            {
                var tc = (TeamConcrete)team;
                tc.ToSavedTeam(Data.Data.Teams[team.Index]);
                SetDirty();
            }
        }

        public int GetTeamCount()
        {
            return Data.Data.Teams.Count;
        }

        /// <summary>
        /// A new formation file starts with four empty team records, so indexes 0 to 3 are valid
        /// from the first load.
        /// </summary>
        public override CSaveManager.TeamFormation_SaveFile Init()
        {
            var tf = base.Init();
            tf.Teams = new List<CSaveManager.TeamFormation_SaveFile.TeamFormationInfo>();
            tf.Teams.Add(new CSaveManager.TeamFormation_SaveFile.TeamFormationInfo());
            tf.Teams.Add(new CSaveManager.TeamFormation_SaveFile.TeamFormationInfo());
            tf.Teams.Add(new CSaveManager.TeamFormation_SaveFile.TeamFormationInfo());
            tf.Teams.Add(new CSaveManager.TeamFormation_SaveFile.TeamFormationInfo());
            return tf;
        }
    }
    CTeamFormation _TeamFormation;
    public CTeamFormation TeamFormation { get { if (_TeamFormation == null) { _TeamFormation = new CTeamFormation(this); } return _TeamFormation; } }
}
