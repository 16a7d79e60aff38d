/*
 * Runs a shop pedestal. At Start it picks one of its XML item files at random, spawns the display
 * model under the "RotationPoint" child, and loads the purchase prefab and the price. Activate
 * raises the pedestal's point of interest, blocks pausing and starts an appraisal coroutine. The
 * coroutine reads the localized title and description, shows them in shop mode and polls input
 * while the player stays inactive. Every way out of that loop ends in Deactivate, which releases
 * the dialogue and restores the player animation, pausing, the mote display and the
 * point-of-interest priority.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using SolriVia;
using UnityEngine;
using System.IO;

/// <summary>Manages pedestal-bought items from shops!</summary>
/// <remarks>Make sure to attach appropriate XML file for item flair stuff</remarks>
public class ShopItem : Trap {

	[SerializeField][Tooltip("If multiple files are added one will be selected at random")]
	private TextAsset[] itemData;
	[SerializeField][Tooltip("")]
	private Trap trapOnBuy;

	PointOfInterest poi;

	// A 3d model of the item itself floating above the plinth…
	GameObject displayItem;
	// The true spawnable prefab the Warden will receive if it's bought
	GameObject itemPrefab; 
	Transform displayPoint;

	XmlReader reader;
	int itemIndex;
	int motePrice;

	string title;
	string description;

	IEnumerator DoAppraising ()
	{
		ReadFileText();
		DialogueDisplay.SetShopMode(title, description, motePrice.ToString());
		// The loop also ends without a purchase if something else returns the player to a state
		// other than inactive.
		while (Player.instance.state == Player.States.inactive)
		{
			if (WardenBehaviour.rewired.GetButtonDown("Jump"))
			{
				// A failed purchase plays the refusal chime and keeps waiting, so the player can
				// try again or leave with Crouch.
				if (BuyItem())
				{
					WardenBehaviour.uGUI.guiSounds.Play("YesChime"); break;
				}
				else
				{
					WardenBehaviour.uGUI.guiSounds.Play("NoChime");
				}
			}
			else if (WardenBehaviour.rewired.GetButtonDown("Crouch"))
			{
				WardenBehaviour.uGUI.guiSounds.Play("NoChime"); break;
			}
			yield return null;
		}
		Deactivate();
	}

	bool BuyItem ()
	{
		// Only a price above the player's motes refuses the sale. With 50 motes, a 50-mote item is
		// bought and leaves 0.
		if (Player.motes < motePrice)
		{
			return false;
		}
		else
		{
			Player.motes -= motePrice;
			displayItem.SetActive(false);
			// The bought prefab appears where the display model was, with its rotation, and the
			// model stays hidden afterwards.
			Instantiate(itemPrefab, displayItem.transform.position, displayItem.transform.rotation);
			if (trapOnBuy) trapOnBuy.Activate();
			// The expense stat is recorded only when the bought prefab carries a NewWeapon
			// component.
			if (itemPrefab.GetComponent<NewWeapon>()) CheevoManager.SetStat(SolriVia.eStats.itemexpense, motePrice);
			return true;
		}
	}

	void Start ()
	{
		// Get the file data
		if (itemData.Length < 1) Debug.LogError("No TextAssets attached to shopItem " + name, this);
		displayPoint = transform.FindChild("RotationPoint");
		// Integer Random.Range excludes its upper bound, so each attached file is picked with
		// equal chance, and the same file is used for both reads.
		itemIndex = Random.Range(0, itemData.Length);
		ReadFileData();
	}

	void ReadFileData ()
	{
		reader = XmlReader.Create(new StringReader(itemData[itemIndex].text));

		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					// Only DisplayItem, ItemPrefab and MoteCost elements are used here, and other
					// elements are ignored. A repeated element overwrites the earlier value, and
					// for DisplayItem it spawns another model.
					case "DisplayItem" :
						// Display item object
						GameObject displayPrefab = Resources.Load<GameObject>(reader.GetAttribute("path"));
						displayItem = Instantiate(displayPrefab);
						displayItem.transform.SetParent(displayPoint);
						displayItem.transform.localPosition = Vector3.zero;
						displayItem.transform.localRotation = Quaternion.identity;
						break;
					case "ItemPrefab" :
						// Items prefab
						itemPrefab = Resources.Load<GameObject>(reader.GetAttribute("path"));
						break;
					case "MoteCost" :
						// Motes Cost
						motePrice = int.Parse(reader.GetAttribute("cost"));
						break;
				}
			}
		}
	}
	void ReadFileText ()
	{
		// A fresh reader is opened because ReadFileData read the first one to its end. Reading
		// again on each appraisal also picks up the language that is current at that moment.
		reader = XmlReader.Create(new StringReader(itemData[itemIndex].text));

		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "Title" :
						// Item title
						title = reader.GetAttribute(LoadLocalizedString.lang.ToString());
						break;
					case "Text" :
						// Item description
						description = reader.GetAttribute(LoadLocalizedString.lang.ToString());
						break;
				}
			}
		}
	}

	public override void Activate ()
	{
		base.Activate();
		StartCoroutine(DoAppraising());
		// The point of interest is looked up on every activation and raised by 10. Deactivate
		// lowers it by the same amount.
		poi = GetComponentInChildren<PointOfInterest>();
		if (poi) poi.priority += 10;
		CamRig.canPause = false;
		MoteDisplay.show = true;
	}

	public override void Deactivate ()
	{
		DialogueDisplay.RelinquishDialogue(description);
		Player.instance.InactiveInit("animCrossfade?", "Default(MegaBlendTree)", "idleTime?", 0.1f);
		base.Deactivate();
		if (poi) poi.priority -= 10;
		CamRig.canPause = true;
		MoteDisplay.show = false;
	}
}
