/*
 * Drives one chosen property from an AnimationCurve over time: local scale, Y rotation, a child
 * particle system's emission rate, or a material value. Activate plays the curve forward from 0 to
 * 1 and Deactivate plays it backward from 1 to 0. Each direction runs in a coroutine that samples
 * once per frame and ends with an exact endpoint sample. Awake must run before either, because it
 * defaults the target to this transform and caches the emission module or original scale that
 * EvaluateCurve reads. EvaluateCurve multiplies the curve value by curveMagnitudeScale and writes
 * it to the property picked by type.
 */
using System.Collections;
using UnityEngine;


public class CurveTrap : Trap
{


    /// <summary>
    /// Scale, ScaleFlat and RotY take 0, 1 and 2; later values are numbered explicitly in groups by
    /// target kind. Unity saves enum fields as numbers, so renumbering changes what existing
    /// components load as.
    /// </summary>
    public enum Type
    {
        #region TRANSFORM
        Scale,
        ScaleFlat,
        RotY,
        #endregion
        #region PARTICLE_SYSTEM
        ShurikenEmitRate = 20,
        #endregion
        #region MATERIAL
        BlendMatProperty = 30,
        SEAlpha = 40,
        TintAlpha = 41,
        MatFloatProperty = 50 // user selected float property
        #endregion
    }


    #region DECLARATIONS

    /// <summary>
    /// type decides both what Awake caches and which branch EvaluateCurve runs, so changing it
    /// after Awake leaves the cache set up for the old type.
    /// </summary>
    public Type type = Type.Scale;
    public AnimationCurve curve;
    [Range(0.1f, 100f)]
    [Tooltip("Multiplies the curve's value as it's applied to the targeted property")]
    public float curveMagnitudeScale = 1f;
    /// <summary>
    /// Example: at 60 fps with curveTimeScale 2, t grows by about 0.033 per frame and reaches 1
    /// after roughly 30 frames.
    /// </summary>
    [Range(0.1f, 10f)]
    [Tooltip("Multiplies the progression of time through the curve, which by default takes 1 second. Setting this to 2, for example, will make the evaluation take 0.5 seconds.")]
    public float curveTimeScale = 1f;
    [Tooltip("(Optional) Target a transform different from the one this trap is attached to")]
    public Transform targetObject;

    #region TRANSFORM
    [Header("SCALE PARAMETERS")]
    [Tooltip("When scaling, will only scale on the ticked axis.")]
    public bool scaleX = true, scaleY = true, scaleZ = true;
    #endregion

    #region PARTICLE_SYSTEM
    private ParticleSystem.EmissionModule shuriken;
    #endregion

    #region MATERIAL
    [Header("MATERIAL PARAMETERS")]
    [Tooltip("If the curve type is set to MatFloatProperty, this is the shader's property to manipulate. The defined property MUST be a float")]
    public string matProperty;
    [Tooltip("For if an object has multiple materials attached to the renderer.")]
    public bool effectAllMats;
    #endregion

    #region TEMP_VARS
    /// <summary>
    /// Captured once in Awake, so the scale cases work relative to the size at load, not the size
    /// at activation.
    /// </summary>
    private Vector3 originScale;
    private Vector3 newScale;
    private float rotYAmount;
    #endregion
    #endregion


    #region EVENTS

    /// <summary>
    /// Runs when the component is added or reset in the editor; it picks ShurikenEmitRate if this
    /// object or a child has a ParticleSystem.
    /// </summary>
    private void Reset()
    {
        if (GetComponentInChildren<ParticleSystem>())
            type = Type.ShurikenEmitRate;
    }

    private void Awake()
    {
        if (targetObject == null)
            targetObject = transform;


        switch (type)
        {
            case Type.ShurikenEmitRate:
                // Uses the first ParticleSystem on this object or its children, not one under
                // targetObject.
                shuriken = GetComponentInChildren<ParticleSystem>().emission;
                break;
            case Type.Scale:
            case Type.ScaleFlat:
                originScale = targetObject.localScale;
                break;
        }
    }

    #endregion


    #region VIRTUAL_OVERRIDE

    public override void Activate()
    {
        base.Activate();

        // Stopping first means a repeated Activate restarts from t = 0 instead of running two
        // coroutines that write the same property.
        StopAllCoroutines();
        StartCoroutine(CurveIn());
    }

    IEnumerator CurveIn()
    {
        float t = 0;

        // With curveTimeScale 1 at 60 fps, t advances about 0.0167 per frame. The last sample
        // inside the loop is usually just under 1.
        while (t < 1)
        {
            EvaluateCurve(t);
            t += Time.deltaTime * curveTimeScale;
            yield return null;
        }

        // Snaps to the curve's end value whatever the frame timing was.
        EvaluateCurve(1);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Each call stops the other's coroutine, so only one writes the property.
        StopAllCoroutines();
        StartCoroutine(CurveOut());
    }

    IEnumerator CurveOut()
    {
        // Always starts from 1, even when CurveIn was cut off partway, so the property first jumps
        // to the curve's end value.
        float t = 1;

        while (t > 0)
        {
            EvaluateCurve(t);
            t -= Time.deltaTime * curveTimeScale;
            yield return null;
        }
        EvaluateCurve(0);
    }

    #endregion


    #region CURVE_EVALUATION

    void EvaluateCurve(float t)
    {
        switch (type)
        {
            case Type.ShurikenEmitRate:
                // The emission module was cached in Awake; writing through it sets the particle
                // system's rate.
                shuriken.rate = new ParticleSystem.MinMaxCurve(curve.Evaluate(t) * curveMagnitudeScale);
                break;
            case Type.Scale:
                // Starting from originScale keeps unticked axes at their original size. Example:
                // origin (2,2,2), curve value 0.5, magnitude 1, only scaleX ticked gives (1,2,2).
                newScale = originScale;
                if (scaleX) newScale.x = originScale.x * curve.Evaluate(t) * curveMagnitudeScale;
                if (scaleY) newScale.y = originScale.y * curve.Evaluate(t) * curveMagnitudeScale;
                if (scaleZ) newScale.z = originScale.z * curve.Evaluate(t) * curveMagnitudeScale;
                targetObject.localScale = newScale;
                break;
            case Type.ScaleFlat:
                // Scales all three axes and then restores Y, so height stays fixed and the
                // scaleX/Y/Z flags are ignored. Example: origin (1,3,1) with curve value 2 gives
                // (2,3,2).
                Vector3 scale = (originScale * curve.Evaluate(t)) * curveMagnitudeScale;
                scale.y = originScale.y;
                targetObject.localScale = scale;
                break;
            case Type.RotY:
                rotYAmount = curve.Evaluate(t) * curveMagnitudeScale;
                // Replaces the whole local rotation, so any X or Z rotation on the target is lost.
                targetObject.localRotation = Quaternion.Euler(0f, rotYAmount, 0f);
                break;

            case Type.BlendMatProperty:
                // The material cases act on the mat member, not on targetObject.
                mat.SetFloat("_Blend", curve.Evaluate(t) * curveMagnitudeScale);
                break;
            case Type.SEAlpha:
                // With effectAllMats, every material on this object's SkinnedMeshRenderer gets the
                // new alpha; that renderer is checked first, with the MeshRenderer as fallback.
                // The RGB values always come from the mat member's _TintColor.
                if (effectAllMats)
                {
                    if (GetComponent<SkinnedMeshRenderer>())
                    {
                        foreach (Material mat in GetComponent<SkinnedMeshRenderer>().materials)
                            mat.SetColor("_TintColor", new Color(this.mat.GetColor("_TintColor").r,
                                                                    this.mat.GetColor("_TintColor").g,
                                                                    this.mat.GetColor("_TintColor").b,
                                                                    curve.Evaluate(t) * curveMagnitudeScale));
                    }
                    else if (GetComponent<MeshRenderer>())
                    {
                        foreach (Material mat in GetComponent<MeshRenderer>().materials)
                            mat.SetColor("_TintColor", new Color(this.mat.GetColor("_TintColor").r,
                                                                    this.mat.GetColor("_TintColor").g,
                                                                    this.mat.GetColor("_TintColor").b,
                                                                    curve.Evaluate(t) * curveMagnitudeScale));
                    }
                }
                else
                    mat.SetColor("_TintColor", new Color(mat.GetColor("_TintColor").r,
                                                                    mat.GetColor("_TintColor").g,
                                                                    mat.GetColor("_TintColor").b,
                                                                    curve.Evaluate(t) * curveMagnitudeScale));
                break;
            case Type.TintAlpha:
                this.mat.SetColor("_Tint", new Color(this.mat.GetColor("_Tint").r,
                                                                    this.mat.GetColor("_Tint").g,
                                                                    this.mat.GetColor("_Tint").b,
                                                                    curve.Evaluate(t) * curveMagnitudeScale));
                break;
            case Type.MatFloatProperty:
                // matProperty must name a float shader property; it receives the scaled curve
                // value.
                mat.SetFloat(matProperty, curve.Evaluate(t) * curveMagnitudeScale);
                break;
        }
    }

    #endregion
}
