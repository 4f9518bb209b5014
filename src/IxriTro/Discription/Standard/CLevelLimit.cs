/*
 * Decides whether a level meets a limit written as text. Empty text means no limit, a single
 * number is an inclusive minimum, and "a~", "~b" and "a~b" give open or closed inclusive ranges.
 * Text that cannot be parsed lets every level pass.
 */
using System;
using UnityEngine;

namespace IxriTro.Discription.Standard
{
    [Serializable]
    public class CLevelLimit
    {
        [CSONSerialization("Level")]
        public string Level = string.Empty;

        public bool Available(int clevel)
        {
            if (string.IsNullOrEmpty(Level))
                return true;
            int leveLimit = int.MaxValue;
            // A lone number is a minimum. With "5", level 4 fails and level 5 passes.
            if (int.TryParse(Level.Trim(), out leveLimit))
            {
                if (leveLimit > clevel)
                    return false;
                else
                    return true;
            }
            // More than one tilde gives more than two pieces, which skips the range checks and
            // ends in true.
            string[] spliter = Level.Trim().Split('~');

            //for example: "1~", 從1級開始都可裝備
            //反之"~1", 從1級開始"以下"裝備
            if (spliter.Length == 2)
            {
                int min = int.MaxValue;
                int max = int.MinValue;
                // With "3~", only the lower bound applies: level 2 fails and level 3 passes.
                if (string.IsNullOrEmpty(spliter[1].Trim()))
                {
                    if (int.TryParse(spliter[0].Trim(), out min))
                    {
                        if (min > clevel)
                            return false;
                        else
                            return true;
                    }
                }
                else if (string.IsNullOrEmpty(spliter[0].Trim()))
                {
                    // With "~10", only the upper bound applies: level 11 fails and level 10
                    // passes.
                    if (int.TryParse(spliter[1].Trim(), out max))
                    {
                        if (max < clevel)
                            return false;
                        else
                            return true;
                    }
                }
                else
                {
                    if (int.TryParse(spliter[0].Trim(), out min) && int.TryParse(spliter[1].Trim(), out max))
                    {
                        // Reversed bounds are swapped, so "10~3" acts like "3~10" and level 7
                        // passes.
                        if (min > max)
                        {
                            int t = max;
                            max = min;
                            min = t;
                        }

                        if (clevel >= min && clevel <= max)
                            return true;
                        else
                            return false;
                    }
                }
            }

            // Unparsed forms pass. For example, "~" splits into two empty pieces, its parse fails,
            // and it reaches here.
            return true;
        }
    }
}
