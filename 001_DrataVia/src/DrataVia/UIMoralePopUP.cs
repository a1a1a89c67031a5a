/*
 * Adds no members; all behaviour comes from BaseUICloseable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
	public class UIMoralePopUP : BaseUICloseable
	{

	}
}
