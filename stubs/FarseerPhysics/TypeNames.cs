// Stand-in for Farseer types that src's Farseer structs and delegates name but never use.
namespace FarseerPhysics.Collision
{
    public struct AABB
    {
    }
}

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
    }

    public class Fixture
    {
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
    }

    public class ContactVelocityConstraint
    {
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class FarseerJoint
    {
    }
}

namespace FarseerPhysics.Controllers
{
    public abstract class Controller
    {
    }
}
