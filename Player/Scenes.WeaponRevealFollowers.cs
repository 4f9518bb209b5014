// The weapon reveal's followers of the screen's shape, the tension and the car's speed (G15): the aspect control, the environment's shake, the car's dust.
using UnityEngine;

public static partial class Scenes
{
    // On a screen narrower than 16:9 the camera widens its view, the top group (the early exit)
    // and the bottom group (nothing sits at the reveal's bottom yet) move out with the screen's
    // edges and the background (the environment) grows; the environment shakes harder at each
    // tension level. The aspect control's multipliers are its defaults.
    static void WeaponLotteryFollowers(C4WeaponLotteryMasterController show, Camera camera, GameObject environment)
    {
        var aspect = show.gameObject.AddComponent<C4WeaponLottery_AspectControl>();
        aspect.cam = camera;
        aspect.topGroup = show.earlyExitButton.transform;
        aspect.bottomGroup = Child(show.gameObject, "Bottom").transform;
        aspect.background = environment.transform;
        environment.AddComponent<C4WeaponLottery_ObjectShacker>();
    }

    // The car's dust beside its wheel: it emits and flies out with the car's speed, and stops
    // emitting as the car leaves (the presentation stops the car's particles).
    static void CarDust(GameObject car)
    {
        Part<ParticleSystem>(car, "Dust").gameObject.AddComponent<C4WeaponLottery_PsEmitrateOverSpeed>();
    }
}
