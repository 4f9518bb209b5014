/*
 * Rolls item drops for a unit and keeps a running tally of rewards. AddRewardItemsToRewardBox
 * reads a drop table from the unit's status CSON and skips entries whose level limit rejects the
 * unit's Level, which defaults to 1. It turns each remaining Chance into a count and adds the
 * results to the reward box held by the CB_Manager singleton. AddItemToRewardBox sums counts per
 * item id, and GetItemList copies the tally out as RewardItem entries.
 */
using IxriTro.Discription.Standard;
using UnityEngine;
using System.Collections.Generic;

[SerializeField]
public class CB_RewardBox
{
    Dictionary<string, int> RewardBox = new Dictionary<string, int>();
    public void AddItemToRewardBox(string ItemId, int count)
    {
        // A repeated item id adds to its existing count, and a new id starts at the given count.
        if (RewardBox.ContainsKey(ItemId))
        {
            RewardBox[ItemId] += count;
        }
        else
        {
            RewardBox[ItemId] = count;
        }
    }
    public List<RewardItem> GetItemList()
    {
        List<RewardItem> list = new List<RewardItem>();
        foreach (var item in RewardBox)
        {
            var reward = new RewardItem();
            reward.ItemId = item.Key;
            reward.Count = item.Value;
            list.Add(reward);
        }
        return list;
    }
    private class DropItem
    {
        public string Item;
        public float Chance;
        public string Level;
    }
    private class DropTable
    {
        public List<DropItem> Drops = new List<DropItem>();
    }
    public class RewardItem
    {
        public string ItemId;
        public int Count;
    }
    public static void AddRewardItemsToRewardBox(CB_UnitObject unit)
    {
        var dropTable = CSON.FromCSON<DropTable>(unit.m_status);
        List<RewardItem> rewardItems = new List<RewardItem>();
        for(int i=0;i<dropTable.Drops.Count;i++)
        {
            CLevelLimit levelLimit = new CLevelLimit();
            levelLimit.Level = dropTable.Drops[i].Level;
            if (!levelLimit.Available(unit.m_status.GetInt("Level", 1)))
                continue;
            //static Drops
            int count = Mathf.FloorToInt(dropTable.Drops[i].Chance / 100);

            //random Drops
            float randomchance = (dropTable.Drops[i].Chance % 100) / 100;
            // The leftover percent is the odds of one extra copy: 250 leaves 50, which is a 0.5
            // probability, so the result is 2 or 3. A leftover of 0 never adds a copy, and an
            // entry with a final count of 0 is dropped.
            if (randomchance > Random.value)
                count++;

            if (count>0)
            {
                var rewardItem = new RewardItem();
                rewardItem.ItemId = dropTable.Drops[i].Item;
                rewardItem.Count = count;
                rewardItems.Add(rewardItem);
            }
        }
        // Rolls are collected first and only then added to the shared reward box.
        for(int i=0;i<rewardItems.Count;i++)
        {
            CSingleton<CB_Manager>.Instance.RewardBox.AddItemToRewardBox(rewardItems[i].ItemId, rewardItems[i].Count);
        }
    }
}
