/*
 * Operating modes and frame rate severity levels, both stored as bytes.
 */
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode : byte { Disabled, Background, Normal }
    public enum FPSLevel : byte { Normal, Warning, Critical }
}
