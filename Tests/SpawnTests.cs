/*
 * Checks spawners that act when a scene starts. Each test makes its components through Make and
 * runs a frame so their start-up code fires. It then finds clones by Unity's "(Clone)" name suffix
 * or checks active flags. Several spawners are expected to destroy or remove themselves once done,
 * which Unity's overloaded == null reports for destroyed objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Drops and chance spawns made when a scene starts.</summary>
public class SpawnTests : GameTest
{
	[Fact]
	public void BundleDropsOneOfItsPrefabsInItsPlace()
	{
		GameObject acorn = new GameObject("Acorn");
		DroppableBundle bundle = Make<DroppableBundle>("Bundle");
		bundle.transform.position = new Vector3(1f, 2f, 3f);
		bundle.droppables = new[] { acorn };

		Engine.Run(1);

		GameObject drop = GameObject.Find("Acorn(Clone)");
		Assert.NotNull(drop);
		Assert.Equal(new Vector3(1f, 2f, 3f), drop.transform.position);
		// Unity's == null is true for a destroyed object, so this checks that the bundle removed
		// itself after dropping its prefab.
		Assert.True(bundle == null);
	}

	[Fact]
	public void ChanceSpawnRollsOnceAndRemovesItself()
	{
		ObjectChanceSpawn always = Make<ObjectChanceSpawn>("Always");
		always.chanceToSpawn = 100;
		// This spawner keeps its default chanceToSpawn, which the test expects to deactivate the
		// object.
		ObjectChanceSpawn never = Make<ObjectChanceSpawn>("Never");

		Engine.Run(1);

		Assert.True(always.gameObject.activeSelf);
		Assert.False(never.gameObject.activeSelf);
		Assert.Null(always.GetComponent<ObjectChanceSpawn>());
	}

	[Fact]
	public void GroupActivatesItsCountOfChildrenCappedAtAll()
	{
		ObjectChanceSpawnGroup two = Make<ObjectChanceSpawnGroup>("Two");
		two.numToSpawn = 2;
		ObjectChanceSpawnGroup many = Make<ObjectChanceSpawnGroup>("Many");
		many.numToSpawn = 9;
		for (int i = 0; i < 5; i++)
		{
			new GameObject("a" + i).transform.SetParent(two.transform);
			new GameObject("b" + i).transform.SetParent(many.transform);
		}

		Engine.Run(1);

		Assert.Equal(2, two.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
		// Nine children are asked for but only five exist, so all five end active and the request
		// is capped rather than failing.
		Assert.Equal(5, many.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
	}

	[Fact]
	public void PropIsReplacedUnderTheSameParent()
	{
		GameObject replacement = new GameObject("Bush");
		replacement.transform.localScale = new Vector3(3f, 3f, 3f);
		GameObject parent = new GameObject("Props");
		GameObject prop = null;
		Engine.Build(() =>
		{
			prop = new GameObject("Placeholder");
			prop.transform.SetParent(parent.transform);
			prop.AddComponent<ReplaceAtRuntime>().replaceWith = replacement;
		});

		Engine.Run(1);

		Transform bush = parent.transform.FindChild("Bush(Clone)");
		Assert.NotNull(bush);
		// The prefab's scale of 3 is not kept: the clone ends at unit scale, the scale of the
		// placeholder it replaced.
		Assert.Equal(Vector3.one, bush.localScale);
		Assert.True(prop == null);
	}

	[Fact]
	public void ClickSpawnsTheEffectWhereTheMouseRayHits()
	{
		Camera cam = Make<Camera>("Main");
		cam.tag = "MainCamera";
		BoxCollider ground = Make<BoxCollider>("Ground");
		ground.transform.position = new Vector3(0f, 0f, 10f);
		VFXTestInstantiator tester = Make<VFXTestInstantiator>("Tester");
		tester.effect = new GameObject("Puff");
		Engine.Run(1);

		// The click at screen centre casts from the tagged main camera toward the box at z 10. A
		// default BoxCollider is one unit deep, so its near face, and the expected hit point, is
		// at z 9.5.
		Engine.ClickMouse(0, new Vector3(Engine.screenWidth / 2f, Engine.screenHeight / 2f, 0f));
		Engine.Run(1);

		GameObject puff = GameObject.Find("Puff(Clone)");
		Assert.NotNull(puff);
		Assert.Equal(9.5f, puff.transform.position.z, 3);
	}

	[Fact]
	public void BrokenWeaponPiecesFlyUpward()
	{
		BrokenWeapon broken = Make<BrokenWeapon>("Broken");
		Rigidbody shard = Make<Rigidbody>("Shard", broken.transform);
		// Gravity is off so that any upward velocity comes from the broken weapon's start-up push,
		// not from a fall.
		shard.useGravity = false;

		Engine.Run(1);

		Assert.True(shard.velocity.y > 0f);
	}
}
