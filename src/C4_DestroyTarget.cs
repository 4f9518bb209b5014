/*
 * Public wrappers that call Destroy on a given object or on this component's own GameObject.
 */
using UnityEngine;

public class C4_DestroyTarget : MonoBehaviour
{
	public C4_DestroyTarget () { }

    public void DestroyTarget(Object target)
    {
        Destroy(target);
    }
    
    public void DestroySelfGameObject()
    {
        Destroy(gameObject);
    }
}
