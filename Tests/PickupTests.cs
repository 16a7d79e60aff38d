/*
 * Exercises pickups placed beside a player who has just entered a level. Most tests build the
 * pickup with Touching and run a few engine frames. They then assert the player's counters,
 * health, save entries and animation, the achievement stats, and that the pickup object is
 * destroyed. Some tests first build traps or sound cues and check that these fire. The constructor
 * clears the statics that pickups write, so counts and flags in each test start from this test's
 * own pickups.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using SolriVia;

/// <summary>Motes, health upgrades and pops, lore logs, the shop plinth, drops and spawners, specks and the old lantern.</summary>
public class PickupTests : GameTest
{
	public PickupTests()
	{
		CheevoManager.stats.Clear();
		PopInDisplay.lastShown = null;
		MoteDisplay.show = false;
	}

	[Fact]
	public void MotesAddTheirValueAndStayCollected()
	{
		EnterLevel();
		Mote one = Touching<Mote>("Mote", new Vector3(0.3f, 1f, 0f));
		Mote hundred = Touching<Mote>("MoteBundle", new Vector3(-0.3f, 1f, 0f));
		// The bundle is raised to the 100 value after it is built, so the total is 1 + 100 = 101.
		hundred.moteValue = Mote.MoteValue._100;

		Engine.Run(5);

		Assert.Equal(101, Player.motes);
		// Both stats count pickups, not value: two motes give 2.
		Assert.Equal(2, CheevoManager.stats[eStats.motesCollected]);
		Assert.Equal(2, CheevoManager.stats[eStats.totalMotesFound]);
		Assert.True(one == null);
		Assert.True(hundred == null);

		// Its uid is kept: the same mote in its place, as after a reload, is gone before the player can touch it.
		Mote again = Touching<Mote>("MoteBundle", new Vector3(-0.3f, 1f, 0f));
		Engine.Run(5);

		Assert.True(again == null);
		Assert.Equal(101, Player.motes);
	}

	[Fact]
	public void HealthUpgradeAddsAPipAndIsHeldUpBeforeItGoes()
	{
		Player player = EnterLevel();
		// SoapboxManager is added before the pickup component, so it is already present when
		// HealthPickup attaches.
		HealthPickup upgrade = Touching<HealthPickup>("HealthUpgrade", new Vector3(0f, 1f, 0.3f), typeof(SoapboxManager));
		Engine.Run(1);
		// One frame in, the pickup is in progress and counted.
		Assert.Equal(1, HealthPickup.numPickups);

		Engine.Run(4);

		// The maximum rises from 60 to 80, one pip of 20, and health is filled to the new maximum.
		Assert.Equal(80f, Player.maxHp);
		Assert.Equal(80f, Player.hp);
		Assert.Equal(1, CheevoManager.stats[eStats.totalHealthFound]);
		Assert.Equal(1, CheevoManager.stats[eStats.secretHealthFound]);
		// While the item is held up, the player is inactive in the HEALTHPICKUP animation state,
		// the item is parented to the right hand, and its collider is off.
		Assert.Equal(Player.States.inactive, player.state);
		Assert.Equal("HEALTHPICKUP", player.GetComponent<Animator>().layers[0].current.name);
		Assert.Equal(player.locators.rHand, upgrade.transform.parent);
		Assert.False(upgrade.GetComponent<Collider>().enabled);

		// After the 1.6 s hold the pickup is gone and the in-progress count is back at 0.
		Engine.RunFor(1.6f);

		Assert.True(upgrade == null);
		Assert.Equal(0, HealthPickup.numPickups);
	}

	[Fact]
	public void HealthPopHealsAPipButWobblesWhenHealthIsFull()
	{
		Player player = EnterLevel();
		// Cues are made under the HUD's GUI sounds before the pop exists; the test reads their
		// playing flags.
		SoapboxAgent deny = Cue("PopDeny"), heal = Cue("PopCollect");
		player.Hurt(15, DamageTypes.none, Vector3.back);
		// The 1.1 s wait lets the second hit land, because a hit straight after the first is
		// refused; 60 - 15 - 15 = 30.
		Engine.RunFor(1.1f);
		player.Hurt(15, DamageTypes.none, Vector3.back);
		Assert.Equal(30f, Player.hp);

		HealthPop pop = Touching<HealthPop>("HealthPop", new Vector3(0f, 1f, 0.3f));
		Engine.RunFor(0.2f);

		// The pop leaves 51 and plays the heal cue. Its collider turns off at once, and the object
		// is gone 0.4 s later.
		Assert.Equal(51f, Player.hp);
		Assert.True(heal.playing);
		Assert.False(pop.GetComponent<Collider>().enabled);
		Engine.RunFor(0.4f);
		Assert.True(pop == null);

		// Health creeps back up to the pip above; at full, a pop is refused and stays for later.
		Engine.RunFor(9f);
		// Regeneration refills the damaged pip up to 60, which is full health.
		Assert.Equal(60f, Player.hp);
		HealthPop spare = Touching<HealthPop>("HealthPop", new Vector3(0f, 1f, 0.3f));
		Engine.RunFor(1f);

		// The refused pop keeps its object and its enabled collider, and the deny cue plays.
		Assert.True(spare != null);
		Assert.True(spare.GetComponent<Collider>().enabled);
		Assert.True(deny.playing);
		Assert.Equal(60f, Player.hp);
	}

	[Fact]
	public void LoreLogGoesIntoTheSaveAndPopsIn()
	{
		EnterLevel();
		// The mark starts inactive, so only the collect trap can activate it.
		GameObject mark = new GameObject("JournalMark");
		mark.SetActive(false);
		SetObjectsActiveTrap onCollect = null;
		Engine.Build(() =>
		{
			onCollect = Make<SetObjectsActiveTrap>("MarkJournal");
			onCollect.objectsOn = new[] { mark };
		});
		LorePickup log = Touching<LorePickup>("LoreLog", new Vector3(0f, 1f, 0.3f), pickup =>
		{
			// The XML supplies the EN title and body that become the save entry.
			pickup.xmlFile = new TextAsset("Lore-Oath", "<LoreLog><Title EN=\"The Oath\"/><Body EN=\"We keep the light.\"/></LoreLog>");
			pickup.onCollectTrap = onCollect;
		});

		Engine.Run(5);

		Assert.Single(SaveSystem.state.loreLogs);
		Assert.Equal("The Oath", SaveSystem.state.loreLogs[0].title);
		Assert.Equal("We keep the light.", SaveSystem.state.loreLogs[0].body);
		// lastShown names the pop-in that appeared.
		Assert.Equal("Lore", PopInDisplay.lastShown);
		Assert.True(mark.activeSelf);
		Assert.Equal(1, CheevoManager.stats[eStats.totalLoreLogsFound]);
		Assert.Equal(1, CheevoManager.stats[eStats.secretLoreLogsFound]);
		// The collider is removed outright, not only disabled as with the health pickups.
		Assert.Null(log.GetComponent<Collider>());

		Engine.RunFor(0.5f);

		Assert.True(log == null);
		// The save still holds one entry after the object is destroyed.
		Assert.Single(SaveSystem.state.loreLogs);
	}

	[Fact]
	public void ShopPlinthSellsItsItemForMotesAndLetsThePlayerLeave()
	{
		Player player = EnterLevel();
		SoapboxAgent yes = Cue("YesChime"), no = Cue("NoChime");
		GameObject delivered = new GameObject("Delivered");
		delivered.SetActive(false);
		ShopItem plinth = null;
		Engine.Build(() =>
		{
			SetObjectsActiveTrap onBuy = Make<SetObjectsActiveTrap>("OnBuy");
			onBuy.objectsOn = new[] { delivered };
			plinth = Make<ShopItem>("ShopPlinth");
			plinth.transform.position = new Vector3(0f, 0f, 2f);
			// RotationPoint is where the display item is spawned, as the FindChild below shows.
			global::Make.Object(plinth.transform, "RotationPoint").transform.localPosition = Vector3.up;
			// The item data sets both the display item and the bought prefab to Torch, and the
			// price to 30 motes.
			global::Make.Field(plinth, "itemData", new[] { new TextAsset("Shop-Torch", "<ShopItem><DisplayItem path=\"Torch\"/><ItemPrefab path=\"Torch\"/><MoteCost cost=\"30\"/><Title EN=\"Torch\"/><Text EN=\"Lights the dark.\"/></ShopItem>") });
			global::Make.Field(plinth, "trapOnBuy", onBuy);
			FreezePlayerTrap freeze = Make<FreezePlayerTrap>("Freeze");
			freeze.freezeTime = -1f;
			GenericUseTrigger use = Make<GenericUseTrigger>("ShopUse");
			use.tag = "Zones/GenericUse";
			use.showMotes = true;
			// The use zone holds the freeze trap and then the plinth; pressing Use inside the zone
			// fires them.
			use.traps = new Trap[] { freeze, plinth };
			BoxCollider zone = use.gameObject.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(3f, 3f, 3f);
		});
		// 20 motes, ten short of the price, so the first purchase attempt fails.
		Player.motes = 20;
		Engine.Run(2);
		// Two frames let the plinth spawn its display copy.
		Transform display = plinth.transform.FindChild("RotationPoint/Torch(Clone)");
		Assert.NotNull(display);

		Rewired.HostInput.Press("Use");
		Engine.Run(2);

		Assert.Equal(Player.States.inactive, player.state);
		Assert.True(DialogueDisplay.visible);
		Assert.Equal("Torch", DialogueDisplay.title);
		Assert.Equal("Lights the dark.", DialogueDisplay.line);
		// The price is shown through the dialogue's voice field.
		Assert.Equal("30", DialogueDisplay.voice);
		Assert.True(MoteDisplay.show);
		Assert.False(CamRig.canPause);

		// Jump confirms the purchase; with too few motes the no chime plays and nothing else
		// changes.
		Rewired.HostInput.Press("Jump");
		Engine.Run(2);

		Assert.True(no.playing);
		Assert.Equal(20, Player.motes);
		Assert.True(display.gameObject.activeSelf);
		Assert.Equal(Player.States.inactive, player.state);

		// Crouch leaves the shop: the dialogue is hidden, pausing is allowed again, the player
		// stands, and the plinth is not activated.
		Rewired.HostInput.Press("Crouch");
		Engine.RunFor(0.3f);

		Assert.False(DialogueDisplay.visible);
		Assert.True(CamRig.canPause);
		Assert.Equal(Player.States.standing, player.state);
		Assert.False(plinth.activated);

		// Exactly the price, so the purchase leaves 0.
		Player.motes = 30;
		Rewired.HostInput.Press("Use");
		Engine.Run(2);
		Rewired.HostInput.Press("Jump");
		Engine.Run(2);

		Assert.Equal(0, Player.motes);
		Assert.True(yes.playing);
		Assert.False(display.gameObject.activeSelf);
		Assert.True(delivered.activeSelf);
		// There are two torch clones: the hidden display, which is counted even though it is
		// inactive, and the bought item from ItemPrefab.
		Assert.Equal(2, Engine.LiveObjects().Count(go => go.name == "Torch(Clone)"));
		Assert.False(DialogueDisplay.visible);
	}

	[Fact]
	public void DropsAndSpawnersMakeTheirItems()
	{
		EnterLevel();
		GameObject mote = new GameObject("Mote");
		GameObject crate = new GameObject("Crate");
		// The crate template carries specialID 2, which the spawner's applyHoldableID of 7
		// replaces.
		crate.AddComponent<Holdable>().specialID = 2;
		DroppablesTrap drops = null;
		ItemSpawner spawner = null;
		Engine.Build(() =>
		{
			drops = Make<DroppablesTrap>("Urn");
			drops.transform.position = new Vector3(5f, 0f, 0f);
			drops.droppables = new[] { mote };
			// A drop count of 2.5 with a chance of 100 gives three motes in the assert below.
			drops.dropCount = 2.5f;
			drops.dropChance = 100f;
			spawner = Make<ItemSpawner>("CrateChute");
			spawner.transform.position = new Vector3(-5f, 3f, 0f);
			spawner.itemsToSpawn = new[] { crate };
			spawner.secondsBetweenSpawns = 1f;
			spawner.startActivated = true;
			spawner.applyHoldableID = 7;
		});

		drops.Activate();
		Engine.RunFor(0.5f);

		GameObject[] motes = Engine.LiveObjects().Where(go => go.name == "Mote(Clone)").ToArray();
		Assert.Equal(3, motes.Length);
		// Each mote lies within 1 of a point one unit above the urn.
		Assert.All(motes, m => Assert.True(Vector3.Distance(m.transform.position, new Vector3(5f, 1f, 0f)) <= 1f));
		// Half a second in there is no crate yet, although the spawner starts activated with one
		// second between spawns.
		Assert.Empty(Crates());

		Engine.RunFor(3f);

		// After 3.5 s in all there is still a single crate, so the spawner does not add more while
		// its crate exists.
		Holdable first = Assert.Single(Crates());
		Assert.Equal(7, first.specialID);

		Object.Destroy(first.gameObject);
		// Destroying the crate brings a new one within 0.2 s; NotSame proves it is a different
		// object.
		Engine.RunFor(0.2f);

		Holdable second = Assert.Single(Crates());
		Assert.NotSame(first, second);
	}

	[Fact]
	public void CutPlantShowsItsStumpAndTossesItsTop()
	{
		Player player = EnterLevel();
		Cuttable plant = null;
		GameObject stump = null, top = null, full = null;
		Rigidbody leaf = null;
		Engine.Build(() =>
		{
			plant = Make<Cuttable>("Mushroom");
			plant.transform.position = new Vector3(0f, 0.5f, 0.5f);
			plant.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			stump = global::Make.Object(plant.transform, "CutBase");
			top = global::Make.Object(plant.transform, "CutFlop");
			leaf = global::Make.Object<Rigidbody>(top.transform, "Leaf");
			full = global::Make.Object(plant.transform, "Full", typeof(MeshRenderer));
			stump.SetActive(false);
			top.SetActive(false);
			plant.cutBase = stump;
			plant.cutFlop = top;
			plant.cutFull = full;
			// A zero drop chance keeps extra objects out of the scene.
			plant.dropSomethingChance = 0f;
		});
		Engine.Run(1);

		// The sway collider is built on the player a frame after the plant, on the SwayCollider
		// layer with a kinematic body. Its contact with the plant's trigger does the cut.
		Engine.Build(() =>
		{
			GameObject sway = global::Make.Object(player.transform, "SwayCollider", typeof(BoxCollider), typeof(Rigidbody));
			sway.layer = (int)Layers.SwayCollider;
			sway.GetComponent<Rigidbody>().isKinematic = true;
		});
		Engine.Run(3);

		Assert.True(stump.activeSelf);
		Assert.True(top.activeSelf);
		// The leaf on the cut top gets an upward velocity. The full model's renderer is removed,
		// and the plant's collider is disabled and its Cuttable removed.
		Assert.True(leaf.velocity.y > 0f);
		Assert.Null(full.GetComponent<Renderer>());
		Assert.False(plant.GetComponent<Collider>().enabled);
		Assert.Null(plant.GetComponent<Cuttable>());

		Engine.RunFor(1.5f);

		// After 1.5 s the tossed leaf is destroyed while the stump stays.
		Assert.True(leaf == null);
		Assert.True(stump != null);
	}

	[Fact]
	public void SpeckFliesHomeThenFades()
	{
		EnterLevel();
		Transform counter = new GameObject("MoteCounter").transform;
		counter.position = new Vector3(3f, 2f, 0f);
		CollectibleSpeckScript toPlayer = null, toCounter = null;
		TrailRenderer trail = null;
		Engine.Build(() =>
		{
			toPlayer = Make<CollectibleSpeckScript>("Speck");
			toPlayer.transform.position = new Vector3(4f, 1f, 4f);
			toCounter = Make<CollectibleSpeckScript>("CounterSpeck");
			toCounter.transform.position = new Vector3(-4f, 1f, 4f);
			// Only this speck is given a target position; the other one flies to the player.
			toCounter.trackToPos = counter;
			trail = global::Make.Object<TrailRenderer>(toCounter.transform, "Trail");
			trail.time = 1f;
		});

		Vector3 lastToPlayer = Vector3.zero, lastToCounter = Vector3.zero;
		// The loop records each speck's last position, and the trail time, while the speck still
		// exists, since the references read as null once destroyed.
		float trailTime = trail.time;
		// The loop is capped at 1200 frames and stops early once both specks are gone.
		for (int i = 0; i < 1200 && (toPlayer != null || toCounter != null); i++)
		{
			if (toPlayer != null)
				lastToPlayer = toPlayer.pos;
			if (toCounter != null)
			{
				lastToCounter = toCounter.pos;
				trailTime = trail.time;
			}
			Engine.Run(1);
		}

		Assert.True(toPlayer == null && toCounter == null);
		// The player-bound speck ends 1.1 above the player's position; the counter-bound one ends
		// at the counter.
		Assert.True(Vector3.Distance(Player.instance.pos + Vector3.up * 1.1f, lastToPlayer) < 0.01f);
		Assert.True(Vector3.Distance(counter.position, lastToCounter) < 0.01f);
		// The trail time fell from 1 to under 0.1 before the speck went.
		Assert.True(trailTime < 0.1f);
	}

	[Fact]
	public void ObsoleteLanternWarnsAndIsHeldBeforeItGoes()
	{
		Player player = EnterLevel();
		SoapboxAgent cue = Cue("LanternCollect");
#pragma warning disable 612
		Lantern lantern = Touching<Lantern>("Lantern", new Vector3(0f, 1f, 0.3f));
#pragma warning restore 612

		Engine.Run(5);

		// The lantern logs an error mentioning "lantern", yet the pickup still runs: the cue
		// plays, the lantern is held in the right hand with its collider off, and it is gone a
		// second later.
		Assert.Contains(Engine.errors, e => e.Contains("lantern"));
		Assert.True(cue.playing);
		Assert.Equal(Player.States.inactive, player.state);
		Assert.Equal("LANTERNPICKUP", player.GetComponent<Animator>().layers[0].current.name);
		Assert.Equal(player.locators.rHand, lantern.transform.parent);
		Assert.False(lantern.GetComponent<Collider>().enabled);

		Engine.RunFor(1f);

		Assert.True(lantern == null);
	}

	/// <summary>A pickup as a level holds it (a trigger on the collectable layer), placed where the standing player touches it.</summary>
	static T Touching<T>(string name, Vector3 position, System.Type extra = null) where T : Component
	{
		// Forwards with no setup.
		return Touching<T>(name, position, null, extra);
	}

	/// <summary>
	/// The object gets its trigger sphere, and extra when given, before T is added, so both exist
	/// when T attaches; setup then runs on the new component inside the same Build.
	/// </summary>
	static T Touching<T>(string name, Vector3 position, System.Action<T> setup, System.Type extra = null) where T : Component
	{
		T pickup = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject(name);
			go.layer = 8;
			go.transform.position = position;
			go.AddComponent<SphereCollider>().isTrigger = true;
			if (extra != null)
				go.AddComponent(extra);
			pickup = go.AddComponent<T>();
			if (setup != null)
				setup(pickup);
		});
		return pickup;
	}

	/// <summary>A sound cue the HUD's GUI sounds hold.</summary>
	static SoapboxAgent Cue(string name)
	{
		return global::Make.Object<SoapboxAgent>(GameObject.Find("HUD/GUISounds").transform, name);
	}

	static Holdable[] Crates()
	{
		// Only objects named "Crate(Clone)" count, each mapped to its Holdable.
		return Engine.LiveObjects().Where(go => go.name == "Crate(Clone)").Select(go => go.GetComponent<Holdable>()).ToArray();
	}
}
