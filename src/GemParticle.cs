/*
 * Holds a gem amount on a GameObject; it has no behaviour of its own.
 */
using UnityEngine;

public class GemParticle : MonoBehaviour
{
	public int amount;
}
