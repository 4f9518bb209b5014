using UnityEngine;

namespace ParticlePlayground
{
    /// <summary>
    /// Types for the Event particle generator
    /// </summary>
    public enum EVENTTYPEC { Birth, Death, Collision, Time }

    // Event manipulator propety transition type
    public enum MANIPULATORPROPERTYTRANSITIONC { None, Lerp, Linear }

    // Type of triangle/mesh to be drawn
    public enum FrameType { Start, Middle, End }

    // Type of individual transition
    public enum INDIVIDUALTRANSITIONTYPEC { Inherit, Linear, EaseIn, EaseOut }

    // Lerp type
	public enum LERPTYPEC { PositionColor, Position, Color }

    // Detail level of the brush
    public enum BRUSHDETAILC { Perfect, High, Medium, Low }

    /// <summary>
    /// Event broadcast target.
    /// </summary>
    public enum EVENTBROADCASTC { Target, EventListeners, Both }

    /// <summary>
    /// Collision type.
    /// </summary>
    public enum COLLISIONTYPEC { Physics3D, Physics2D }

    /// <summary>
    /// Color method.
    /// </summary>
    public enum COLORMETHOD { Lifetime, ParticleArray }
	
	/// <summary>
	/// Color source. Used by colorSource variable.
	/// </summary>
	public enum COLORSOURCEC { Source, LifetimeColor, LifetimeColors }

	/// <summary>
	/// Particle event property source.
	/// </summary>
	public enum EVENTINHERITANCEC { User, Particle, Source }

}
