/*
 * Drives a main action line and its shadow line, plus an arrow pointer and its shadow, from a
 * start and target point. SetMode chooses flat or arced lines and whether the pointer is shown.
 * Set then lifts and trims the endpoints, calls Set on both lines, hides both lines for spans
 * under 0.3, and places and orients the pointer at the trimmed line end. In the arced mode Set
 * reads the main line's curve helpers, which use the height left by that line's previous Set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CB_ANVComponent_ActionLineSet : MonoBehaviour
{
    public CB_ANVComponent_ActionLine m_ActionLine;
    public CB_ANVComponent_ActionLine m_ActionLineShadow;

    public Transform   m_pointer;
    public Transform   m_pointerShadow;

    public bool        _flat = true;
    public bool        _single = true;

    public Vector3 start;
    public Vector3 end;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetMode(bool flat,bool showPointer)
    {
        if(flat)
        {
            m_ActionLine._flat = true;
            m_ActionLineShadow._flat = true;
            // Set overwrites this multiplier again (1 when flat, 0.9 for an arc with a pointer),
            // so this value lasts only until the next Set.
            m_ActionLine._heightMultipler = 0.4f;
        }
        else
        {
            m_ActionLine._flat = false;
            m_ActionLine._heightMultipler = 1;
            m_ActionLineShadow._flat = false;
        }

        _flat = flat;
        _single = showPointer;
    }

    public void Set(Vector3 origin,Vector3 target)
    {

        //以目标为方向
        Vector3 dir = target - origin;
        // A zero span is replaced by a fixed axis, so the pointer rotations below get a non-zero
        // forward vector.
        if (dir.magnitude == 0)
        {
            dir = new Vector3(1, 0, 0);
        }

        start = origin;
        end = target;

        float length = (target - origin).magnitude;

        // direction holds the unnormalised span here; every branch that later uses it for the
        // pointer replaces it first.
        Vector3 direction = dir;
        dir.Normalize();

        //起始点
        origin = origin + (target - origin).normalized * 0.1f;

        Vector3 startPnt = origin;
        Vector3 startPntShadow = origin;
        //终止点
        Vector3 endPnt = target;
        Vector3 endPntShadow = target;

        if(!_flat)
        {
            startPnt = startPnt + dir * 0.1f;
            startPntShadow = startPntShadow + dir * 0.1f;
            // Only the main line is raised; the shadow line keeps the given height.
            startPnt = startPnt + new Vector3(0,0.8f,0);
            if(_single)
            {
                endPnt = endPnt + new Vector3(0,0.8f,0);
                m_ActionLine._heightMultipler = 0.9f;
                // Aims from the curve point at parameter 0.6 toward the raised end. The main line
                // is then shortened 0.3 along that direction so that it meets the pointer.
                float arclength = m_ActionLine.getArcLength(1,1) * length;
                float x = m_ActionLine.getSameArcLengthForXDir(0.6f,1);
                float h = m_ActionLine.getHeight(x,1);
                direction = (endPnt - (startPnt + dir * x * length + new Vector3(0,h,0)));
                direction = direction.normalized;
                // The shadow line stops 0.3 short, where the shadow pointer is placed.
                endPntShadow = endPntShadow - dir * 0.3f;
            }

        }
        else
        {
            m_ActionLine._heightMultipler = 1;
            startPnt = startPnt + new Vector3(0,0.4f,0);
            endPnt = endPnt + new Vector3(0,0.4f,0);
            // A zero direction makes the shortening below a no-op, so the main line ends exactly
            // at endPnt.
            direction = Vector3.zero;
            if(_single)
            {
                startPnt = startPnt + dir * 0.15f;
                startPntShadow = startPntShadow + dir * 0.15f;

                endPnt = endPnt - dir * 0.5f;
                endPntShadow = endPntShadow - dir * 0.5f;
            }
        }


        //为很短的时候不显示锥形尾部
        if(_single && length < 0.3f)
        {
            m_ActionLine.gameObject.SetActive(false);
            m_ActionLineShadow.gameObject.SetActive(false);
            direction = dir;
        }
        else
        {
            m_ActionLine.gameObject.SetActive(true);
            m_ActionLineShadow.gameObject.SetActive(true);
            if(_single)
            {
                m_ActionLine.Set(startPnt,endPnt - direction * 0.3f);
            }
            else
            {
                m_ActionLine.Set(startPnt,endPnt);
            }

            m_ActionLineShadow.Set(startPntShadow,endPntShadow);
        }



        //很短不显示
        if(length < 0.3f)
        {
            m_ActionLine.gameObject.SetActive(false);
            m_ActionLineShadow.gameObject.SetActive(false);
        }

        if(_single)
        {
            //箭头位置朝向
            Vector3 campos = CSingleton<CB_Camera>.Instance.mainCamera.transform.position;
            m_pointerShadow.gameObject.SetActive(true);
            m_pointer.gameObject.SetActive(true);

            if(length > 0.3f)
            {
                m_pointer.transform.position = endPnt - direction * 0.3f;
            }
            else
            {
                if(_flat)
                {
                    // Short spans offset the pointer along a fixed tilted direction. When flat,
                    // the rotation below still uses dir.
                    direction = new Vector3(1,-0.5f,0).normalized;
                    m_pointer.transform.position = endPnt + direction * 0.1f + new Vector3(0,0.2f,0);
                }
                else
                {
                    direction = new Vector3(1,-0.5f,0).normalized;
                    m_pointer.transform.position = endPnt - direction * 0.3f;
                }

            }

            Vector3 towardCam = (campos - m_pointer.transform.position).normalized;
            if(_flat)
            {
                // Forward follows the span when flat and the arc's end direction otherwise. Up is
                // pulled 80% toward the camera.
                m_pointer.transform.rotation = Quaternion.LookRotation(dir,Vector3.Lerp(Vector3.up,towardCam,0.8f));
            }
            else
            {
                m_pointer.transform.rotation = Quaternion.LookRotation(direction,Vector3.Lerp(Vector3.up,towardCam,0.8f));
            }




            m_pointerShadow.transform.position = endPntShadow;
            // The shadow pointer sits at the shadow line's end and faces along the flat span.
            m_pointerShadow.transform.rotation = Quaternion.LookRotation(dir);
        }
        else
        {
            m_pointerShadow.gameObject.SetActive(false);
            m_pointer.gameObject.SetActive(false);
        }
    }
}
