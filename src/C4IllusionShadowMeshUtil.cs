/*
 * Helpers that turn a unit's view into a static copy drawn with one material: they swap attachment
 * materials and disable animation, graphics, spring, LOD and shadow parts.
 */
using UnityEngine;

public static class C4IllusionShadowMeshUtil {

    /// <summary>
    /// Returns the attachment's CB_Weapon after all its renderer slots take targetMaterial.
    /// Otherwise, if the attachment has a C4_WeaponGraphicsController, that controller is disabled
    /// and its switch vfx destroyed, and null is returned. Null also comes back when part has no
    /// attachment.
    /// </summary>
    public static CB_Weapon changeAttachmentToTargetMaterial(CB_AnimationHelper animHelper, CB_HierarchyHelper.Part part, Material targetMaterial) {
        var targetAttachment = animHelper.GetAttachment(part);
        if (targetAttachment != null) {
            CB_Weapon weaponComponent = targetAttachment.GetComponent<CB_Weapon>();
            if (weaponComponent != null) {
                changeRendererMaterialListToTargetMat(weaponComponent.MeshRenderer, targetMaterial);
                return weaponComponent;
            }
            C4_WeaponGraphicsController weaponGraphicsController = targetAttachment.GetComponent<C4_WeaponGraphicsController>();
            if (weaponGraphicsController != null) {
                weaponGraphicsController.enabled = false;
                weaponGraphicsController.StopAllSwitchWeaponVfxNow();
            }
        }
        return null;
    }

    public static void changeRendererMaterialListToTargetMat(Renderer renderer, Material targetMaterial) {
        // renderer.materials returns an array copy, so every slot is overwritten and the array is
        // written back through the setter; the slot count stays the same.
        Material[] materialList = renderer.materials;
        for (int i = 0; i < materialList.Length; i++) {
            materialList[i] = targetMaterial;
        }
        renderer.materials = materialList;
    }

    public static void DisableAllUselessComponentAndGameObjects(CB_UnitViewRef unitViewRef) {
        unitViewRef.animationHelper.animator.enabled = false;
        unitViewRef.animationHelper.enabled = false;
        unitViewRef.graphicController.enabled = false;
        if (unitViewRef.springManager) {
            unitViewRef.springManager.enabled = false;
        }
        if (unitViewRef.lodController) {
            // The LOD controller sets the fastest LOD, then disables itself, so the copy stays at
            // that LOD.
            unitViewRef.lodController.ApplyFastestLodToRendererThenDisableSelf();
        }
        unitViewRef.circlarShadowMeshScript.gameObject.SetActive(false);
        unitViewRef.animationSequenceManager.gameObject.SetActive(false);
    }
}
