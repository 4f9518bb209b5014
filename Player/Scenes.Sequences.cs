// The steps of the action animations' sequences (F14, F6): the move's walk, the blink's dash, vanish and return, the hook's slow motion, chance flare and grip, the bolt's trail.
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes
{
    // The sequences the shipped moves, cards and buff name (_db_actionanimation).
    static void SequenceAssets()
    {
        MoveSequences();
        BlinkSequences();
        HookSequences();
        ArmorBreakSequences();
    }

    // A unit's walk (its Move state): its root goes forward 10 a second.
    static AnimationClip WalkClip()
    {
        var clip = EngineHost.NewAnimationClip("_anim_move", 1);
        EngineHost.SetRootMotion(clip, new Vector3(0, 0, 10));
        return clip;
    }

    // The move (_card_move, its row _aa_move): a group of two steps at its start on the mover: the
    // walk to the move's end (the unit's Move state, the camera following an enemy; END once it
    // has arrived), and, 0.1 s in, the unit's action stance left.
    static void MoveSequences()
    {
        var walk = Sequence("_seq_walk", "START", EAA_Position.SELF);
        walk.gameObject.AddComponent<CB_AnimationSequence_UnitWalk>().m_seqence = walk;
        var stance = Sequence("_seq_stance", "START", EAA_Position.SELF);
        stance.gameObject.AddComponent<CB_AnimationSequence_SetActionIdle>().m_seqence = stance;
        var move = EngineHost.NewPrefab("_seq_move").AddComponent<CB_AnimationSequence_SequenceGroup>();
        move.m_SubSequence = new[] { walk.gameObject, stance.gameObject };
        EngineHost.RegisterAsset(move.name, move.gameObject);
    }

    // The blink (_aa_bk020) besides its orb: at its start the caster dashes after the orb along
    // its move (0.5 s, at an even pace); at the orb's hit, once the caster is out of sight, a puff
    // stays where it went (facing the camera, for 1.5 s); at the end, the caster in sight again,
    // a flash where it stands (1 s).
    static void BlinkSequences()
    {
        var dash = Sequence("_seq_dash", "START", EAA_Position.SELF);
        var movement = dash.gameObject.AddComponent<CB_AnimationSequence_Movement>();
        movement.m_seqence = dash;
        movement.m_locationTimeMap = AnimationCurve.Linear(0, 0, 1, 1);

        var puff = EngineHost.NewPrefab("Puff");
        puff.AddComponent<CBE_BillBoard>();
        puff.AddComponent<CBE_DestoryTimer>();
        var vanish = Effect<CB_AnimationSequence_Effect_WaitUntilUnitViewInactive>(Sequence("_seq_vanish", "HIT_TARGET", EAA_Position.SELF), puff);
        vanish.shouldUseSequenceObjectAsParent = false;

        var appear = Effect<CB_AnimationSequence_Effect_ExtraCheckIsUnitViewActive>(Sequence("_seq_appear", "END", EAA_Position.SELF), EngineHost.NewPrefab("Flash"));
        appear.spawnCondition = CB_AnimationSequence_Effect_ExtraCheckIsUnitViewActive.SpawnCondition.SpawnIfUnitViewActive;
    }

    // The hook (_aa_wd020) besides its rope: slow motion from the rope's catch to the end (half
    // speed, the caster's animator at its own pace; the end sets both back); at the catch a flare
    // on the target one time in two; as it pulls, a grip on the target that follows it, handed
    // the sequence (its receiver).
    static void HookSequences()
    {
        var slow = Sequence("_seq_slowmotion", "HIT_TARGET", EAA_Position.SELF);
        var end = slow.gameObject.AddComponent<CB_AnimationSequence>();
        end.m_TimePhase = "END";
        var slowStep = slow.gameObject.AddComponent<CB_AnimationSequence_TimeSlow>();
        slowStep.m_seqence = slow;
        slowStep.slowTime = 2;
        var endStep = slow.gameObject.AddComponent<CB_AnimationSequence_TimeSlow>();
        endStep.m_seqence = end;
        endStep.slowTime = 1;

        Effect<CB_AnimationSequence_Effect_ChanceEnable>(Sequence("_seq_flare", "HIT_TARGET", EAA_Position.ALL_TARGETS), EngineHost.NewPrefab("Flare"));

        var grip = Sequence("_seq_grip", "CUSTOM", EAA_Position.ALL_TARGETS);
        grip.m_customTimePhase = "PULL_TARGET";
        grip.m_ParentPosition = true;
        var held = EngineHost.NewPrefab("Grip");
        held.AddComponent<CB_AnimationSequenceReceiver>();
        Effect<CB_AnimationSequence_Effect>(grip, held);
        grip.gameObject.AddComponent<CB_AnimationSequence_SendSequenceToSpawnedGO>();
    }

    // A buff's sequence on the unit, following it; the detach one waits on the attached copy (a
    // callback).
    static CB_AnimationSequence BuffSequence(GameObject go, string phase)
    {
        var sequence = go.AddComponent<CB_AnimationSequence>();
        sequence.m_TimePhase = phase;
        sequence.m_ParentPosition = true;
        sequence.m_TimeSequence = new[] { new CAA_TimePhaseSequence { TimePhase = "END" } };
        if (phase == "ON_BUFF_DETACH")
            sequence.m_mode = CB_AnimationSequence.Mode.CallbackOnPhase;
        return sequence;
    }

    // A sequence's effect: a copy of the effect object (under the sequence unless said otherwise);
    // the sequence goes 1 s after it shows it.
    static T Effect<T>(CB_AnimationSequence sequence, GameObject effectObject) where T : CB_AnimationSequence_Effect
    {
        var effect = sequence.gameObject.AddComponent<T>();
        effect.m_seqence = sequence;
        effect.effectShowMethod = CB_AnimationSequence_Effect.EffectShowMethod.InstaniateGO;
        effect.m_effectGameObject = effectObject;
        effect.m_LifeTime = 1;
        return effect;
    }

    // The wand's bolt's trail (_seq_projectile's visual): its particles stop as the bolt
    // strikes, and the trail goes 0.5 s later, with its last particles.
    static GameObject BoltTrail()
    {
        var trail = EngineHost.NewPrefab("Trail");
        var particles = trail.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.startLifetime = 0.5f;
        var destroy = trail.AddComponent<C4_DestroyTarget>();
        var events = trail.AddComponent<C4_SequencedUnityEvent>();
        events.allDelayThenTriggerActionsDefine = new[]
        {
            new C4_SequencedUnityEvent.DelayThenTriggerActions { OnShouldStopEmission = new UnityEvent() },
            new C4_SequencedUnityEvent.DelayThenTriggerActions { sequencedWaitForSecond = 0.5f, OnShouldStopEmission = new UnityEvent() },
        };
        EngineHost.PersistentCall(events.allDelayThenTriggerActionsDefine[0].OnShouldStopEmission, particles, "Stop");
        EngineHost.PersistentCall(events.allDelayThenTriggerActionsDefine[1].OnShouldStopEmission, destroy, "DestroySelfGameObject");
        return trail;
    }
}
