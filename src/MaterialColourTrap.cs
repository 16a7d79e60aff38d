/*
 * Swaps a shader colour property to newCol on activation and restores the colour read at Start on
 * deactivation.
 */
using UnityEngine;
using System;

public class MaterialColourTrap : Trap {

	[Tooltip("This string should corrospond with the shader property name. Base Shaders _Tint, _EmissiveTint, SE Shaders _EmissionColor")]
	public String materialProperty;

	public Color newCol;

	Color oldCol;


	void Start () {
		// ren.material is this renderer's own material instance, so other objects sharing the
		// material keep their colour.
		oldCol = ren.material.GetColor(materialProperty);
	}

	public override void Activate ()
	{
		ren.material.SetColor(materialProperty, newCol);
	}

	public override void Deactivate ()
	{
		ren.material.SetColor(materialProperty, oldCol);	
	}
}
