using System;
using System.Linq;
using CMath;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tutorial stage (Tutorial_c00: one sword unit, one enemy near it, the tutorial view) and the
// animated stage (_Stage_c00s02n: the book's spell, the wand's thrown flask, the enemies' spit).
public partial class BattleTests
{
    const string View = TestGame.BattleUI + "Manager/_fbv_Tutorial(Clone)";

    static CB_FieldBuffView_Tutorial Tutorial { get { return UnityEngine.Object.FindObjectOfType<CB_FieldBuffView_Tutorial>(); } }

    static CB_UnitObject Enemy { get { return Manager.TrueWorldData.m_activeTargetableUnits.First(u => u.m_team == EB_Team.Enemy); } }

    // The tutorial as the editor plays its scene, until the unit's first turn.
    static CB_UnitObject PlayTutorial()
    {
        TestGame.Play("Tutorial_c00");
        EngineHost.RandomSeed(1);
        return TurnOf("_Unit_c0001t");
    }

    // Drags the unit to a floor point and confirms the move.
    static void Move(CB_UnitObject unit, CGridVector to)
    {
        DragUnit(unit, to);
        Assert.True(Game.Click(TestGame.BattleUI + "MoveConfirm/confrimBtn"));
        Game.Frames(30);
    }

    static bool Shown(string path)
    {
        return Game.Screen().Split('\n').Any(l => l == path || l.StartsWith(path + " "));
    }

    static bool Playing(string state)
    {
        return Tutorial.Animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    // The playing hint's clip stops for the continue button (its StopAnimation event); pressed,
    // it runs to its end (its EndedAnimation event), which hides the hint.
    static void EndHint()
    {
        Until(() => Tutorial.Animator.speed == 0);
        Assert.True(Game.Click(View + "/Wrap/ContinueBtn"));
        Until(() => !Shown(View + "/Wrap"));
    }

    // F11: the tutorial starts with the card bar, wait button, bin and menu toggle hidden and its
    // pager on the first page; the first wave plays the control hint and the enemy speaks its
    // line; the hint's end (its clip's event, after the continue button) hides it.
    [Fact]
    public void TheTutorialHidesTheControlsAndPlaysTheControlHint()
    {
        PlayTutorial();
        Assert.True(Shown(TestGame.BattleUI + "Tutorial/Page0 \"Drag a unit to move it.\""));
        foreach (string hidden in new[] { TestGame.BattleUI + "CardBar", TestGame.BattleUI + "WaitBtn", TestGame.BattleUI + "RubbishBin", TestGame.BattleUI + "MenuToggle" })
            Assert.False(Shown(hidden));
        Assert.True(Shown(View + "/Wrap"));
        Assert.True(Playing("Tutorial_Control"));
        Assert.False(Shown(View + "/Wrap/Chapter"));
        Assert.True(Shown(TestGame.BattleUI + "DialogManager/Dialogs0/dialog \"Who goes there?\""));

        EndHint();
        Assert.False(Shown(View + "/Wrap"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F11: until the card-control step a move must end within 5.2 of an enemy: a move away is
    // refused with the tutorial's error and the unit stays; a move near it passes, and the move
    // (the unit's AFTER_MOVE buff sends TutorialUnitMove) plays the card-control hint and brings
    // the card bar, wait button and bin back once it has run. Then the gate is off.
    [Fact]
    public void TutorialMovesMustEndNearAnEnemyUntilTheCardStep()
    {
        var unit = PlayTutorial();
        EndHint();
        Move(unit, new CGridVector(-10, -2));
        Assert.True(Shown(TestGame.BattleUI + "ErrorMessage/Message \"Move next to the enemy first.\""));
        Assert.Equal(new CGridVector(-6, -2), unit.m_position);
        Assert.Equal(12, Manager.m_currentTurnData.m_currentSP);
        Assert.False(Shown(TestGame.BattleUI + "CardBar"));

        var near = new CGridVector(-3, -1);
        Assert.InRange((Enemy.m_position - near).magnitude.unit, 0, 5.2f);
        Move(unit, near);
        Assert.Equal(near, unit.m_position);
        Assert.True(Playing("Tutorial_ControlCard"));
        Assert.True(Shown(View + "/Wrap"));
        foreach (string shown in new[] { TestGame.BattleUI + "CardBar", TestGame.BattleUI + "WaitBtn", TestGame.BattleUI + "RubbishBin" })
            Assert.True(Shown(shown));
        Assert.False(Shown(TestGame.BattleUI + "MenuToggle"));

        // The next turn a move away passes.
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        TurnOf("_Unit_c0001t");
        Move(unit, new CGridVector(-7, -1));
        Assert.Equal(new CGridVector(-7, -1), unit.m_position);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F11: each event plays its step once: the unit's first card (TutorialUnitAction) the base
    // hint, whose end shows the end-turn hint until the turn ends (TutorialUnitEndedTurn); the
    // enemy's first turn (TutorialEnemyChannel) the channel hint, which then follows the enemy's
    // queue icon (x and y, its own depth kept). The clip's StopAnimation event pauses the hint until
    // the continue button is pressed.
    [Fact]
    public void EachTutorialEventPlaysItsStepOnce()
    {
        var unit = PlayTutorial();
        EndHint();
        Move(unit, CGridVector.NearestGrid(unit.m_position, Enemy.m_position + (unit.m_position - Enemy.m_position).normalized * 2.4f));
        EndHint();
        Assert.False(Shown(View + "/EndTurnTutorial"));

        Aim(Enemy.m_position, 0);
        Game.Key(CBUI_CardBar.Instance.m_cards.First(c => c.gameObject.activeSelf && c.m_Mode != CBUI_Card.EMode.BLANK).keybind);
        Aim(Enemy.m_position, 10);
        Game.Click();
        Game.Frames(60);
        Assert.True(Enemy.m_hp < 60);
        Assert.True(Playing("Tutorial_Base"));
        Until(() => Tutorial.Animator.speed == 0);
        Game.Frames(120);
        Assert.True(Shown(View + "/Wrap"));
        Assert.True(Game.Click(View + "/Wrap/ContinueBtn"));
        Assert.Equal(1, Tutorial.Animator.speed);
        Until(() => !Shown(View + "/Wrap"));
        Assert.True(Shown(View + "/EndTurnTutorial"));

        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        Until(() => Manager.m_currentUnit == Enemy);
        Assert.False(Shown(View + "/EndTurnTutorial"));
        Until(() => Playing("Tutorial_EnemyChannel"));
        Transform hint = Tutorial.ChannelUnitQueueElement.transform;
        hint.position = new Vector3(0, 0, -5);
        Game.Frames(120);
        Vector3 icon = CBUI_UnitQueue.Instance.QueueElements[Enemy.m_id].transform.position;
        Assert.True(Vector3.Distance(new Vector3(icon.x, icon.y, -5), hint.position) < 0.01f);

        var wave = new CSON();
        wave["Wave"].Int = 1;
        Manager.StartCoroutine(Manager.SendCustomMessage("TutorialUnitMove", new CSON()));
        Manager.StartCoroutine(Manager.SendCustomMessage("WaveChange", wave));
        Game.Frames(10);
        Assert.True(Playing("Tutorial_EnemyChannel"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F11: the pager shows one page and lights its dot (dots 50 apart around 0); the arrows step
    // and hide at the ends; the exit shows on the last page and stays when stepping back; it
    // closes the pager and gives the view control back, which the pager keeps off.
    [Fact]
    public void TheTutorialPagerStepsThroughItsPages()
    {
        const string Pager = TestGame.BattleUI + "Tutorial";
        TestGame.Play("Tutorial_c00");
        var pager = UnityEngine.Object.FindObjectOfType<CBUI_Tutorial>();
        Assert.Equal(new[] { -50f, 0, 50 }, pager.PagesDot.Select(d => d.transform.localPosition.x));
        Assert.Equal(new[] { pager.DotOn, pager.DotOff, pager.DotOff }, pager.PagesDot.Select(d => d.sprite));
        Assert.False(CBUI_ViewControl.Instance.enabled);
        Assert.False(Shown(Pager + "/Left"));
        Assert.False(Shown(Pager + "/Exit"));

        Assert.True(Game.Click(Pager + "/Right"));
        Assert.True(Shown(Pager + "/Page1 \"Play cards on the enemies.\""));
        Assert.False(Shown(Pager + "/Page0"));
        Assert.True(Shown(Pager + "/Left"));
        Assert.True(Game.Click(Pager + "/Right"));
        Assert.True(Shown(Pager + "/Page2"));
        Assert.Equal(new[] { pager.DotOff, pager.DotOff, pager.DotOn }, pager.PagesDot.Select(d => d.sprite));
        Assert.False(Shown(Pager + "/Right"));
        Assert.True(Game.Click(Pager + "/Left"));
        Assert.True(Shown(Pager + "/Page1"));
        Assert.True(Shown(Pager + "/Right"));
        // The arrows bob between 489 and 522 out with |sin(5 t)|.
        Assert.Equal(Mathf.Lerp(-489, -522, Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * 5))), pager.Left.transform.localPosition.x, 3);

        Assert.True(Game.Click(Pager + "/Exit"));
        Assert.False(Shown(Pager));
        Assert.True(CBUI_ViewControl.Instance.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F11: the enemy's dialog buff (as it comes) shows its line and portrait on the first dialog,
    // which slides in from x -900 over 0.5 s and out again 2 s after it was shown.
    [Fact]
    public void TheDialogLineSlidesInAndOut()
    {
        TestGame.Play("Tutorial_c00");
        var dialog = CB_DialogManager.Instance.Dialogs[0];
        Until(() => dialog.dialog.text == "Who goes there?");
        Assert.Same(CDatabase.getUnitData("_Unit_e0001").UnitAsset.CircleThumb, dialog.icon.sprite);
        Assert.Equal(-900, dialog.wrap.transform.localPosition.x, 0);
        // The tween starts on the next frame.
        Game.Frames(31);
        Assert.Equal(0, dialog.wrap.transform.localPosition.x, 3);
        Game.Frames(88);
        Assert.Equal(0, dialog.wrap.transform.localPosition.x, 3);
        Game.Frames(32);
        Assert.Equal(-900, dialog.wrap.transform.localPosition.x, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The animated stage, from the lobby as the stage select starts it.
    static void PlayAnimatedStage()
    {
        TestGame.Play("Lobby");
        Game.Frames(120);
        EngineHost.RandomSeed(1);
        CGlobalManager.Battle.load("_Stage_c00s02n");
        Until(() => SceneManager.GetActiveScene().name == "Battle_c00" && CB_Manager.Instance != null);
    }

    static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    static string Hp(CB_UnitObject unit)
    {
        return Game.Screen().Split('\n').First(l => l.Contains(unit.m_id + " " + unit.unitData.m_id + "/hpNum")).Split('"')[1];
    }

    // F14: the book's spell names its action animation by id: the row's simple animation runs
    // its sequences while both targets' HUDs still show the state before the hit; at its end the
    // views snap to the state after it.
    [Fact]
    public void TheBookSpellPlaysItsAnimationThenShowsTheHit()
    {
        PlayAnimatedStage();
        TurnOf("_Unit_c0003");
        var enemies = Enemies();
        PlayCard("_Card_bk002v1", enemies[0].m_position);
        Until(() => Find("_aa_simple(Clone)") != null);
        Until(() => Find("_seq_spark(Clone)") != null);
        // 5 + 1.0 * 28 (Int at level 5) - 2 (Res at level 1) each, shown only at the end.
        Assert.All(enemies, e => Assert.Equal(29, e.m_hp));
        Assert.All(enemies, e => Assert.Equal("60", Hp(e)));
        Until(() => Find("_aa_simple(Clone)") == null);
        Assert.All(enemies, e => Assert.Equal("29", Hp(e)));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F14: the spell's phases by time: at START the cast plays its clip on the caster (the
    // helper's override of the action clip); its time sequence sets HIT_TARGET 0.25 s later,
    // which spawns the burst at the action point and a spark (with its effect) on each target,
    // facing as the target faces, and shows the damage (a hit effect per target) then; END at
    // 0.5 s ends the animation. The burst goes 0.5 s after it came, the sparks after their 1 s
    // lifetime.
    [Fact]
    public void TheSpellsPhasesSpawnTheirSequencesInOrderAndPlace()
    {
        PlayAnimatedStage();
        var book = TurnOf("_Unit_c0003");
        var enemies = Enemies();
        PlayCard("_Card_bk002v1", enemies[0].m_position);
        var animator = book.unitView.reference.animationHelper.animator;
        // The book in the caster's hand has its animator overridden already; the cast sets its clip.
        Until(() => animator.runtimeAnimatorController is AnimatorOverrideController && ((AnimatorOverrideController)animator.runtimeAnimatorController)["_anim_action_base"] != null);
        float start = Time.time;
        Assert.Equal("_clip_cast", ((AnimatorOverrideController)animator.runtimeAnimatorController)["_anim_action_base"].name);
        Assert.Null(Find("_seq_burst(Clone)"));

        Until(() => Find("_seq_burst(Clone)") != null);
        float hit = Time.time;
        Assert.Equal(0.25f, hit - start, 2);
        CB_ActionNode node = Manager.m_currentTurnData.m_actions.Last();
        Assert.Equal(node.m_actionPosition.ToVector3(), Find("_seq_burst(Clone)").transform.position);
        var sparks = UnityEngine.Object.FindObjectsOfType<CB_AnimationSequence_Effect>().Where(e => e.name == "_seq_spark(Clone)").ToArray();
        Assert.Equal(2, sparks.Length);
        foreach (var e in enemies)
        {
            var spark = Assert.Single(sparks, s => s.transform.position == e.unitView.transform.position);
            Assert.True(Vector3.Distance(Quaternion.Euler(e.m_rotation.ToEuler()) * Vector3.forward, spark.transform.forward) < 1e-3f);
            Assert.Equal("Spark(Clone)", Assert.Single(spark.transform.Cast<Transform>()).name);
        }
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CBUI_HitDamageEffect>().Length);

        Until(() => Find("_aa_simple(Clone)") == null);
        Assert.Equal(0.5f, Time.time - start, 2);
        Until(() => Find("_seq_burst(Clone)") == null);
        Assert.Equal(0.5f, Time.time - hit, 2);
        Until(() => Find("_seq_spark(Clone)") == null);
        Assert.Equal(1f, Time.time - hit, 2);
        Assert.Empty(EngineHost.Exceptions);
    }

    // F14: the wand's throw: the target turns to the thrower, the flask waits in the thrower's
    // left hand for the clip's "Throw" event (0.3 s into the clip), then flies from the hand to 0.5
    // above the target over the arc raised 0.4 at the middle, for distance / 6 s; then the splash
    // comes at the action point and 0.3 s later (its length) the animation ends and the hit shows.
    [Fact]
    public void TheThrowWaitsForItsEventAndFliesToTheTarget()
    {
        PlayAnimatedStage();
        TurnOf("_Unit_c0003");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        var wand = TurnOf("_Unit_c0004");
        var target = Enemies().OrderBy(e => (e.m_position - wand.m_position).magnitude.unit).First();
        PlayCard("_Card_wd002v1", target.m_position);
        // Until the event the flask stays in the hand.
        var animator = wand.unitView.reference.animationHelper.animator;
        Until(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Action"));
        float start = Time.time;
        var flask = Find("_weapon_flask(Clone)").transform;
        Assert.Equal("Wrist_L", flask.parent.parent.name);
        Assert.Equal("_clip_throw", ((AnimatorOverrideController)animator.runtimeAnimatorController)["_anim_action_base"].name);
        Transform model = target.unitView.reference.transform;
        Vector3 toThrower = wand.unitView.transform.position - model.position;
        Assert.True(Vector3.Distance(new Vector3(toThrower.x, 0, toThrower.z).normalized, model.forward) < 1e-3f);
        Assert.Equal("60", Hp(target));

        Vector3 from = flask.position, to = target.unitView.transform.position + new Vector3(0, 0.5f, 0);
        Vector3 top = (from + to) / 2 + new Vector3(0, 0.4f, 0);
        float flight = Vector3.Distance(from, to) / 6;
        Until(() => flask.parent == null);
        float release = Time.time;
        Assert.InRange(release - start, 0.3f - 1.5f / 60, 0.3f + 1.5f / 60);
        float closest = float.MaxValue;
        while (flask != null)
        {
            closest = Mathf.Min(closest, Vector3.Distance(top, flask.position));
            Game.Frames(1);
        }
        // Through the top (a frame's flight from it at most), not along the straight line.
        Assert.InRange(closest, 0, 0.1f);
        Assert.InRange(Time.time - release, flight, flight + 1.5f / 60);
        Assert.Equal(Manager.m_currentTurnData.m_actions.Last().m_actionPosition.ToVector3(), Find("_fx_splash(Clone)").transform.position);
        float splash = Time.time;
        Until(() => Find("_aa_throw(Clone)") == null);
        Assert.Equal(0.3f, Time.time - splash, 2);
        Assert.Equal(target.m_hp.ToString(), Hp(target));
        Assert.Empty(EngineHost.Exceptions);
    }

    // F14: the enemies' spit (the projectile animation, on the card the basic AI plays): it flies
    // in a straight line from the enemy to the action point at the card's speed (8 a second), while
    // the target's HUD shows the state before the hit; at the point it goes and the hit shows.
    [Fact]
    public void TheSpitFliesStraightAtItsSpeed()
    {
        PlayAnimatedStage();
        TurnOf("_Unit_c0003");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        TurnOf("_Unit_c0004");
        Assert.True(Game.Click(TestGame.BattleUI + "WaitBtn/Button"));
        Until(() => Find("_fx_spit(Clone)") != null);
        var spit = Find("_fx_spit(Clone)").transform;
        CB_ActionNode node = Manager.m_currentTurnData.m_actions.Last();
        Vector3 from = node.m_posUnitEnd.ToVector3(), to = node.m_actionPosition.ToVector3();
        var target = Manager.TrueWorldData.m_activeTargetableUnits.Single(u => u.m_team == EB_Team.Player1 && u.m_hp < u.GetStatus("HpMax").Int);
        int frames = 0;
        while (spit != null)
        {
            Assert.Equal(target.GetStatus("HpMax").Int.ToString(), Hp(target));
            Game.Frames(1);
            frames++;
            if (spit != null)
                Assert.True(Vector3.Distance(Vector3.MoveTowards(from, to, frames * 8 / 60f), spit.position) < 1e-3f);
        }
        // It goes on the frame it arrives.
        Assert.Equal(Mathf.CeilToInt(Vector3.Distance(from, to) / 8 * 60), frames);
        Assert.Equal(target.m_hp.ToString(), Hp(target));
        Assert.Empty(EngineHost.Exceptions);
    }
}
