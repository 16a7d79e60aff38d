/*
 * Stores this object's SoapboxManager in a static field at Start.
 */
using UnityEngine;
using SolriVia;

public class Voices : MonoBehaviour {
	public static SoapboxManager soapbox;

	void Start ()
	{
		soapbox = GetComponent<SoapboxManager>();
	}
}
