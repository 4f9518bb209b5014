/*
 * Delegate types for the physics world's callbacks: collision and contact events, broadphase pair
 * reporting, and body, fixture, joint and controller notifications. They also cover solver hooks
 * and ray casts. Handlers that return bool or float hand a value back to whoever invokes them.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate bool BeforeCollisionEventHandler(Fixture fixtureA, Fixture fixtureB);

    public delegate bool BeginContactDelegate(Contact contact);

    public delegate void BodyDelegate(Body body);

    /// <summary>
    /// Both proxies are passed by ref, so the handler works on the broadphase structs directly
    /// instead of copies.
    /// </summary>
    public delegate void BroadphaseDelegate(ref FixtureProxy proxyA, ref FixtureProxy proxyB);

    public delegate bool CollisionFilterDelegate(Fixture fixtureA, Fixture fixtureB);

    public delegate void ControllerDelegate(Controller controller);

    public delegate void EndContactDelegate(Contact contact);

    public delegate void FixtureDelegate(Fixture fixture);

    public delegate void JointDelegate(FarseerJoint joint);

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public delegate void PostSolveDelegate(Contact contact, ContactVelocityConstraint impulse);

    /// <summary>
    /// The old manifold is passed by ref, which avoids copying the struct.
    /// </summary>
    public delegate void PreSolveDelegate(Contact contact, ref Manifold oldManifold);

    public delegate float RayCastCallback(Fixture fixture, FVector2 point, FVector2 normal, float fraction);
}
