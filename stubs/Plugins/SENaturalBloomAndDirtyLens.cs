// Stand-in for the SE Natural Bloom & Dirty Lens asset's SENaturalBloomAndDirtyLens: a camera effect switched with enabled, nothing rendered.
using UnityEngine;

/// <summary>The bloom and lens-dirt camera effect.</summary>
public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}
