using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

/// <summary>
/// Camera effects for the attacks. Every Set method takes (value, duration, fadeIn, fadeOut): the
/// effect rises linearly from 0 to value over fadeIn, holds, and falls back to 0 over the last
/// fadeOut seconds of duration; a fade of 0 is a jump. A new call on an effect replaces the one
/// that is running.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;

    public Volume volume;

    private Camera cam;
    private float baseSize;
    private Vector3 basePosition;

    private LensDistortion lensDistortion;
    private ChromaticAberration chromaticAberration;
    private ColorAdjustments colorAdjustments;
    private Vignette vignette;

    private readonly Dictionary<string, Coroutine> running = new Dictionary<string, Coroutine>();

    private void Awake()
    {
        Instance = this;

        cam = GetComponent<Camera>();
        baseSize = cam.orthographicSize;
        basePosition = transform.position;

        volume.profile.TryGet(out lensDistortion);
        volume.profile.TryGet(out chromaticAberration);
        volume.profile.TryGet(out colorAdjustments);
        volume.profile.TryGet(out vignette);
    }

    /// <summary>
    /// Narrows the view by zoom units. With keepZoom the zoom stays at its value once the time is
    /// up instead of falling back.
    /// </summary>
    public void SetZoom(float zoom, float duration, float fadeIn, float fadeOut, bool keepZoom = false)
    {
        Run("zoom", value => cam.orthographicSize = baseSize - value, zoom, duration, fadeIn, fadeOut, keepZoom);
    }

    /// <summary>
    /// Moves the camera to a random point within a circle of the given radius every frame.
    /// </summary>
    public void SetShake(float radius, float duration, float fadeIn, float fadeOut)
    {
        Run("shake", value => transform.position = basePosition + (Vector3)(Random.insideUnitCircle * value), radius, duration, fadeIn, fadeOut);
    }

    public void SetLensDistortion(float intensity, float duration, float fadeIn, float fadeOut)
    {
        Run("lens distortion", value => lensDistortion.intensity.value = value, intensity, duration, fadeIn, fadeOut);
    }

    public void SetChromaticAberration(float intensity, float duration, float fadeIn, float fadeOut)
    {
        Run("chromatic aberration", value => chromaticAberration.intensity.value = value, intensity, duration, fadeIn, fadeOut);
    }

    public void SetSaturation(float saturation, float duration, float fadeIn, float fadeOut)
    {
        Run("saturation", value => colorAdjustments.saturation.value = value, saturation, duration, fadeIn, fadeOut);
    }

    public void SetVignette(float intensity, float duration, float fadeIn, float fadeOut)
    {
        Run("vignette", value => vignette.intensity.value = value, intensity, duration, fadeIn, fadeOut);
    }

    private void Run(string effect, Action<float> apply, float target, float duration, float fadeIn, float fadeOut, bool keep = false)
    {
        if (running.TryGetValue(effect, out Coroutine current))
        {
            StopCoroutine(current);
        }

        running[effect] = StartCoroutine(Fade(apply, target, duration, fadeIn, fadeOut, keep));
    }

    private IEnumerator Fade(Action<float> apply, float target, float duration, float fadeIn, float fadeOut, bool keep)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            float rise = fadeIn > 0f ? t / fadeIn : 1f;
            float fall = fadeOut > 0f ? (duration - t) / fadeOut : 1f;

            apply(target * Mathf.Clamp01(Mathf.Min(rise, fall)));

            yield return null;
        }

        apply(keep ? target : 0f);
    }
}
