/*
 * Stages a victory pose. SetCamera reparents an outside camera under the pose's reference camera,
 * placing it at a fixed offset and copying the reference lens settings. Play hides the object for
 * one frame, then re-enables its animator and shows the object again.
 */
using System.Collections;
using UnityEngine;

public class CBR_VictoryPose : MonoBehaviour
{

    public Animator Animator;
    public Camera CameraTrs;
    public Transform WeaponTrs;

    private Camera maincamera;

    public void SetCamera( Camera cam )
    {
        maincamera = cam;
        cam.transform.parent = CameraTrs.transform;
        cam.transform.localPosition = new Vector3( 0.25f, 0, 0 );
        cam.transform.localScale = Vector3.one;
        cam.transform.localRotation = Quaternion.identity;

        cam.fieldOfView = CameraTrs.fieldOfView;
        cam.nearClipPlane = CameraTrs.nearClipPlane;
        cam.farClipPlane = CameraTrs.farClipPlane;
    }

    public IEnumerator Play()
    {
        gameObject.SetActive( false );
        // Waiting one frame while inactive means the object goes through a full disable and enable
        // cycle before the animator is switched on.
        yield return 0;
        if ( Animator != null ) Animator.enabled = true;
        gameObject.SetActive( true );
    }

}
