// The battle's field parts on the battle system, the unit and weapon models, the action node views and the result, for the scene builders.
using UnityEngine;

public static partial class Scenes
{
    // The battle system's preloader (CAssetPreloader), which the battle runs before its setup and
    // clears on the way to the result: the field's prefabs, each made and dropped once.
    static void Preloader(GameObject system)
    {
        system.AddComponent<CAssetPreloader>().ids = new[] { "_fi_FieldUnitRoot", "_anv_circle", "_anv_line", "_anv_single", "_effect_HitEffect" };
    }

    // A unit model's face on its mesh (the hit swaps in the view asset's "Damaged" face, blank,
    // until the hit motion ends), a head the hair's spring keeps out of (a ball below the hair's
    // root, which it touches), and the helper that spawns the part the unit's row names
    // ("GeneratePrefabId": the enemy's, blank) on the model's root.
    static void UnitParts(GameObject prefab, GameObject root, GameObject mesh)
    {
        mesh.AddComponent<C4_CharFaceAnimationController>();
        var reference = prefab.GetComponent<CB_UnitViewRef>();
        reference.UnitViewAsset = Named(ScriptableObject.CreateInstance<CB_UnitViewAsset>(), "_uva" + prefab.name.Substring(5));
        reference.UnitViewAsset.Faces.Add(new CB_UnitViewAsset.FaceData { FaceName = CB_UnitViewAsset.FaceData.FACE_DAMAGED, Texture = Named(new Texture2D(1, 1), "_face" + prefab.name.Substring(5) + "_Damaged") });
        var head = Child(root, "Head").AddComponent<IxriTro.SpringCollider>();
        head.transform.localPosition = new Vector3(0, 1.3f, 0);
        head.radius = 0.2f;
        prefab.GetComponent<IxriTro.SpringManager>().colliders = new[] { head };
        prefab.AddComponent<CB_UnitView_EmptyHelper>().UnitViewRef = reference;
    }

    // A weapon model's mesh (CB_Weapon), which the move's ghost of its holder takes in its own
    // colour; the bow's root part (CB_WeaponAttachment) leaves it for the bone that holds it.
    static void WeaponParts(GameObject model)
    {
        model.AddComponent<CB_Weapon>().MeshRenderer = model.GetComponent<MeshRenderer>();
        if (model.name == "_wp_bow")
            model.AddComponent<CB_WeaponAttachment>().moveToRoot = Child(model, "Root");
    }

    // The single-target view's arrows at the ends of its lines, which bob along their pointers.
    static CB_ANV_Single Arrows(CB_ANV_Single view)
    {
        foreach (var line in new[] { view.m_actionLineNormal, view.m_actionLineError })
            Child(line.m_pointer.gameObject, "Arrow").AddComponent<CB_ANVComponent_ActionLineSet_Arrow>();
        return view;
    }

    // The result's weapon card (drawn on the UI canvas) in its right panel, which pops in from
    // nothing.
    static void WeaponViews(CBR_Manager result)
    {
        var view = Wire(Child(result.RightPanel.gameObject, "WeaponView").AddComponent<CB_WeaponView_Canvas>());
        view.transform.localScale = Vector3.zero;
        result.weaponViews.Add(view);
    }
}
