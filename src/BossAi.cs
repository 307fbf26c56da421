/*
 * Runs a boss fight as a fixed script of attacks. Start fills a queue of attack actions, each
 * paired with a delay, and begins the first one through DecreaseAttack. Each attack adds to the
 * shared attackRemaining counter the number of pieces it will spawn (knives, voids, screen halves,
 * lines or bombs), and each piece calls DecreaseAttack when it finishes. When the counter reaches
 * zero, the next queued attack is dequeued, its delay is waited and it is invoked. The attacks run
 * as coroutines on this component: they spawn prefabs, move them frame by frame, and drive camera
 * effects and sounds through the CameraManager and AudioManager singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BossAi : MonoBehaviour
{
    #region Variables

    [Header("Settings")]
    public Vector2 patrolOffset;
    public Vector2 patrolSize;

    [Header("Knife Attack")]
    public GameObject knifePrefab;

    [Header("Void Attack")]
    public GameObject voidPrefab;
    public GameObject voidBlackPrefab;
    public Vector2 voidOffset;
    public Vector2 voidSize;

    [Header("Screen Tearing")]
    public ParticleSystem splitLine;
    public Transform splitContainer;
    public GameObject splitPrefab;
    public Camera uiCamera;

    [Header("Screen Knife")]
    public Vector2 screenKnifeSpeed;
    public GameObject knifeVoidPrefab;

    [Header("Void Line")]
    public GameObject voidLineWarningPrefab;
    public GameObject voidLinePrefab;

    [Header("Bomb")]
    public GameObject bombWarningPrefab;
    public GameObject bombPrefab;

    [Header("End Wall")]
    public RectTransform endWallContainer;
    public GameObject endWallPrefab;
    public Camera worldCamera;
    public Canvas canvas;

    private Camera cam;
    /// <summary>
    /// Each entry pairs an attack with the seconds DecreaseAttack waits after dequeuing it and
    /// before invoking it. Entries run strictly in enqueue order.
    /// </summary>
    private Queue<(Action attack, float delay)> attackQueue;
    /// <summary>
    /// Counts the pieces of the running attack that have not yet reported back through
    /// DecreaseAttack. It starts at 0, so the first decrement from Start drops it to -1 and lets
    /// the first entry through.
    /// </summary>
    private float attackRemaining;
    /// <summary>
    /// Knife fan: pointCount knives spread evenly over arcDeg degrees on a circle of radius
    /// circleRadius around the boss.
    /// </summary>
    public float arcDeg = 120f;
    public float circleRadius = 2f;
    public int pointCount = 7;
    /// <summary>
    /// For each knife, lockOnDuration seconds of turning toward the player, then lockWaitDuration
    /// seconds holding still before launching at knifeSpeed.
    /// </summary>
    public float lockOnDuration = 0.5f, lockWaitDuration = 1f;
    public float knifeSpeed = 12f;

    public float splitLineDuration = 3f;
    /// <summary>
    /// Each screen half slides a further splitDistance over splitTime seconds, starting from an
    /// offset of 1500 along its up direction.
    /// </summary>
    public float splitTime = 5f, splitDistance = 100f;

    public float endWallDuration = 30f;

    #endregion

    void Start()
    {
        cam = Camera.main;

        // The number after each action is waited before that action runs, not after it.
        attackQueue = new Queue<(Action, float)>();
        attackQueue.Enqueue((() => StartCoroutine(KnifeAttack()), 0f));
        attackQueue.Enqueue((() => VoidSpawn(voidPrefab, 5), 5f));
        attackQueue.Enqueue((() => StartCoroutine(KnifeAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(KnifeAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(ScreenTearingSetup()) , 0f));
        attackQueue.Enqueue((() => StartCoroutine(SplitKnifeAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(VoidLineAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(BombAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(DoubleVoidSpawn(voidBlackPrefab, 4, 3f)), 3f));
        attackQueue.Enqueue((() => StartCoroutine(VoidLineAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(BombAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(DoubleVoidSpawn(voidBlackPrefab, 5, 3f)), 3f));
        attackQueue.Enqueue((() => EndWall(), 0f));
        attackQueue.Enqueue((() => StartCoroutine(VoidLineAttack()), 3f));
        attackQueue.Enqueue((() => StartCoroutine(BombAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(VoidLineAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(BombAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(VoidLineAttack()), 0f));
        attackQueue.Enqueue((() => StartCoroutine(BombAttack()), 0f));

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Called once per finished piece. It decrements the counter and pulls the next attack only
    /// when the counter is zero or below. Example: a 7-point KnifeAttack sets the counter to 7, and
    /// the seventh launched knife brings it back to 0, which releases the next entry.
    /// </summary>
    private IEnumerator DecreaseAttack()
    {
        attackRemaining--;

        // Once the queue is empty, a report ends the fight quietly.
        if(attackRemaining <= 0 && attackQueue.Count > 0)
        {
            var (attack, delay) = attackQueue.Dequeue();

            yield return new WaitForSeconds(delay);

            // The counter is reset before invoking so the attack's own additions start from zero.
            // Invoked coroutines and VoidSpawn add their piece counts synchronously, before their
            // first yield.
            attackRemaining = 0;
            attack?.Invoke();
            
            Debug.Log(attack);
        }
    }

    #region Knife

    /// <summary>
    /// Adds pointCount at once, zooms, then after 1 s places one knife every 0.1 s. With arcDeg 120
    /// and pointCount 7, the angles run 60, 40, ..., -60 degrees from the boss's up, and the zoom
    /// target is 5 + 3 * 0.7 = 7.1.
    /// </summary>
    private IEnumerator KnifeAttack()
    {
        attackRemaining += pointCount;

        CameraManager.Instance.SetZoom(0.5f, 5f + 3f * (pointCount * 0.1f), 1f, 2f);

        yield return new WaitForSeconds(1f);

        float startAngle = arcDeg * 0.5f;
        // Divides by pointCount - 1, so pointCount must be at least 2 for the end knives to land
        // on both edges of the arc.
        float step = -arcDeg / (pointCount - 1);

        for (int i = 0; i < pointCount; i++)
        {
            float localAngle = startAngle + step * i;

            Vector2 dir = Quaternion.Euler(0f, 0f, localAngle) * Vector2.up;

            Vector3 pos = (Vector2)transform.position + dir * circleRadius;

            // Turns the knife so its up axis points along dir, facing away from the boss until
            // lock-on.
            Quaternion rot = Quaternion.FromToRotation(Vector2.up, dir);

            StartCoroutine(SummonKnife(pos, rot, i * 0.1f));

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Knife i spawns 0.1*i s into the volley, then waits pointCount*0.1 + 0.5 + 0.1*i s, so
    /// lock-ons start 0.2 s apart. With 7 knives, knife 0 starts at 1.2 s and knife 6 at 2.4 s.
    /// </summary>
    private IEnumerator SummonKnife(Vector3 position, Quaternion rotation, float delay)
    {
        GameObject knife = Instantiate(knifePrefab, position, rotation);

        Rigidbody2D rb = knife.GetComponent<Rigidbody2D>();

        Transform player = PlayerController.Instance.transform;

        AudioManager.Instance.PlaySound("boss knife spawn");

        yield return new WaitForSeconds(pointCount * 0.1f + 0.5f + delay);

        float t = 0f;

        while (t < lockOnDuration)
        {
            Vector2 dirToPlayer = (player.position - knife.transform.position).normalized;

            Quaternion targetRot = Quaternion.FromToRotation(Vector2.up, dirToPlayer);

            // A turn rate of 360/lockOnDuration degrees per second allows a full turn within the
            // window, so the knife ends facing the player from any starting angle.
            knife.transform.rotation = Quaternion.RotateTowards(knife.transform.rotation, targetRot, (360f / lockOnDuration) * Time.deltaTime);

            t += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(lockWaitDuration);

        AudioManager.Instance.PlaySound("boss knife launch");

        // Fires along the heading held since lock-on ended. The player's movement during
        // lockWaitDuration is not tracked.
        if (rb) rb.linearVelocity = knife.transform.up * knifeSpeed;

        // Reports this knife done at launch, not when it hits anything.
        StartCoroutine(DecreaseAttack());

        yield return null;
    }
    #endregion

    #region Void
    /// <summary>
    /// The second wave's count is added only when it spawns. Each void cycle lasts about 6 s, so
    /// with a 3 s delay the first wave is still running when the second wave adds its count.
    /// </summary>
    private IEnumerator DoubleVoidSpawn(GameObject prefabType, int voidNumber, float delay)
    {
        VoidSpawn(prefabType, voidNumber);

        yield return new WaitForSeconds(delay);

        VoidSpawn(prefabType, voidNumber);
    }

    /// <summary>
    /// Spawns voidNumber voids stacked on the boss. Each runs its own 4-cycle VoidAttack and drifts
    /// apart because it picks its own random targets.
    /// </summary>
    private void VoidSpawn(GameObject prefabType, int voidNumber)
    {
        attackRemaining += voidNumber;

        for(int i = 0; i < voidNumber; i++)
        {
            GameObject ins = Instantiate(prefabType, transform.position, Quaternion.identity);
            ParticleSystem radialPS = ins.GetComponent<ParticleSystem>();

            // Particle modules write through to their particle system, so the module copy passed
            // here still changes the live radial speed.
            StartCoroutine(VoidAttack(radialPS, radialPS.transform, radialPS.velocityOverLifetime, 4));
        }
    }

    /// <summary>
    /// Each cycle glides over 1 s to a random point, waits 2 s, and pulls particles inward (radial
    /// -3) for 1 s. It then bursts outward (radial 20) while enabling DamageExplosion four times
    /// 0.5 s apart, and resets radial to 0.
    /// </summary>
    private IEnumerator VoidAttack(ParticleSystem ps, Transform psTransform, ParticleSystem.VelocityOverLifetimeModule velocityOverLifetimeModule, int attacksRemaining)
    {
        while (attacksRemaining > 0)
        {
            DamageExplosion damageExplosion = psTransform.GetComponent<DamageExplosion>();

            Vector2 halfSize = voidSize * 0.5f;
            // Picks a point in the voidSize box centred on voidOffset. For example, voidSize (10,
            // 6) gives x in [-5, 5] and y in [-3, 3] before the offset is applied.
            Vector2 randomPosition = new Vector2(Random.Range(-halfSize.x, halfSize.x), Random.Range(-halfSize.y, halfSize.y)) + voidOffset;
            Vector3 startPos = psTransform.position;

            float t = 0;
            AudioManager.Instance.PlaySound("boss void move");

            while (t < 1f)
            {
                psTransform.position = Vector3.Lerp(startPos, randomPosition, t / 1f);
                t += Time.deltaTime;

                yield return null;
            }

            // Snaps to the exact target, since the last Lerp step stops just short of t = 1.
            psTransform.position = randomPosition;

            yield return new WaitForSeconds(2);

            velocityOverLifetimeModule.radial = new ParticleSystem.MinMaxCurve(-3);

            CameraManager.Instance.SetLensDistortion(-0.3f, 1f, 0.95f, 0.05f);
            CameraManager.Instance.SetShake(0.002f, 1f, 1f, 0f);
            CameraManager.Instance.SetZoom(0.5f, 1f, 0.95f, 0.05f);
            CameraManager.Instance.SetSaturation(-100f, 1f, 0.95f, 0.05f);

            yield return new WaitForSeconds(1);

            velocityOverLifetimeModule.radial = new ParticleSystem.MinMaxCurve(20);

            CameraManager.Instance.SetShake(0.1f, 2f, 0f, 0.3f);
            CameraManager.Instance.SetChromaticAberration(1f, 2f, 0f, 0.3f);
            CameraManager.Instance.SetSaturation(100f, 2f, 0f, 0.3f);
            CameraManager.Instance.SetVignette(0.4f, 2f, 0.05f, 0.3f);

            AudioManager.Instance.PlaySound("boss void");

            for (int i = 0; i < 4; i++)
            {
                damageExplosion.enabled = true;

                yield return new WaitForSeconds(0.5f);
            }

            velocityOverLifetimeModule.radial = new ParticleSystem.MinMaxCurve(0);

            attacksRemaining--;
        }

        // Stops emitting, and the Destroy stop action removes the void's GameObject once its
        // remaining particles have died.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        ParticleSystem.MainModule main = ps.main;
        main.stopAction = ParticleSystemStopAction.Destroy;

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Draws the same box that VoidAttack samples, so voidOffset and voidSize can be tuned in the
    /// Scene view.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.brown;

        Gizmos.DrawWireCube(voidOffset, voidSize);
    }
    #endregion

    #region Screen Tearing
    /// <summary>
    /// Adds 2 because each of the two screen halves reports once. It zooms for 3 s, desaturates,
    /// then shows the split line at the camera and swings it to a random angle in [-90, 90] with
    /// ease-in-out. After a 2 s hold, it spawns the halves and enables the UI camera that shows
    /// them.
    /// </summary>
    private IEnumerator ScreenTearingSetup()
    {
        attackRemaining += 2;

        CameraManager.Instance.SetZoom(2.5f, 3f, 3f, 0, true);
        CameraManager.Instance.SetLensDistortion(-0.3f, 3f, 1.5f, 1.5f);

        yield return new WaitForSeconds(3f);

        CameraManager.Instance.SetSaturation(-100f, splitLineDuration + 2, 1, 1);

        yield return new WaitForSeconds(1);

        splitLine.transform.position = cam.transform.position;

        splitLine.Play();

        AudioManager.Instance.PlaySound("boss split line spawn");

        CameraManager.Instance.SetChromaticAberration(1f, splitLineDuration + 1, 0.1f, 1);
        CameraManager.Instance.SetShake(0.01f, splitLineDuration + 1, 0.1f, 1);

        float targetRotation = Random.Range(-90f, 90f);
        float startRotation = splitLine.transform.eulerAngles.z;
        float t = 0f;

        while (t < splitLineDuration)
        {
            float normalizedTime = t / splitLineDuration;
            float easedTime = EaseInOutQuad(normalizedTime);

            float currentRotation = Mathf.Lerp(startRotation, targetRotation, easedTime);
            splitLine.transform.rotation = Quaternion.Euler(0, 0, currentRotation);

            t += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(2);

        AudioManager.Instance.PlaySound("boss split line opening");

        StartCoroutine(SpawnScreenSide(targetRotation));
        // Adding 180 degrees makes the second half move in the opposite direction, so the halves
        // part.
        StartCoroutine(SpawnScreenSide(targetRotation + 180));

        uiCamera.gameObject.SetActive(true);
        splitContainer.parent.gameObject.SetActive(true);

        CameraManager.Instance.SetChromaticAberration(2f, splitTime, 0.5f, 0.5f);
        CameraManager.Instance.SetShake(0.01f, splitTime, 0.5f, 0.5f);
        CameraManager.Instance.SetVignette(0.4f, 300, 0.5f, 0f);

        yield return new WaitForSeconds(splitTime - 0.5f);

        CameraManager.Instance.SetShake(0.005f, 300, 0.5f, 0);
    }

    /// <summary>
    /// Parents a half under splitContainer, turns it to targetRotation and offsets it 1500 along
    /// its up direction. It then puts its first child back at the camera position with no rotation,
    /// so the image starts lined up with the screen. Over splitTime the offset grows, eased, to
    /// 1500 + splitDistance, and then the half reports done.
    /// </summary>
    private IEnumerator SpawnScreenSide(float targetRotation)
    {
        Vector3 camPosition = cam.transform.position;
        camPosition.z = 0f;

        GameObject splitIns = Instantiate(splitPrefab, Vector3.zero, Quaternion.identity, splitContainer);
        splitIns.transform.rotation = Quaternion.Euler(0f, 0f, targetRotation);
        splitIns.transform.localPosition = splitIns.transform.up * 1500;

        GameObject rawImageIns = splitIns.transform.GetChild(0).gameObject;
        rawImageIns.transform.position = camPosition;
        rawImageIns.transform.rotation = Quaternion.identity;

        float t = 0f;

        while (t < splitTime)
        {
            float normalizedTime = t / splitTime;
            float easedTime = EaseInOutQuad(normalizedTime);

            splitIns.transform.localPosition = splitIns.transform.up * (1500f + splitDistance * easedTime);

            t += Time.deltaTime;

            yield return null;
        }

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Quadratic ease in and out on [0, 1]: 0.25 maps to 0.125, 0.5 to 0.5, and 0.75 to 1 - 0.5²/2
    /// = 0.875, so motion starts and ends slowly.
    /// </summary>
    private float EaseInOutQuad(float t)
    {
        return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
    }
    #endregion

    #region Split Knife
    /// <summary>
    /// Fires 100 knives, one every 0.2 s, for 20 s of spawning. The counter takes all 100 up front,
    /// so the next attack waits for the last knife.
    /// </summary>
    private IEnumerator SplitKnifeAttack()
    {
        attackRemaining += 100;

        for (int i = 0; i < 100; i++)
        {
            StartCoroutine(SpawnSplitKnife());

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Starts just beyond the camera's top edge and aims at a random point on the bottom edge. The
    /// knife drifts at screenKnifeSpeed.x for 2 s, then speeds up to screenKnifeSpeed.y on the same
    /// heading.
    /// </summary>
    private IEnumerator SpawnSplitKnife()
    {
        Vector2 randomPosition = RandomHorizontalEdgePosition(true, 1f);
        Vector2 randomTarget = RandomHorizontalEdgePosition(false);
        Vector2 directionToTarget = randomTarget - randomPosition;

        GameObject knife = Instantiate(knifeVoidPrefab, randomPosition, Quaternion.identity);
        knife.transform.up = directionToTarget.normalized;

        Rigidbody2D rb = knife.GetComponent<Rigidbody2D>();
        rb.linearVelocity = knife.transform.up * screenKnifeSpeed.x;

        yield return new WaitForSeconds(2f);

        AudioManager.Instance.PlaySound("boss knife launch");

        rb.linearVelocity = knife.transform.up * screenKnifeSpeed.y;

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Picks a random x across the view at the top or bottom y. The depth is 0 for an orthographic
    /// camera and the near clip plane otherwise.
    /// </summary>
    private Vector2 RandomHorizontalEdgePosition(bool top, float outwardStep = 0)
    {
        float z = cam.orthographic ? 0f : cam.nearClipPlane;

        Vector3 a = cam.ViewportToWorldPoint(new Vector3(0, 0, z));
        Vector3 b = cam.ViewportToWorldPoint(new Vector3(1, 1, z));

        float xMin = a.x;
        float xMax = b.x;
        float y = top ? b.y : a.y;

        Vector2 result = new Vector2(Random.Range(xMin, xMax), y);

        // Apply outward nudge
        if (outwardStep != 0)
        {
            // Points from the camera centre to the sampled point, so a positive step moves the
            // point away from the view's middle.
            Vector2 outward = (result - (Vector2)cam.transform.position).normalized;
            result += outward * outwardStep;
        }

        return result;
    }
    #endregion

    #region Void line (Dash)
    /// <summary>
    /// Spawns 100 lines, one every 0.15 s, for 15 s of spawning.
    /// </summary>
    private IEnumerator VoidLineAttack()
    {
        attackRemaining += 100;

        for (int i = 0; i < 100; i++)
        {
            StartCoroutine(SpawnVoidLine());

            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Each line starts 15 units from the camera centre at 22.5 to 157.5 degrees, along the upper
    /// arc; at 90 degrees it sits straight above. It points where the player is now, turned by a
    /// random -30 to 30 degrees. The line keeps the warning's heading and does not follow the
    /// player.
    /// </summary>
    private IEnumerator SpawnVoidLine()
    {
        Vector2 center = cam.transform.position;

        float angleDeg = Random.Range(22.5f, 157.5f);
        float angleRad = angleDeg * Mathf.Deg2Rad;

        Vector2 dir = new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));

        Vector2 randomPosition = center + dir * 15f;
        float randomRotate = Random.Range(-30f, 30f);

        Vector2 directionToPlayer = (Vector2)PlayerController.Instance.transform.position - randomPosition;

        GameObject voidLineWarning = Instantiate(voidLineWarningPrefab, randomPosition, Quaternion.identity);
        voidLineWarning.transform.up = directionToPlayer;
        voidLineWarning.transform.Rotate(0, 0, randomRotate);
        // The warning lives 3 s and the line, spawned 1 s later, lives 2 s, so both disappear
        // together.
        Destroy(voidLineWarning, 3f);

        yield return new WaitForSeconds(1f);

        GameObject voidLine = Instantiate(voidLinePrefab, randomPosition, Quaternion.identity);
        voidLine.transform.up = directionToPlayer;
        voidLine.transform.Rotate(0, 0, randomRotate);
        Destroy(voidLine, 2f);

        AudioManager.Instance.PlaySound("boss void line");

        CameraManager.Instance.SetShake(0.05f, 0.1f, 0.0f, 0.1f);
        CameraManager.Instance.SetChromaticAberration(0.05f, 0.1f, 0.0f, 0.1f);

        StartCoroutine(DecreaseAttack());
    }
    #endregion

    #region Bomb
    private IEnumerator BombAttack()
    {
        attackRemaining += 40;

        for (int i = 0; i < 40; i++)
        {
            StartCoroutine(SpawnBomb());

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Marks a random in-view spot, then places the bomb there 2 s later. The warning lingers for
    /// the first 1 s of the bomb's 2 s life.
    /// </summary>
    private IEnumerator SpawnBomb()
    {
        Vector2 randomPosition = RandomPointInView(padding: 3f);

        GameObject bombWarning = Instantiate(bombWarningPrefab, randomPosition, Quaternion.identity);
        Destroy(bombWarning, 3f);

        AudioManager.Instance.PlaySound("boss bomb warning");

        yield return new WaitForSeconds(2f);

        GameObject bomb = Instantiate(bombPrefab, randomPosition, Quaternion.identity);
        Destroy(bomb, 2f);

        CameraManager.Instance.SetShake(0.05f, 0.5f, 0.25f, 0.25f);
        CameraManager.Instance.SetChromaticAberration(0.5f, 0.5f, 0.25f, 0.25f);

        AudioManager.Instance.PlaySound("boss bomb");

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Padding shrinks the box on every side. For example, a view from (-9, -5) to (9, 5) with
    /// padding 3 gives x in [-6, 6] and y in [-2, 2].
    /// </summary>
    private Vector2 RandomPointInView(float padding = 0f)
    {
        Vector3 min = cam.ViewportToWorldPoint(new Vector3(0, 0, cam.nearClipPlane));
        Vector3 max = cam.ViewportToWorldPoint(new Vector3(1, 1, cam.nearClipPlane));

        float x = Random.Range(min.x + padding, max.x - padding);
        float y = Random.Range(min.y + padding, max.y - padding);

        return new Vector2(x, y);
    }
    #endregion

    /// <summary>
    /// Reports once without adding to the counter. This drops the counter below zero and releases
    /// the next attack right away while the walls close in.
    /// </summary>
    private void EndWall()
    {
        SceneData.CanDie = true;

        StartCoroutine(SpawnEndWall(CameraEdge.Top));
        StartCoroutine(SpawnEndWall(CameraEdge.Left));
        StartCoroutine(SpawnEndWall(CameraEdge.Bottom));
        StartCoroutine(SpawnEndWall(CameraEdge.Right));

        StartCoroutine(DecreaseAttack());
    }

    /// <summary>
    /// Each wall starts 50 px beyond the middle of its container edge, rotated 0, 90, 180 or 270
    /// degrees by edge. It moves linearly toward the container point matching world (0, -6) over
    /// endWallDuration. The target is computed once at spawn.
    /// </summary>
    private IEnumerator SpawnEndWall(CameraEdge edge)
    {
        Vector2 startLocal = EdgeCenterOutsideUI(edge);
        Vector2 targetLocal = WorldToAnchoredInContainer(new Vector2(0, -6f));

        GameObject wall = Instantiate(endWallPrefab, endWallContainer);
        RectTransform wallRt = wall.GetComponent<RectTransform>();

        wallRt.anchoredPosition = startLocal;
        wallRt.localRotation = Quaternion.Euler(0, 0, 
            edge switch
            {
                CameraEdge.Top => 0,
                CameraEdge.Left => 90,
                CameraEdge.Bottom => 180,
                CameraEdge.Right => 270,
                _ => 0
            });

        float t = 0f;
        while (t < endWallDuration)
        {
            wallRt.anchoredPosition = Vector2.Lerp(startLocal, targetLocal, t / endWallDuration);
            t += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Projects the world point to the screen through worldCamera, then into endWallContainer's
    /// local space. A Screen Space Overlay canvas needs a null camera for that step, and any other
    /// render mode uses the canvas camera.
    /// </summary>
    private Vector2 WorldToAnchoredInContainer(Vector2 worldPos)
    {
        Vector3 screen = worldCamera.WorldToScreenPoint(new Vector3(worldPos.x, worldPos.y, 0f));

        Camera uiCam = (canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : canvas.worldCamera;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            endWallContainer,
            screen,
            uiCam,
            out Vector2 local
        );

        return local;
    }

    /// <summary>
    /// Returns half the container size plus offsetPx. For example, a 1920 by 1080 container gives
    /// Top (0, 590) and Left (-1010, 0).
    /// </summary>
    private Vector2 EdgeCenterOutsideUI(CameraEdge edge, float offsetPx = 50f)
    {
        float w = endWallContainer.rect.width * 0.5f;
        float h = endWallContainer.rect.height * 0.5f;

        return edge switch
        {
            CameraEdge.Top => new Vector2(0, h + offsetPx),
            CameraEdge.Bottom => new Vector2(0, -h - offsetPx),
            CameraEdge.Left => new Vector2(-w - offsetPx, 0),
            CameraEdge.Right => new Vector2(w + offsetPx, 0),
            _ => Vector2.zero
        };
    }
}
