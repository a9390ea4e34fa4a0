/*
 * Declares the LeanTweenBetween enum with two values, FromTo and To.
 */
using UnityEngine;
using UnityEngine.UI;
using DentedPixel;

namespace DentedPixel.LTEditor {
	public enum LeanTweenBetween
	{
		FromTo,
		To
	}
}
