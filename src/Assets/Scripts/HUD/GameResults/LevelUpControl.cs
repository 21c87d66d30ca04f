/*
 * Holds the two text fields of the level-up panel.
 */
using UnityEngine;

public class LevelUpControl : MonoBehaviour
{
	public SpriteText level;
	public SpriteText textBlock;
}
