/*
 * Carries an animation asset and an optional ActionAnimationId, which the reader follows to
 * database records instead of using the asset.
 */
using UnityEngine;

namespace IxriTro.Discription.Standard
{
    public class CB_AnimationData
    {
        [CSONSerialization("AssetId")]
        public GameObject AnimationAsset;

        [CSONSerialization("ActionAnimationId")]
        public string ActionAnimationId;
    }
}
