// The start: does the host's part, as the Unity scene would. It builds the boss scene in code and
// runs the frame loop on the stand-in in stubs/, printing what a player would see and hear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;

/// <summary>
/// Building this only creates objects; their Awake and Start wait for the first Engine.Step in
/// Main, so values Awake reads, such as the camera's size and volume, are set here first.
/// </summary>
public class BossScene
{
    /// <summary>
    /// Each name becomes one Sound below, with a clip of 44100 samples at 44100 Hz, which the
    /// AudioClip.Create stub makes 1 s long.
    /// </summary>
    public static readonly string[] SoundNames =
    {
        "boss knife spawn", "boss knife launch", "boss void move", "boss void", "boss split line spawn",
        "boss split line opening", "boss void line", "boss bomb warning", "boss bomb", "boss laugh"
    };

    public Camera cam;
    public CameraManager cameraManager;
    public Volume volume;
    public Ahstar ahstar;
    public AudioManager audioManager;
    public PlayerController player;
    public BossAi boss;
    public AudioAnim audioAnim;
    public GameObject voidPrefab;

    /// <summary>
    /// The scene: a floor at y = -7 with two steps up to a platform on the right and a loose
    /// platform on the left, the player on the floor and the boss above it.
    /// </summary>
    public BossScene()
    {
        // The tag lets Camera.main find this camera: it returns the first active object tagged
        // MainCamera that has a Camera.
        GameObject camObject = new GameObject("Main Camera") { tag = "MainCamera" };
        camObject.transform.position = new Vector3(0, 0, -10);
        cam = camObject.AddComponent<Camera>();
        cam.orthographicSize = 8f;
        // CameraManager's Awake looks up all four overrides below with TryGet, and its Set methods
        // write to them, so each is added before the first Step.
        volume = camObject.AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        volume.profile.Add<LensDistortion>();
        volume.profile.Add<ChromaticAberration>();
        volume.profile.Add<ColorAdjustments>();
        volume.profile.Add<Vignette>();
        cameraManager = camObject.AddComponent<CameraManager>();
        cameraManager.volume = volume;

        GameObject groundObject = new GameObject("Ground");
        // The half-unit offset puts cell centres on whole world coordinates: WorldToCell subtracts
        // this position and floors, so world (-8, -6) gives local (-7.5, -5.5) and cell (-8, -6).
        groundObject.transform.position = new Vector3(-0.5f, -0.5f, 0);
        Tilemap ground = groundObject.AddComponent<Tilemap>();
        Tile tile = new Tile();
        for (int x = -12; x <= 12; x++)
        {
            ground.SetTile(new Vector3Int(x, -7, 0), tile);
        }
        // Two single steps climb from the floor on row -7 to the platform on row -4 at x 5 to 9;
        // the path target (8, -3) is the cell just above it.
        ground.SetTile(new Vector3Int(3, -6, 0), tile);
        ground.SetTile(new Vector3Int(4, -5, 0), tile);
        for (int x = 5; x <= 9; x++)
        {
            ground.SetTile(new Vector3Int(x, -4, 0), tile);
        }
        for (int x = -6; x <= -3; x++)
        {
            ground.SetTile(new Vector3Int(x, -1, 0), tile);
        }
        ahstar = new GameObject("Pathfinder").AddComponent<Ahstar>();
        ahstar.groundTilemap = ground;
        ahstar.worldOffset = new Vector2(0, -1);
        ahstar.worldSize = new Vector2Int(21, 11);

        audioManager = new GameObject("Audio Manager").AddComponent<AudioManager>();
        // AudioManager gives each Sound its AudioSource in Awake, so Playing can only read the
        // sources after the first Step.
        audioManager.sounds = SoundNames.Select(name => new Sound
        {
            name = name,
            clip = AudioClip.Create(name, 44100, 1, 44100, false),
            randomPitch = 0.1f
        }).ToArray();

        player = new GameObject("Player").AddComponent<PlayerController>();
        player.transform.position = new Vector3(-8, -6, 0);

        GameObject bossObject = new GameObject("Boss");
        bossObject.transform.position = new Vector3(0, 3, 0);
        boss = bossObject.AddComponent<BossAi>();
        audioAnim = bossObject.AddComponent<AudioAnim>();
        audioAnim.soundName = "boss laugh";

        boss.patrolOffset = new Vector2(0, 3);
        boss.patrolSize = new Vector2(16, 4);
        // Prefabs stay out of Engine.objects; the Rigidbody2D is added to the prefab so that each
        // copy Instantiate makes carries one.
        boss.knifePrefab = Engine.Prefab("Knife");
        boss.knifePrefab.AddComponent<Rigidbody2D>();
        boss.voidPrefab = voidPrefab = VoidPrefab("Void");
        boss.voidBlackPrefab = VoidPrefab("Void Black");
        boss.voidOffset = new Vector2(0, -2);
        boss.voidSize = new Vector2(20, 8);

        boss.splitLine = new GameObject("Split Line").AddComponent<ParticleSystem>();
        GameObject splitCanvas = new GameObject("Split Canvas");
        splitCanvas.SetActive(false);
        boss.splitContainer = new GameObject("Split Container").transform;
        boss.splitContainer.parent = splitCanvas.transform;
        boss.splitPrefab = Engine.Prefab("Split Half");
        Engine.Prefab("Screen Image").transform.parent = boss.splitPrefab.transform;
        GameObject uiCamera = new GameObject("UI Camera");
        uiCamera.SetActive(false);
        boss.uiCamera = uiCamera.AddComponent<Camera>();

        boss.screenKnifeSpeed = new Vector2(2, 20);
        boss.knifeVoidPrefab = Engine.Prefab("Knife Void");
        boss.knifeVoidPrefab.AddComponent<Rigidbody2D>();
        boss.voidLineWarningPrefab = Engine.Prefab("Void Line Warning");
        boss.voidLinePrefab = Engine.Prefab("Void Line");
        boss.bombWarningPrefab = Engine.Prefab("Bomb Warning");
        boss.bombPrefab = Engine.Prefab("Bomb");

        GameObject canvasObject = new GameObject("Canvas");
        // On this overlay canvas positions are screen pixels, so the canvas sits at the screen
        // centre (960, 540); from there, screen point (1920, 540) becomes local (960, 0).
        canvasObject.AddComponent<RectTransform>().position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        boss.canvas = canvasObject.AddComponent<Canvas>();
        boss.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        boss.endWallContainer = new GameObject("End Wall Container").AddComponent<RectTransform>();
        boss.endWallContainer.parent = canvasObject.transform;
        boss.endWallContainer.sizeDelta = new Vector2(Screen.width, Screen.height);
        boss.endWallPrefab = Engine.Prefab("End Wall");
        boss.endWallPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 100);
        boss.worldCamera = cam;
    }

    /// <summary>
    /// A void prefab has a playing particle system and a disabled DamageExplosion: a copy hits only
    /// after something enables it, and its next Update checks the 1.5-unit radius and disables it
    /// again.
    /// </summary>
    private static GameObject VoidPrefab(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.AddComponent<ParticleSystem>().Play();
        DamageExplosion damage = prefab.AddComponent<DamageExplosion>();
        damage.radius = 1.5f;
        damage.enabled = false;
        return prefab;
    }

    /// <summary>
    /// Ahstar's nodes as the gizmo pass draws them, top row first: '=' walkable, '.' flyable,
    /// '#' neither.
    /// </summary>
    public static string NodeMap(List<Gizmos.Drawn> drawn)
    {
        // Rows group by exact float y and cells sort by x; cubes at x -1, 0, 1 coloured green,
        // orange-red and red give "=.#". Wire cubes are left for Main.
        var cubes = drawn.Where(d => d.shape == "cube").ToList();
        return string.Join("\n", cubes.GroupBy(c => c.center.y).OrderByDescending(row => row.Key).Select(row =>
            new string(row.OrderBy(c => c.center.x).Select(c => c.color.Equals(Color.green) ? '=' : c.color.Equals(Color.orangeRed) ? '.' : '#').ToArray())));
    }

    public static void Main()
    {
        BossScene scene = new BossScene();
        // Runs Awake and Start for everything built above, so the drawing and path query below see
        // the scene after its setup, and CameraManager takes 8 as its base size.
        Engine.Step();

        List<Gizmos.Drawn> drawn = Engine.DrawGizmos();
        Console.WriteLine("Ahstar's nodes ('=' walkable, '.' flyable, '#' neither), top row first:");
        Console.WriteLine(NodeMap(drawn));
        foreach (Gizmos.Drawn box in drawn.Where(d => d.shape == "wire cube"))
        {
            Console.WriteLine($"Void area: {box.shape} at {box.center}, size {box.size}, brown: {box.color.Equals(Color.brown)}");
        }

        // Printed as steps, one fewer than the points returned.
        List<Vector2> path = scene.ahstar.FindPath(new Vector2(-8, -6), new Vector2(8, -3));
        Console.WriteLine($"Path from (-8, -6) to (8, -3), {path.Count - 1} steps: {string.Join(" ", path)}");

        scene.audioAnim.PlaySound();
        Console.WriteLine("Animation event: " + Playing(scene));

        // A DamageExplosion seen enabled after one step and disabled after a later one counts as
        // one pulse; an enable undone within a single step goes unseen, and one destroyed while
        // enabled is never counted.
        HashSet<DamageExplosion> enabledDamage = new HashSet<DamageExplosion>();
        int damagePulses = 0;
        while (Time.time < 330f)
        {
            Engine.Step();
            foreach (DamageExplosion damage in Engine.objects.Select(o => o.GetComponent<DamageExplosion>()).Where(d => d != null))
            {
                if (damage.enabled)
                {
                    enabledDamage.Add(damage);
                }
                else if (enabledDamage.Remove(damage))
                {
                    damagePulses++;
                }
            }
            // One status line every 50th frame: live objects by name in first-seen order, camera
            // size, the four volume values and the sounds playing.
            if (Time.frameCount % 50 == 0)
            {
                var live = Engine.objects.GroupBy(o => o.name).Select(g => $"{g.Key} x{g.Count()}");
                Console.WriteLine($"{Time.time:0}s | {string.Join(", ", live)} | size {scene.cam.orthographicSize:0.00} | "
                    + string.Join(" ", scene.volume.profile.components.Select(Describe)) + $" | damage pulses {damagePulses} | sounds: {Playing(scene)}");
            }
        }

        // Copies of the end wall prefab, each with its place on the canvas and its angle in
        // degrees, from 0 up to but not including 360.
        foreach (GameObject wall in Engine.objects.Where(o => o.name == "End Wall(Clone)"))
        {
            Console.WriteLine($"End wall at {((RectTransform)wall.transform).anchoredPosition}, turned {wall.transform.eulerAngles.z:0}");
        }
        // DamageExplosion kills by deactivating the player, so activeSelf false means a hit landed
        // while CanDie was set.
        Console.WriteLine($"SceneData.CanDie: {SceneData.CanDie}; player alive: {scene.player.gameObject.activeSelf}");
    }

    private static string Playing(BossScene scene)
    {
        // A stub source counts as playing until its clip has run at its pitch, so a 1 s clip at
        // pitch 1.05 plays for about 0.95 s.
        return string.Join(", ", scene.audioManager.sounds.Where(s => s.source.isPlaying).Select(s => $"{s.name} (pitch {s.source.pitch:0.00})"));
    }

    private static string Describe(VolumeComponent component) => component switch
    {
        LensDistortion lens => $"lens {lens.intensity.value:0.00}",
        ChromaticAberration chromatic => $"chromatic {chromatic.intensity.value:0.00}",
        ColorAdjustments colors => $"saturation {colors.saturation.value:0}",
        Vignette vignette => $"vignette {vignette.intensity.value:0.00}",
        _ => ""
    };
}
