/*
 * Demo switcher for Xffect effects. XP_Manager draws a Next button that cycles through an array of
 * XP_Controller subclasses, activates the chosen one and then shows its help text in a label. Each
 * subclass overrides Activate to start its effect components and GetHelpInfo to describe them; the
 * base versions do nothing and return the text "null".
 */
using UnityEngine;

namespace Xft
{
public class XP_LightEnergy : XP_Controller
{
    /// xffect components
    public XffectComponent LightEnergy;
    public XffectComponent Exp;

    public override void Activate()
    {
        LightEnergy.Active();
        Exp.Active();
    }

    public override string GetHelpInfo()
    {
        string help = "'LightEnergy' used displacement shaders,\n";
        help += "Please check out the 'Tutorial/AdvanceShader' folder to learn more.\n";
        return help;
    }
}

public class XP_SoulTrails : XP_Controller
{
    /// xffect components
    public XffectComponent Souls;
    public Transform Target;

    public override void Activate()
    {
        // The gravity and collision goals are pointed at Target on the "soul" emitters before the
        // effect is activated.
        Souls.SetGravityGoal(Target, "soul");
        Souls.SetCollisionGoalPos(Target, "soul");
        Souls.Active();
    }

    public override string GetHelpInfo()
    {
        string help = "'SoulTrails' used SubEmitters and APIs,\n";
        help += "Please check out the Tutorial/SubEmitter' and 'Tutorial/API Usage' folder to learn more\n";
        return help;

    }
}

public class XP_Controller : MonoBehaviour
{
    public virtual void Activate()
    {

    }

    public virtual string GetHelpInfo()
    {
        return "null";
    }
}

public class XP_Manager : MonoBehaviour
{
    public XP_Controller[] Projectiles;

    protected int mCurIndex;

    // Use this for initialization
    void Start()
    {
        // -1 means nothing is chosen yet; the first click moves to index 0, and the label stays
        // hidden until then.
        mCurIndex = -1;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 200, 30), "Next"))
        {
            int count = Projectiles.Length;
            // Wraps around, e.g. with 3 entries index 2 returns to 0; an empty array makes count
            // zero and the modulo throws.
            mCurIndex = (mCurIndex + 1) % count;
            Projectiles[mCurIndex].Activate();
        }
        if (mCurIndex > -1)
        {
            GUI.Label(new Rect(0, 40, 200, 200), Projectiles[mCurIndex].GetHelpInfo());
        }
    }
}

}
