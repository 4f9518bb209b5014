/*
 * Moves this object smoothly toward the location last given to setLoc, clearing the particle
 * system on the first call.
 */
using UnityEngine;

public class CBFI_Cursor : MonoBehaviour
{
    public ParticleSystem gridps;
    Vector3 targetLoc = new Vector3(999, 999, 999);

    public void setLoc(Vector3 loc)
    {
        if (targetLoc.y == 999)
            gridps.Clear();

        targetLoc = loc;
    }

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, targetLoc, 30 * Time.deltaTime);
    }
}
