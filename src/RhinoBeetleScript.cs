/*
 * A rhino beetle enemy that turns root motion on before base setup and then starts idling.
 * Animation events fade the eye emission to red, green or clear and switch the weapon on or off to
 * match. Each beetle joins the shared static beetles list through the type-list hooks.
 */
using UnityEngine;
using SolriVia;
using System.Collections.Generic;
using JetBrains.Annotations;

public class RhinoBeetleScript : EnemyScript 
{
//	GLOBAL VARIABLES
	[Header("Rhino Beetle Parameters")]
	[SerializeField] private Renderer eyeRenderer;
	
	public static List<WEntity> beetles = new List<WEntity>();

    //	START & UPDATE
	protected override void Start ()
	{
		rootMotion = true;
		
		base.Start();
		
		IdleInit();
	}

	//	ANIMATION CALLBACK METHODS
	[UsedImplicitly]
	void SetEyesAngry ()
	{
		StartCoroutine(LerpEmissionColour(eyeRenderer.material, Color.red));
		EnableWeapon();
	}
	
	[UsedImplicitly]
	void SetEyesPassive ()
	{
		StartCoroutine(LerpEmissionColour(eyeRenderer.material, Color.green));
		DisableWeapon();
	}
	
	[UsedImplicitly]
	void SetEyesDead ()
	{
		StartCoroutine(LerpEmissionColour(eyeRenderer.material, Color.clear));
		DisableWeapon();
	}

	protected override void AddToTypeLists()
	{
		beetles.Add(this);
	}

	protected override void RemoveFromTypeLists()
	{
		beetles.Remove(this);
	}
}
