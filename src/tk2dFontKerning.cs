/*
 * Kerning for one character pair: the two character codes and their spacing amount.
 */
using System;
using UnityEngine;

[System.Serializable]
public class tk2dFontKerning {
	public int c0, c1;
	public float amount;
}
