/*
 * Declares an empty class with no fields or methods.
 */
using DG.Tweening;
using UnityEngine;

public class RewardUtils
{
}
