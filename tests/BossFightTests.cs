/*
 * Tests for the boss scene: its path-finding grid and gizmos, the audio manager, the camera
 * effects, void damage and the whole fight's attack order. Every test drives the engine's frame
 * loop through Engine.Step. Load resets the engine, turns dying off, builds the scene, enables or
 * disables the boss and steps one frame. Run then steps as many frames as the given seconds cover.
 * Tests that read logs redirect Console output or error and restore it before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>
/// Each test builds the start's scene anew and steps the stand-in's frame loop. The stand-in's
/// state is static, so all tests stay in this one class, which xunit runs one at a time.
/// </summary>
public class BossFightTests
{
    private static BossScene Load(bool fight = false)
    {
        Engine.Reset();
        // Dying starts off, so a hazard leaves the player active until a test or the fight sets
        // CanDie.
        SceneData.CanDie = false;
        BossScene scene = new BossScene();
        // Only the fight tests enable the boss behaviour; the others check parts of the scene with
        // it disabled.
        scene.boss.enabled = fight;
        Engine.Step();
        return scene;
    }

    private static void Run(float seconds)
    {
        // The frame count is seconds over the step, rounded rather than truncated, so a quotient
        // such as 14.999 still gives 15 frames; with a step of 0.02, Run(0.3f) steps 15 frames.
        for (int i = 0; i < Mathf.RoundToInt(seconds / Engine.DeltaTime); i++)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// Clones carry the "(Clone)" suffix that Instantiate appends, so tests count them by that full
    /// name.
    /// </summary>
    private static int Count(string name) => Engine.objects.Count(o => o.name == name);

    [Fact]
    public void NodeGridFollowsTheGroundTiles()
    {
        Load();

        // The expected map has 21 columns and 11 rows, one character per grid node, matching the
        // 21 × 11 node cubes counted in the gizmo test.
        Assert.Equal(string.Join("\n",
            ".....................",
            ".....................",
            ".....................",
            ".....................",
            "....====.............",
            "....####.............",
            "....####.............",
            "...............=====.",
            "..............=#####.",
            ".............=######.",
            "=============##======"), BossScene.NodeMap(Engine.DrawGizmos()));
    }

    [Fact]
    public void GizmosColourNodesAndOutlineTheVoidArea()
    {
        BossScene scene = Load();

        List<Gizmos.Drawn> drawn = Engine.DrawGizmos();

        // Node cubes are told apart by their 0.1 size: 21 × 11 = 231, one for each node.
        Assert.Equal(21 * 11, drawn.Count(d => d.shape == "cube" && d.size.x == 0.1f));
        Assert.Contains(drawn, d => d.center.x == -8 && d.center.y == -6 && d.color.Equals(Color.green));
        // (0, 0) is also a target that FindPath rejects in the null test.
        Assert.Contains(drawn, d => d.center.x == 0 && d.center.y == 0 && d.color.Equals(Color.orangeRed));
        Assert.Contains(drawn, d => d.center.x == 6 && d.center.y == -5 && d.color.Equals(Color.red));
        // There is exactly one wire cube; its centre and size are the boss's voidOffset and
        // voidSize widened to Vector3 with z 0.
        Gizmos.Drawn box = Assert.Single(drawn, d => d.shape == "wire cube");
        Assert.Equal(Color.brown, box.color);
        Assert.Equal((Vector3)scene.boss.voidOffset, box.center);
        Assert.Equal((Vector3)scene.boss.voidSize, box.size);
    }

    [Fact]
    public void FindPathTakesTheFewestStepsUpTheStairs()
    {
        BossScene scene = Load();

        List<Vector2> path = scene.ahstar.FindPath(new Vector2(-8, -6), new Vector2(8, -3));

        // 17 points make 16 moves, and x changes by 16, so every move advances x by one column;
        // index 11 lands at x = -8 + 11 = 3.
        Assert.Equal(17, path.Count);
        Assert.Equal(new Vector2(-8, -6), path[0]);
        Assert.Equal(new Vector2(8, -3), path[^1]);
        Assert.Equal(new Vector2(3, -5), path[11]);
    }

    [Fact]
    public void FindPathGivesNullOutsideOnAnUnwalkableTargetOrWithoutAConnection()
    {
        BossScene scene = Load();

        // The four cases follow the test's name: target off the grid, start off the grid, an
        // unwalkable target, then a target with no connection.
        Assert.Null(scene.ahstar.FindPath(new Vector2(-8, -6), new Vector2(30, -6)));
        Assert.Null(scene.ahstar.FindPath(new Vector2(-30, -6), new Vector2(-8, -6)));
        Assert.Null(scene.ahstar.FindPath(new Vector2(-8, -6), new Vector2(0, 0)));
        Assert.Null(scene.ahstar.FindPath(new Vector2(-8, -6), new Vector2(-4, 0)));
    }

    [Fact]
    public void PlaySoundPlaysOnceAtARandomPitch()
    {
        BossScene scene = Load();
        AudioSource source = scene.audioManager.sounds.Single(s => s.name == "boss void").source;

        scene.audioManager.PlaySound("boss void");

        Assert.True(source.isPlaying);
        Assert.False(source.loop);
        // A one-shot play leaves loop off and picks a pitch between 0.9 and 1.1.
        Assert.InRange(source.pitch, 0.9f, 1.1f);
        // After 1.2 seconds the single play has ended.
        Run(1.2f);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void PlaySoundWithAnUnknownNameLogsAnErrorAndPlaysNothing()
    {
        BossScene scene = Load();
        // Debug.LogError writes to Console.Error, so redirecting it captures the message.
        StringWriter errors = new StringWriter();
        TextWriter standardError = Console.Error;
        Console.SetError(errors);

        scene.audioManager.PlaySound("boss sneeze");

        Console.SetError(standardError);
        Assert.Contains("Sound boss sneeze not found", errors.ToString());
        Assert.DoesNotContain(scene.audioManager.sounds, s => s.source.isPlaying);
    }

    [Fact]
    public void PlaySoundWithADurationLoopsThenStops()
    {
        BossScene scene = Load();
        AudioSource source = scene.audioManager.sounds.Single(s => s.name == "boss bomb").source;

        scene.audioManager.PlaySound("boss bomb", 3f);
        // With a 3-second duration the source loops: it is still playing at 2.9 s, and by 3.1 s it
        // has stopped with loop cleared.
        Run(2.9f);

        Assert.True(source.isPlaying);
        Assert.True(source.loop);
        Run(0.2f);
        Assert.False(source.isPlaying);
        Assert.False(source.loop);
    }

    [Fact]
    public void AnimationEventPlaysItsSound()
    {
        BossScene scene = Load();

        // The animation event plays the sound named by its own soundName field.
        scene.audioAnim.PlaySound();

        Assert.True(scene.audioManager.sounds.Single(s => s.name == scene.audioAnim.soundName).source.isPlaying);
    }

    [Fact]
    public void BossFightRunsEveryAttackInOrderAndEnds()
    {
        StringWriter log = new StringWriter();
        TextWriter standardOut = Console.Out;
        Console.SetOut(log);
        BossScene scene = Load(fight: true);
        List<string> appeared = new List<string>();
        // Over 330 seconds of game time, each frame records clone names not yet seen, so the list
        // holds first appearances in order.
        while (Time.time < 330f)
        {
            Engine.Step();
            appeared.AddRange(Engine.objects.Select(o => o.name).Where(n => n.EndsWith("(Clone)") && !appeared.Contains(n)).Distinct());
        }
        Console.SetOut(standardOut);

        Assert.Equal(new[]
        {
            "Knife(Clone)", "Void(Clone)", "Split Half(Clone)", "Knife Void(Clone)", "Void Line Warning(Clone)", "Void Line(Clone)",
            "Bomb Warning(Clone)", "Bomb(Clone)", "Void Black(Clone)", "End Wall(Clone)"
        }, appeared);
        // Debug.Log of an Action prints its type name, so the test counts lines reading exactly
        // "System.Action".
        Assert.Equal(19, log.ToString().Split('\n').Count(line => line.Trim() == "System.Action"));
        // By the end, every bomb, void line and void black clone has been destroyed.
        Assert.Equal(0, Count("Bomb(Clone)") + Count("Void Line(Clone)") + Count("Void Black(Clone)"));
        // Any knife still present moves toward the player at speed 12, within 0.1.
        Assert.All(Engine.objects.Where(o => o.name == "Knife(Clone)"), knife =>
            Assert.True(Vector2.Distance(knife.GetComponent<Rigidbody2D>().linearVelocity, (scene.player.transform.position - knife.transform.position).normalized * 12f) < 0.1f));
        Assert.True(SceneData.CanDie);
        // Any end wall rests near anchored position (0, -405), within 2 units.
        Assert.All(Engine.objects.Where(o => o.name == "End Wall(Clone)"), wall =>
            Assert.True(Vector2.Distance(((RectTransform)wall.transform).anchoredPosition, new Vector2(0, -405)) < 2f));
    }

    [Fact]
    public void NextAttackWaitsForTheLastHazardOfTheOneBefore()
    {
        Load(fight: true);
        List<Rigidbody2D> knives = new List<Rigidbody2D>();
        // The loop steps until seven knives exist and all of them move, and no void may appear
        // meanwhile.
        while (knives.Count < 7 || knives.Any(k => k.linearVelocity.magnitude == 0))
        {
            Engine.Step();
            knives = Engine.objects.Where(o => o.name == "Knife(Clone)").Select(o => o.GetComponent<Rigidbody2D>()).ToList();
            Assert.Equal(0, Count("Void(Clone)"));
        }

        // The voids come between 4.9 and 5.1 seconds after the last knife is launched, five at
        // once.
        Run(4.9f);
        Assert.Equal(0, Count("Void(Clone)"));
        Run(0.2f);
        Assert.Equal(5, Count("Void(Clone)"));
    }

    [Fact]
    public void CameraEffectRisesHoldsAndFalls()
    {
        BossScene scene = Load();
        scene.volume.profile.TryGet(out ColorAdjustments colors);

        // The readings fit a linear change: a 0.5-second rise (-60 at 0.3 s), a hold at -100, then
        // a 0.5-second fall from 1.5 s (-60 at 1.7 s), ending at 0 by 2 s.
        scene.cameraManager.SetSaturation(-100f, 2f, 0.5f, 0.5f);
        Run(0.3f);
        Assert.Equal(-60f, colors.saturation.value, 1f);
        Run(0.7f);
        Assert.Equal(-100f, colors.saturation.value, 1f);
        Run(0.7f);
        Assert.Equal(-60f, colors.saturation.value, 1f);
        Run(0.4f);
        Assert.Equal(0f, colors.saturation.value);

        // At 0.5 s the camera sits off centre by 0.001 to 0.5 in x and y, since Vector2 drops z.
        // After 1.1 s it is back at (0, 0, -10).
        scene.cameraManager.SetShake(0.5f, 1f, 0f, 0f);
        Run(0.5f);
        Assert.InRange(Vector2.Distance(scene.cam.transform.position, Vector2.zero), 0.001f, 0.5f);
        Run(0.6f);
        Assert.Equal(new Vector3(0, 0, -10), scene.cam.transform.position);
    }

    [Fact]
    public void ZoomCanStayAndANewCallReplacesTheRunningOne()
    {
        BossScene scene = Load();
        scene.volume.profile.TryGet(out Vignette vignette);

        // The readings fit a linear change from 8 toward 5.5 over the first second, 6.75 halfway.
        // The final true keeps 5.5 afterwards.
        scene.cameraManager.SetZoom(2.5f, 1f, 1f, 0f, true);
        scene.cameraManager.SetVignette(0.4f, 10f, 0f, 0f);
        // The second SetVignette replaces the first: at 0.5 s the intensity is 0.2, not 0.4, and
        // by 1.5 s it is 0 though the first call asked for 10 seconds.
        scene.cameraManager.SetVignette(0.2f, 1f, 0f, 0f);
        Run(0.5f);
        Assert.Equal(6.75f, scene.cam.orthographicSize, 0.05f);
        Assert.Equal(0.2f, vignette.intensity.value);
        Run(1f);

        Assert.Equal(5.5f, scene.cam.orthographicSize);
        Assert.Equal(0f, vignette.intensity.value);
    }

    [Fact]
    public void VoidDamageKillsAPlayerInItsRadiusOnlyOnceTheyCanDie()
    {
        BossScene scene = Load();
        // Per the asserts, the void at (-7, -6) reaches the player and the one at (-4, -6) does
        // not.
        DamageExplosion near = UnityEngine.Object.Instantiate(scene.voidPrefab, new Vector3(-7, -6, 0), Quaternion.identity).GetComponent<DamageExplosion>();
        DamageExplosion far = UnityEngine.Object.Instantiate(scene.voidPrefab, new Vector3(-4, -6, 0), Quaternion.identity).GetComponent<DamageExplosion>();

        near.enabled = true;
        Engine.Step();
        // Damage runs once per enabling: after one frame the component has disabled itself.
        Assert.False(near.enabled);
        Assert.True(scene.player.gameObject.activeSelf);

        SceneData.CanDie = true;
        far.enabled = true;
        Engine.Step();
        // The far void leaves the player active even with dying on.
        Assert.True(scene.player.gameObject.activeSelf);

        near.enabled = true;
        Engine.Step();
        // Re-enabling the near void now deactivates the player, since CanDie is set.
        Assert.False(scene.player.gameObject.activeSelf);
    }
}
