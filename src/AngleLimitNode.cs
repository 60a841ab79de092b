/*
 * Serializable holder pairing one Transform with a float min and max value.
 */
using UnityEngine;

[System.Serializable]
public class AngleLimitNode
{
    public Transform                Transform;

    public float                    min;
	public float                    max;
};
